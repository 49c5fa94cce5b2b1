// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform (hierarchy, local/world math)
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		internal Transform() { }

		public Transform parent { get => m_Parent; set => SetParent(value, true); }
		public Transform root { get { var t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
		public int childCount => m_Children.Count;
		public Transform GetChild(int index) => m_Children[index];
		public bool hasChanged { get; set; }
		public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.m_Parent) if (t == p) return true; return false; }
		public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if ((object)p == null || p.m_Destroyed) p = null;
			if (p == m_Parent) return;
			for (var t = p; t != null; t = t.m_Parent) if (t == this) return;
			var go = m_GameObject;
			bool before = go.activeInHierarchy;
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			if (m_Parent != null) m_Parent.m_Children.Remove(this); else GameObject.roots.Remove(go);
			m_Parent = p;
			if (p != null) p.m_Children.Add(this); else if (!go.m_IsAsset) GameObject.roots.Add(go);
			if (p != null && p.m_GameObject.m_IsAsset != go.m_IsAsset) Cloner.SetAsset(go, p.m_GameObject.m_IsAsset);
			if (worldPositionStays)
			{
				rotation = wr;
				position = wp;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			hasChanged = true;
			bool after = go.activeInHierarchy;
			if (before != after) Lifecycle.HierarchyActiveChanged(go, after);
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;

		public Transform Find(string n)
		{
			if (n == null) return null;
			Transform cur = this;
			foreach (var part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (var ch in cur.m_Children) if (ch.m_GameObject.name == part) { next = ch; break; }
				if (next == null) return null;
				cur = next;
			}
			return cur;
		}
		public Transform FindChild(string n) => Find(n);

		public int GetSiblingIndex() => m_Parent != null ? m_Parent.m_Children.IndexOf(this) : GameObject.roots.IndexOf(m_GameObject);
		public void SetSiblingIndex(int index)
		{
			if (m_Parent != null) Move(m_Parent.m_Children, this, index);
			else if (GameObject.roots.Contains(m_GameObject)) Move(GameObject.roots, m_GameObject, index);
		}
		static void Move<T>(List<T> list, T item, int index)
		{
			list.Remove(item);
			if (index < 0) index = 0;
			if (index > list.Count) index = list.Count;
			list.Insert(index, item);
		}
		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
		public void DetachChildren() { foreach (var ch in m_Children.ToArray()) ch.SetParent(null, true); }

		// local
		public Vector3 localPosition { get => GetLocalPosition(); set { SetLocalPosition(value); hasChanged = true; } }
		internal virtual Vector3 GetLocalPosition() => m_LocalPosition;
		internal virtual void SetLocalPosition(Vector3 v) { m_LocalPosition = v; }
		public Quaternion localRotation { get => m_LocalRotation; set { m_LocalRotation = value.normalized; hasChanged = true; } }
		public Vector3 localScale { get => m_LocalScale; set { m_LocalScale = value; hasChanged = true; } }
		public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

		// world
		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				var m = Matrix4x4.TRS(GetLocalPosition(), m_LocalRotation, m_LocalScale);
				return m_Parent != null ? m_Parent.localToWorldMatrix * m : m;
			}
		}
		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;
		public Vector3 position
		{
			get => m_Parent != null ? m_Parent.localToWorldMatrix.MultiplyPoint3x4(GetLocalPosition()) : GetLocalPosition();
			set { localPosition = m_Parent != null ? m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value) : value; }
		}
		public Quaternion rotation
		{
			get => m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation;
			set { localRotation = m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value; }
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, m_LocalScale) : m_LocalScale;
		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

		public void SetPositionAndRotation(Vector3 p, Quaternion r) { rotation = r; position = p; }
		public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
		public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
		public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
		public Vector3 TransformVector(Vector3 v) => localToWorldMatrix.MultiplyVector(v);
		public Vector3 InverseTransformVector(Vector3 v) => worldToLocalMatrix.MultiplyVector(v);

		public void Translate(Vector3 t) => Translate(t, Space.Self);
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
		public void Translate(float x, float y, float z, Space relativeTo) => Translate(new Vector3(x, y, z), relativeTo);
		public void Translate(Vector3 t, Space relativeTo)
		{
			if (relativeTo == Space.World) position += t;
			else position += TransformDirection(t);
		}
		public void Translate(Vector3 t, Transform relativeTo) { position += relativeTo != null ? relativeTo.TransformDirection(t) : t; }

		public void Rotate(Vector3 eulers) => RotateEuler(eulers, Space.Self);
		public void Rotate(float x, float y, float z) => RotateEuler(new Vector3(x, y, z), Space.Self);
		public void Rotate(float x, float y, float z, Space relativeTo) => RotateEuler(new Vector3(x, y, z), relativeTo);
		void RotateEuler(Vector3 eulers, Space relativeTo)
		{
			var q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) localRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) => rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
	}

	public sealed class RectTransform : Transform
	{
		public enum Edge { Left, Right, Top, Bottom }
		public enum Axis { Horizontal, Vertical }

		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		// m_LocalPosition holds (anchoredPosition.x, anchoredPosition.y, localPosition.z)
		public Vector2 anchoredPosition
		{
			get => new Vector2(m_LocalPosition.x, m_LocalPosition.y);
			set { m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); hasChanged = true; }
		}
		public Vector3 anchoredPosition3D
		{
			get => m_LocalPosition;
			set { m_LocalPosition = value; hasChanged = true; }
		}
		Vector2 AnchorReference()
		{
			if (!(m_Parent is RectTransform pr)) return Vector2.zero;
			var r = pr.rect;
			var a = new Vector2(Mathf.LerpUnclamped(anchorMin.x, anchorMax.x, pivot.x), Mathf.LerpUnclamped(anchorMin.y, anchorMax.y, pivot.y));
			return new Vector2(r.x + r.width * a.x, r.y + r.height * a.y);
		}
		internal override Vector3 GetLocalPosition()
		{
			var a = AnchorReference();
			return new Vector3(m_LocalPosition.x + a.x, m_LocalPosition.y + a.y, m_LocalPosition.z);
		}
		internal override void SetLocalPosition(Vector3 v)
		{
			var a = AnchorReference();
			m_LocalPosition = new Vector3(v.x - a.x, v.y - a.y, v.z);
		}
		public Vector2 offsetMin
		{
			get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
			set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
		}
		public Vector2 offsetMax
		{
			get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
			set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
		}

		// size: sizeDelta plus the stretch of the parent's rect between the anchors
		Vector2 Size()
		{
			var s = sizeDelta;
			if (m_Parent is RectTransform pr && (anchorMin != anchorMax))
			{
				var ps = pr.rect.size;
				s += Vector2.Scale(anchorMax - anchorMin, ps);
			}
			return s;
		}
		public Rect rect
		{
			get { var s = Size(); return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y); }
		}

		public void GetWorldCorners(Vector3[] corners)
		{
			var r = rect;
			var m = localToWorldMatrix;
			corners[0] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin, 0));
			corners[1] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMax, 0));
			corners[2] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0));
			corners[3] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMin, 0));
		}
		public void GetLocalCorners(Vector3[] corners)
		{
			var r = rect;
			corners[0] = new Vector3(r.xMin, r.yMin, 0);
			corners[1] = new Vector3(r.xMin, r.yMax, 0);
			corners[2] = new Vector3(r.xMax, r.yMax, 0);
			corners[3] = new Vector3(r.xMax, r.yMin, 0);
		}
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			var s = sizeDelta;
			var parentSize = m_Parent is RectTransform pr ? pr.rect.size : Vector2.zero;
			if (axis == Axis.Horizontal) s.x = size - (anchorMax.x - anchorMin.x) * parentSize.x;
			else s.y = size - (anchorMax.y - anchorMin.y) * parentSize.y;
			sizeDelta = s;
		}
		/// <summary>
		/// Does nothing; rect and positions are recomputed from the anchors on every read, so
		/// nothing is pending.
		/// </summary>
		public void ForceUpdateRectTransforms() { }
	}
}
