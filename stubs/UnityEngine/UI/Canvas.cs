// Stand-in for the Unity engine (UnityEngine): Canvas and CanvasGroup, holding their values.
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
		public bool overrideSorting;
		public float scaleFactor = 1f;
		public float planeDistance = 100f;

		public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;

		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				Transform t = transform.parent;
				while (t != null)
				{
					Canvas c = t.GetComponent<Canvas>();
					if (c != null)
						root = c;
					t = t.parent;
				}
				return root;
			}
		}

		public static void ForceUpdateCanvases() { }

		// As Unity: a root canvas in screen-space overlay covers the screen, one unit a pixel.
		internal void DriveRootRect()
		{
			if (renderMode != RenderMode.ScreenSpaceOverlay || transform.parent != null || !(transform is RectTransform rt))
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
			if (rt.localScale != Vector3.one * scaleFactor)
				rt.localScale = Vector3.one * scaleFactor;
			if (rt.rotation != Quaternion.identity)
				rt.rotation = Quaternion.identity;
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
		public bool ignoreParentGroups;

		// The groups on the object and its parents, up to one that ignores its parents.
		internal static bool Allows(GameObject go, bool forRaycast)
		{
			Transform t = go.transform;
			while (t != null)
			{
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
				{
					if (!g.enabled)
						continue;
					if (forRaycast ? !g.blocksRaycasts : !g.interactable)
						return false;
					if (g.ignoreParentGroups)
						return true;
				}
				t = t.parent;
			}
			return true;
		}
	}
}
