/*
 * Fills a fixed set of image and name slots with other players on the owner's map, refreshing when
 * SetPlayer is called and every half second while enabled. Players that
 * AccountListHandler.PlayerLocked accepts come first, in purple. If there are fewer than six of
 * them, nearby players fill the remaining slots in white. Unused slots are hidden and their ids
 * set to -1, and PlayerClicked turns a slot's id back into an entity for the player tooltip.
 */
using Networking;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerListHandler : MonoBehaviour, IInitializable
{
	// Singleton accessor
	internal static PlayerListHandler GetInstance = null;

	[SerializeField]
	private Image[] images = null;
	[SerializeField]
	private TextMeshProUGUI[] names = null;

	private Player owner = null;
	private long[] ids;

	private static readonly Vector2 tooltipPivot = new Vector2(1f, 0f);

	public void Initialize()
	{
		// Set GetInstance
		if (GetInstance == null)
		{
			GetInstance = this;
		}
		else
		{
			Debug.LogWarning("Only one PlayerListHandler should be active at once");
		}

		// ids parallels images and names, so images must be assigned before Initialize.
		ids = new long[images.Length];
	}

	private void OnEnable()
	{
		// The refresh loop runs only while the component is enabled; OnDisable stops it.
		StartCoroutine(UpdateLoop());
	}
	private void OnDisable()
	{
		StopAllCoroutines();
	}

	internal void SetPlayer(Player player)
	{
		owner = player;

		UpdateList();
	}

	private IEnumerator UpdateLoop()
	{
		while (true)
		{
			yield return new WaitForSeconds(0.5f);

			UpdateList();
		}
	}

	private void UpdateList()
	{
		if (owner == null)
			return;

		// The !(p is Player) test leaves the local Player out of both lists.
		IEnumerable<SimpleEntity> lockedPlayers = owner.Manager.Map.GetAllEntitiesOrdered(p => p is ServerPlayer sPlayer && !(p is Player) && AccountListHandler.PlayerLocked(sPlayer));
		IEnumerable<SimpleEntity> closePlayers;
		// Six or more locked players skip the nearby search entirely.
		if (lockedPlayers.Count() >= 6)
			closePlayers = new List<SimpleEntity>();
		else
			closePlayers = owner.Manager.Map.GetNearbyEntitiesOrdered(30, p => p is ServerPlayer && !(p is Player) && !lockedPlayers.Contains(p));

		int c = 0;
		foreach (SimpleEntity player in lockedPlayers)
		{
			images[c].gameObject.SetActive(true);
			images[c].sprite = player.ObjectDesc.Textures[4];
			names[c].text = player.Name;
			names[c].color = GameColors.GILGOR_PURPLE;
			ids[c] = player.Id;

			c++;
			// Locked players beyond the slot count are dropped.
			if (c >= images.Length)
				break;
		}

		foreach (SimpleEntity player in closePlayers)
		{
			// Checked before filling, because locked players may already have used every slot.
			if (c >= images.Length)
				break;

			images[c].gameObject.SetActive(true);
			images[c].sprite = player.ObjectDesc.Textures[4];
			names[c].text = player.Name;
			names[c].color = Color.white;
			ids[c] = player.Id;

			c++;
		}

		for (int i = c; i < images.Length; i++)
		{
			images[i].gameObject.SetActive(false);
			ids[i] = -1;
		}
	}

	public void PlayerClicked(int buttonIndex)
	{
		// The click is ignored when the slot's id is no longer among the map's entities or the
		// entity is not a ServerPlayer.
		if (!GameManager.GetInstance.Map.Entities.TryGetValue(ids[buttonIndex], out SimpleEntity player) || !(player is ServerPlayer sPlayer))
			return;

		PlayerTooltip.GetInstance.SetPivot(tooltipPivot);
		PlayerTooltip.GetInstance.Enable(sPlayer);
	}
}
