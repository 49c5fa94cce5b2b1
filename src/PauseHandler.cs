/*
 * Runs the pause menu. Initialize registers the first instance and wires its four buttons, each of
 * which closes the menu before it acts. Open and Close show or hide the panel and hand input focus
 * between this menu and Map, and Escape closes it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public sealed class PauseHandler : MonoBehaviour, IInitializable
{
	// Singleton accessor
	internal static PauseHandler GetInstance;

	[SerializeField] private Button returnButton;
	[SerializeField] private Button optionsButton;
	[SerializeField] private Button inventoryButton;
	[SerializeField] private Button characterButton;

	public void Initialize()
	{
		// Set GetInstance
		if (GetInstance == null)
		{
			GetInstance = this;

			returnButton.onClick.AddListener(() =>
			{
				Close();
			});
			optionsButton.onClick.AddListener(() =>
			{
				Close();
				OptionsHandler.ForceOpen();
			});
			inventoryButton.onClick.AddListener(() =>
			{
				Close();
				InventoryDisplay.GetInstance.ForceOpen();
			});
			characterButton.onClick.AddListener(() =>
			{
				// This button closes the menu and goes to the title screen.
				Close();
				InterSceneData.GoToTitleScreen();
			});
		}
		else
		{
			Debug.LogWarning("Only one PauseHandler should be active at once");
		}

		// Starts hidden, with input focus given to Map.
		Close();
	}


	internal void Open()
	{
		gameObject.SetActive(true);
		InputHandler.Focus = typeof(PauseHandler);
	}
	internal void Close()
	{
		gameObject.SetActive(false);
		InputHandler.Focus = typeof(Map);
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// FrameLock is called on the same Escape press, before the menu closes.
			InputHandler.GetInstance.FrameLock();
			Close();
		}
	}

	private void OnDestroy()
	{
		// Removes the listeners that Initialize added.
		returnButton.onClick.RemoveAllListeners();
		optionsButton.onClick.RemoveAllListeners();
		inventoryButton.onClick.RemoveAllListeners();
		characterButton.onClick.RemoveAllListeners();
	}
}
