// Stand-in for the Unity engine: Transform and RectTransform, the hierarchy and placement of a GameObject.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> m_children = new List<Transform>();
		Transform m_parent;
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		internal void CopyFrom(Transform o)
		{
			localPosition = o.localPosition; localRotation = o.localRotation; localScale = o.localScale;
			m_parent = o.m_parent; m_children.AddRange(o.m_children);
			foreach (Transform c in m_children) c.m_parent = this;
			if (m_parent != null) m_parent.m_children[m_parent.m_children.IndexOf(o)] = this;
		}

		internal Vector3 lossyScale => m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale);

		public Vector3 position
		{
			get => m_parent == null ? localPosition : m_parent.rotation * Vector3.Scale(m_parent.lossyScale, localPosition) + m_parent.position;
			set => localPosition = m_parent == null ? value : Vector3.Unscale(Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position), m_parent.lossyScale);
		}
		public Quaternion rotation
		{
			get => m_parent == null ? localRotation : m_parent.rotation * localRotation;
			set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
		}
		public Vector3 TransformVector(Vector3 vector) => rotation * Vector3.Scale(lossyScale, vector);
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation = localRotation * Quaternion.Euler(new Vector3(xAngle, yAngle, zAngle));

		public Transform parent { get => m_parent; set => SetParent(value, true); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_parent) return;
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			bool was = gameObject.activeInHierarchy;
			m_parent?.m_children.Remove(this);
			m_parent = p;
			p?.m_children.Add(this);
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				localScale = p == null ? scale : Vector3.Unscale(scale, p.lossyScale);
			}
			if (!gameObject.m_asset && was != gameObject.activeInHierarchy) Frames.ActiveChanged(gameObject, !was);
		}

		public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount => m_children.Count;
		public Transform GetChild(int index) => m_children[index];
		public bool IsChildOf(Transform parent) { for (Transform t = this; t != null; t = t.m_parent) if (t == parent) return true; return false; }
		public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();
		internal string Path() => m_parent == null ? name : m_parent.Path() + "/" + name;
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
		public Vector2 anchorMin { get; set; }
		public Vector2 anchorMax { get; set; }
		public Vector2 pivot { get; set; }
		public Vector2 sizeDelta { get; set; }
	}
}
