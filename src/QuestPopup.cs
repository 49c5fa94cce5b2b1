/*
 * Animates a quest progress popup that slides in for five seconds after each QuestComplete packet
 * and then slides back out. OnPacket restarts the one-shot timer, sets the text and empties the
 * bar. Each frame, Update moves the panel toward its shown or hidden spot. Once the panel is near
 * the shown spot, Update grows the bar toward the packet's percentage and prints it.
 */
using Networking;
using System;
using System.Timers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public sealed class QuestPopup : MonoBehaviour, IInitializable
{
	public TextMeshProUGUI QuestText;
	public TextMeshProUGUI StatusText;

	public RectTransform StatusBar;

	// Singleton accessor
	internal static QuestPopup GetInstance;
	private Vector2 desiredStatusBar;
	private Timer openTimer;

	public void Initialize()
	{
		// Set GetInstance
		if (GetInstance == null)
		{
			GetInstance = this;
		}
		else
		{
			Debug.LogWarning("Only one QuestPopup should be active at once");
		}

		GameObjectUtils.MoveLocal(gameObject, 765, -110, 0);
		desiredStatusBar = Vector2.zero;
		// One-shot 5000 ms timer; the popup counts as shown while it is Enabled.
		openTimer = new Timer(5000)
		{
			AutoReset = false
		};
	}

	private void Update()
	{
		if (openTimer == null)
			return;

		if (openTimer.Enabled)
		{
			Utils.AnimateMoveLocal(gameObject, new Vector2(765, -465), 1);

			if (gameObject.transform.localPosition.y > -470)
			{
				Utils.AnimateSizeDelta(StatusBar, desiredStatusBar, 5);
				// A width of 335 is 100%, so a width of 167.5 reads 50%.
				StatusText.text = Math.Ceiling(StatusBar.sizeDelta.x / 335 * 100) + "%";
			}
		}
		else
		{
			Utils.AnimateMoveLocal(gameObject, new Vector2(765, -650), 1);
		}
	}

	internal void OnPacket(QuestComplete packet)
	{
		// Stopping before starting restarts the countdown when a packet arrives while the popup is
		// open.
		openTimer.Stop();
		openTimer.Start();

		QuestText.text = packet.Text;
		StatusBar.sizeDelta = new Vector2(0, 27.5f);
		// e.g. PercentDone 40 gives a target width of 134.
		desiredStatusBar = new Vector2(335 * (packet.PercentDone / 100f), 27.5f);
		StatusText.text = "0%";
	}
}
