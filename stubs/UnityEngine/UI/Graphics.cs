// Stand-in for the Unity engine (UnityEngine.UI): Graphic, MaskableGraphic, Image, RawImage, Text, RectMask2D and LayoutRebuilder, holding their values.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		// The enabled graphics, in the order they were enabled (Unity's GraphicRegistry).
		internal static readonly List<Graphic> All = new List<Graphic>();

		[SerializeField] protected Color m_Color = Color.white;
		[SerializeField] private bool m_RaycastTarget = true;

		/// <summary>
		/// Setting color only stores it; Unity's Graphic also marks its vertices dirty for redraw.
		/// </summary>
		public virtual Color color { get => m_Color; set => m_Color = value; }
		public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
		public RectTransform rectTransform => transform as RectTransform;
		public Canvas canvas => GetComponentInParent<Canvas>();

		protected override void OnEnable()
		{
			if (!All.Contains(this))
				All.Add(this);
		}

		protected override void OnDisable()
		{
			All.Remove(this);
		}

		// The rect on screen: world corners in a screen-space overlay canvas are screen pixels; other
		// canvases go through their camera.
		internal Rect ScreenRect() => ScreenRect(rectTransform, canvas);

		internal static Rect ScreenRect(RectTransform rt, Canvas canvas)
		{
			if (rt == null)
				return new Rect(0, 0, 0, 0);
			Canvas root = canvas != null ? canvas.rootCanvas : null;
			if (root != null)
				root.DriveRootRect();
			Vector3[] corners = new Vector3[4];
			rt.GetWorldCorners(corners);
			Camera cam = root != null && root.renderMode != RenderMode.ScreenSpaceOverlay ? root.worldCamera : null;
			float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
			foreach (Vector3 corner in corners)
			{
				Vector3 p = cam != null ? cam.WorldToScreenPoint(corner) : corner;
				xMin = Mathf.Min(xMin, p.x);
				yMin = Mathf.Min(yMin, p.y);
				xMax = Mathf.Max(xMax, p.x);
				yMax = Mathf.Max(yMax, p.y);
			}
			return Rect.MinMaxRect(xMin, yMin, xMax, yMax);
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private Type m_Type = Type.Simple;
		[SerializeField] private float m_FillAmount = 1f;

		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public Type type { get => m_Type; set => m_Type = value; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] private Texture m_Texture;
		public Texture texture { get => m_Texture; set => m_Texture = value; }
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] private Font m_Font;
		[SerializeField] private int m_FontSize = 14;
		[SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;

		public virtual string text { get => m_Text; set => m_Text = value ?? string.Empty; }
		public Font font { get => m_Font; set => m_Font = value; }
		public int fontSize { get => m_FontSize; set => m_FontSize = value; }
		public TextAnchor alignment { get => m_Alignment; set => m_Alignment = value; }
	}

	/// <summary>
	/// Empty here: it clips nothing and does not stop raycasts outside its rect, as Unity's
	/// RectMask2D, a canvas raycast filter, does.
	/// </summary>
	public class RectMask2D : UIBehaviour
	{
	}

	public static class LayoutRebuilder
	{
		// No layout groups or size fitters run in the stand-in; sizes stay as set.
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}
}
