/*
 * Shows a small popup for one selected player, with actions that apply to that player. Initialize
 * wires each button to its action and hides the panel, and Enable moves it to the mouse, stores
 * the player and fills in the name and sprite. Teleport and Lock send network messages, Message
 * starts a /tell in chat, and each action hides the popup. While it is visible, Update mirrors the
 * player's live sprite and facing, and LateUpdate hides the panel on a left click that misses it.
 */
using Networking;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public sealed class PlayerTooltip : MonoBehaviour, IInitializable
{
	// Singleton accessor
	internal static PlayerTooltip GetInstance;

	[SerializeField]
	private UnityEngine.UI.Text nameText;
	[SerializeField]
	private Image playerSprite;
	[SerializeField]
	private Button teleportButton;
	[SerializeField]
	private Button messageButton;
	[SerializeField]
	private Button blockButton;
	[SerializeField]
	private Button tradeButton;
	[SerializeField]
	private Button gambleButton;
	[SerializeField]
	private Button lockButton;

	private ServerPlayer selectedPlayer;
	/// <summary>
	/// Set by Enable so the click that opened the tooltip does not close it in the same frame's
	/// LateUpdate.
	/// </summary>
	private bool openedThisFrame = false;

	public void Initialize()
	{
		// Set GetInstance
		if (GetInstance == null)
		{
			GetInstance = this;

			teleportButton.onClick.AddListener(() =>
			{
				Teleport();
			});
			messageButton.onClick.AddListener(() =>
			{
				Message();
			});
			blockButton.onClick.AddListener(() =>
			{
				Block();
			});
			tradeButton.onClick.AddListener(() =>
			{
				Trade();
			});
			gambleButton.onClick.AddListener(() =>
			{
				Gamble();
			});
			lockButton.onClick.AddListener(() =>
			{
				Lock();
			});
		}
		else
		{
			Debug.LogWarning("Only one ChatTooltipHandler should be active at once");
		}

		// Starts hidden, so Update and LateUpdate only run after Enable has set a player.
		gameObject.SetActive(false);
	}

	private void Teleport()
	{
		// Each action returns early when no player is selected.
		if (selectedPlayer == null)
			return;

		// Sends a Teleport message carrying the selected player's object id.
		CameraScript.CurrentNetwork.SendMessage(new Networking.Teleport
		{
			ObjectId = selectedPlayer.Id
		});
		gameObject.SetActive(false);
	}
	private void Message()
	{
		if (selectedPlayer == null)
			return;

		// Opens chat prefilled with a /tell command addressed to the player.
		InputHandler.GetInstance.EnterChat("/tell " + selectedPlayer.Name + " ");
		gameObject.SetActive(false);
	}
	private void Block()
	{
		if (selectedPlayer == null)
			return;

		TextHandler.AddText(new Networking.Text { TextColor = 0xFF0000, Message = "Blocking Players has not been implemented yet" });
		gameObject.SetActive(false);
	}
	private void Trade()
	{
		if (selectedPlayer == null)
			return;

		TextHandler.AddText(new Networking.Text { TextColor = 0xFF0000, Message = "Trading  has not been implemented yet" });
		gameObject.SetActive(false);
	}
	private void Gamble()
	{
		if (selectedPlayer == null)
			return;

		TextHandler.AddText(new Networking.Text { TextColor = 0xFF0000, Message = "Gambling has not been implemented yet" });
		gameObject.SetActive(false);
	}
	private void Lock()
	{
		if (selectedPlayer == null)
			return;

		// Sends an EditAccountList message for the player's account, with list id 0.
		CameraScript.CurrentNetwork.SendMessage(new EditAccountList
		{
			AccountId = selectedPlayer.AccountId,
			AccountListId = 0
		});
		gameObject.SetActive(false);
	}

	private void Update()
	{
		playerSprite.sprite = selectedPlayer.SpriteChild.sprite;
		// Mirrors the world sprite's flipX by turning the UI image 180 degrees about Y.
		GameObjectUtils.SetRotation(playerSprite.gameObject, 0, selectedPlayer.SpriteChild.flipX ?180 :0, 0);
	}

	private void LateUpdate()
	{
		if (openedThisFrame)
		{
			openedThisFrame = false;
			return;
		}

		// A left click anywhere except on this tooltip closes it. Hits are matched by GameObject
		// name against the map's current raycast results.
		if (Input.GetMouseButtonDown(0))
		{
			foreach (RaycastResult result in GameManager.GetInstance.Map.CurrentRaycast)
			{
				if (result.gameObject.name.Equals(gameObject.name))
				{
					return;
				}
			}

			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Lets callers choose which point of the panel sits at the cursor; PlayerListHandler passes
	/// (1, 0), the bottom-right corner.
	/// </summary>
	internal void SetPivot(Vector2 newPivot)
	{
		(gameObject.transform as RectTransform).pivot = newPivot;
	}

	internal void Enable(ServerPlayer player)
	{
		// Moves the panel to the mouse position before it is shown.
		GameObjectUtils.Move(gameObject, Input.mousePosition.x, Input.mousePosition.y, 0);
		gameObject.SetActive(true);
		openedThisFrame = true;

		selectedPlayer = player;
		nameText.text = player.Name;
		playerSprite.sprite = player.SpriteChild.sprite;
		// Teleport can only be clicked when the player's map allows it.
		teleportButton.interactable = player.Manager.Map.Info.AllowTeleport;
	}

	private void OnDestroy()
	{
		teleportButton.onClick.RemoveAllListeners();
		blockButton.onClick.RemoveAllListeners();
		messageButton.onClick.RemoveAllListeners();
		tradeButton.onClick.RemoveAllListeners();
		gambleButton.onClick.RemoveAllListeners();
		lockButton.onClick.RemoveAllListeners();
	}
}
