// Stand-in for the Unity engine (UnityEngine.EventSystems): EventSystem with UI raycasts, selection, and the mouse handling of a StandaloneInputModule.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> systems = new List<EventSystem>();

		public static EventSystem current => systems.Count > 0 ? systems[0] : null;

		public int pixelDragThreshold = 10;

		private GameObject m_CurrentSelected;
		private bool m_SelectionGuard;
		public GameObject currentSelectedGameObject => m_CurrentSelected;
		public bool alreadySelecting => m_SelectionGuard;

		protected override void OnEnable()
		{
			if (!systems.Contains(this))
				systems.Add(this);
		}

		protected override void OnDisable()
		{
			systems.Remove(this);
		}

		public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

		/// <summary>
		/// While a selection change is running, a nested call returns silently here; Unity's also
		/// returns, but logs an error first.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_SelectionGuard || selected == m_CurrentSelected)
				return;
			m_SelectionGuard = true;
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
			m_CurrentSelected = selected;
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
			m_SelectionGuard = false;
		}

		// Every active Graphic with raycastTarget whose screen rect holds the position; topmost first
		// (overlay canvases over the others, then higher canvas sortingOrder, then later in
		// hierarchy order).
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			List<(Graphic graphic, bool overlay, int order, List<int> path)> hits = new List<(Graphic, bool, int, List<int>)>();
			// Every registered Graphic is tested directly, unlike Unity, which asks each enabled
			// raycaster. So here a canvas needs no GraphicRaycaster, CanvasGroup blocksRaycasts is
			// not checked, and there are no physics hits.
			foreach (Graphic g in Graphic.All)
			{
				if (g == null || !g.raycastTarget || !g.isActiveAndEnabled)
					continue;
				Canvas canvas = g.canvas;
				if (canvas == null || !canvas.isActiveAndEnabled)
					continue;
				if (!g.ScreenRect().Contains(eventData.position))
					continue;
				Canvas root = canvas.rootCanvas;
				hits.Add((g, root.renderMode == RenderMode.ScreenSpaceOverlay, root.sortingOrder, HierarchyPath(g.transform)));
			}
			hits.Sort((a, b) =>
			{
				if (a.overlay != b.overlay)
					return a.overlay ? -1 : 1;
				if (a.order != b.order)
					return b.order.CompareTo(a.order);
				return -ComparePaths(a.path, b.path);
			});
			for (int i = 0; i < hits.Count; i++)
			{
				raycastResults.Add(new RaycastResult
				{
					gameObject = hits[i].graphic.gameObject,
					index = i,
					depth = hits[i].path.Count,
					sortingOrder = hits[i].order,
					screenPosition = eventData.position,
					worldPosition = eventData.position
				});
			}
		}

		private static List<int> HierarchyPath(Transform t)
		{
			List<int> path = new List<int>();
			while (t != null)
			{
				path.Insert(0, t.GetSiblingIndex());
				t = t.parent;
			}
			return path;
		}

		private static int ComparePaths(List<int> a, List<int> b)
		{
			for (int i = 0; i < a.Count && i < b.Count; i++)
			{
				if (a[i] != b[i])
					return a[i].CompareTo(b[i]);
			}
			return a.Count.CompareTo(b.Count);
		}

		public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);

		/// <summary>
		/// pointerId is ignored and a fresh raycast is made at the mouse. Unity instead asks the
		/// current input module whether that pointer's last event data has an entered object.
		/// </summary>
		public bool IsPointerOverGameObject(int pointerId)
		{
			List<RaycastResult> results = new List<RaycastResult>();
			RaycastAll(new PointerEventData(this) { position = Input.mousePosition }, results);
			return results.Count > 0;
		}

		// What the StandaloneInputModule does each frame for the mouse: enter/exit, down/up/click and
		// drags, from the Input state.
		private readonly PointerEventData[] buttons = new PointerEventData[3];
		private PointerEventData hover;
		private Vector2 lastMouse;
		private bool hasLastMouse;

		protected virtual void Update()
		{
			if (current != this)
				return;
			Vector2 mouse = Input.mousePosition;
			Vector2 delta = hasLastMouse ? mouse - lastMouse : Vector2.zero;
			lastMouse = mouse;
			hasLastMouse = true;

			List<RaycastResult> results = new List<RaycastResult>();
			RaycastAll(new PointerEventData(this) { position = mouse }, results);
			RaycastResult top = results.Count > 0 ? results[0] : default;
			GameObject target = top.gameObject;

			if (hover == null)
				hover = new PointerEventData(this);
			hover.position = mouse;
			hover.delta = delta;
			hover.pointerCurrentRaycast = top;
			HandleEnterExit(hover, target);

			for (int b = 0; b < 3; b++)
			{
				if (buttons[b] == null)
					buttons[b] = new PointerEventData(this) { button = (PointerEventData.InputButton)b };
				PointerEventData data = buttons[b];
				data.position = mouse;
				data.delta = delta;
				data.pointerCurrentRaycast = top;
				data.pointerEnter = hover.pointerEnter;

				if (Input.GetMouseButtonDown(b))
					Press(data, target);
				if (data.pointerDrag != null && Input.GetMouseButton(b))
					Drag(data);
				if (Input.GetMouseButtonUp(b))
					Release(data, target);
			}
		}

		private static void HandleEnterExit(PointerEventData data, GameObject target)
		{
			if (data.pointerEnter == target && target != null)
				return;
			List<GameObject> now = new List<GameObject>();
			for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
				now.Add(t.gameObject);
			foreach (GameObject old in data.hovered.ToArray())
			{
				if (old == null || now.Contains(old))
					continue;
				ExecuteEvents.Execute(old, data, ExecuteEvents.pointerExitHandler);
				data.hovered.Remove(old);
			}
			data.hovered.RemoveAll(g => g == null);
			data.pointerEnter = target;
			for (int i = now.Count - 1; i >= 0; i--)
			{
				if (data.hovered.Contains(now[i]))
					continue;
				ExecuteEvents.Execute(now[i], data, ExecuteEvents.pointerEnterHandler);
				data.hovered.Add(now[i]);
			}
		}

		private void Press(PointerEventData data, GameObject target)
		{
			data.eligibleForClick = true;
			data.dragging = false;
			data.pressPosition = data.position;
			data.pointerPressRaycast = data.pointerCurrentRaycast;

			// The handler found here is selected directly, even when it is not interactable.
			// Unity's input module only clears a selection that differs, and a Selectable selects
			// itself in its own pointer-down handler.
			GameObject selectable = ExecuteEvents.GetEventHandler<ISelectHandler>(target);
			if (selectable != m_CurrentSelected)
				SetSelectedGameObject(selectable, data);

			GameObject press = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
			if (press == null)
				press = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
			float time = Time.unscaledTime;
			if (press != null && press == data.pointerPress && time - data.clickTime < 0.3f)
				data.clickCount++;
			else
				data.clickCount = 1;
			data.clickTime = time;
			data.pointerPress = press;
			data.rawPointerPress = target;
			data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
		}

		private void Drag(PointerEventData data)
		{
			if (!data.dragging && (data.position - data.pressPosition).sqrMagnitude >= pixelDragThreshold * pixelDragThreshold)
			{
				ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
				data.dragging = true;
			}
			if (data.dragging && data.delta.sqrMagnitude > 0f)
			{
				if (data.pointerPress != data.pointerDrag)
				{
					ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
					data.eligibleForClick = false;
					data.pointerPress = null;
					data.rawPointerPress = null;
				}
				ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
			}
		}

		private void Release(PointerEventData data, GameObject target)
		{
			// No end-drag or drop events are sent on release, unlike Unity's input module.
			ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
			GameObject click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
			if (data.pointerPress != null && data.pointerPress == click && data.eligibleForClick)
				ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
			data.eligibleForClick = false;
			data.pointerPress = null;
			data.rawPointerPress = null;
			data.dragging = false;
			data.pointerDrag = null;
		}
	}
}
