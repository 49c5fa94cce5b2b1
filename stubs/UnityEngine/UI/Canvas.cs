// Stand-in for the Unity engine (UnityEngine): Canvas, holding its values and covering the screen when it is a root overlay canvas.
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
		public Camera worldCamera;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public float scaleFactor = 1f;

		public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;

		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				for (Transform t = transform.parent; t != null; t = t.parent)
				{
					Canvas c = t.GetComponent<Canvas>();
					if (c != null)
						root = c;
				}
				return root;
			}
		}

		// As Unity: a root canvas (none above it) in screen-space overlay covers the screen, one
		// unit a pixel.
		internal void DriveRootRect()
		{
			if (renderMode != RenderMode.ScreenSpaceOverlay || !isRootCanvas || !(transform is RectTransform rt))
				return;
			Vector2 size = new Vector2(Screen.width, Screen.height) / scaleFactor;
			Vector3 center = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
			if (rt.sizeDelta != size || rt.anchorMin != rt.anchorMax)
			{
				rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0.5f, 0.5f);
				rt.sizeDelta = size;
			}
			if (rt.position != center)
				rt.position = center;
			if (rt.parent == null && rt.localScale != Vector3.one * scaleFactor)
				rt.localScale = Vector3.one * scaleFactor;
		}
	}
}
