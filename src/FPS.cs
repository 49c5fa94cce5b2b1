/*
 * Draws a top-left overlay that shows the client's frame time and frame rate beside the server
 * figures read from NewTickHandler.
 */
using Networking;
using UnityEngine;

public class FPS : MonoBehaviour
{
	float deltaTime = 0.0f;

	void Update()
	{
		// Exponential moving average: each frame moves 10% toward the latest unscaled delta, which
		// smooths the readout and ignores time scale.
		deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
	}

	void OnGUI()
	{
		int w = Screen.width;
		int h = Screen.height;

		GUIStyle style = new GUIStyle();

		Rect rect = new Rect(0, 0, w, h * 2 / 100);
		style.alignment = TextAnchor.UpperLeft;
		// Text height is 2% of screen height, e.g. 21 px at 1080.
		style.fontSize = h * 2 / 100;
		style.normal.textColor = Color.white;
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		string text = string.Format("Client: {0:0.0} ms ({1:0.} fps) Server: {2:0.0} ms ({3:0.} tps)", msec, fps, NewTickHandler.MSPT, NewTickHandler.TPS);
		GUI.Label(rect, text, style);
	}
}
