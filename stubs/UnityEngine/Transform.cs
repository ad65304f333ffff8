// Stand-in for the Unity engine's Transform, written from the game's calls: the parent/children hierarchy
// and local position, rotation and scale, with world values derived through the parents.
using System.Collections;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
	public enum Space
	{
		World,
		Self
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_pParent;
		internal readonly List<Transform> m_vChildren = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get => m_pParent; set => SetParent(value, true); }
		public Transform root => m_pParent == null ? this : m_pParent.root;
		public int childCount => m_vChildren.Count;
		public Transform GetChild(int index) => m_vChildren[index];
		public IEnumerator GetEnumerator() => m_vChildren.ToArray().GetEnumerator();

		public void SetParent(Transform p) => SetParent(p, true);

		/// <summary>Moves this object under <paramref name="p"/> (null: to the root), keeping its world placement if asked.</summary>
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_pParent) return;
			Vector3 vPosition = position, vScale = lossyScale;
			Quaternion qRotation = rotation;
			bool bWasActive = gameObject.activeInHierarchy;
			m_pParent?.m_vChildren.Remove(this);
			m_pParent = p;
			p?.m_vChildren.Add(this);
			if (worldPositionStays)
			{
				position = vPosition;
				rotation = qRotation;
				Vector3 vParentScale = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(vScale.x, vParentScale.x), Div(vScale.y, vParentScale.y), Div(vScale.z, vParentScale.z));
			}
			if (bWasActive != gameObject.activeInHierarchy) Engine.RefreshTree(gameObject);
		}

		private static float Div(float a, float b) => b == 0 ? a : a / b;

		/// <summary>A direct child by name, or a path "a/b" below this transform.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string sPart in name.Split('/'))
			{
				t = t.m_vChildren.Find(c => c.name == sPart);
				if (t == null) return null;
			}
			return t;
		}

		public Vector3 position
		{
			get => m_pParent == null ? localPosition : m_pParent.TransformPoint(localPosition);
			set => localPosition = m_pParent == null ? value : m_pParent.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => m_pParent == null ? localRotation : m_pParent.rotation * localRotation;
			set => localRotation = m_pParent == null ? value : Quaternion.Inverse(m_pParent.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

		/// <summary>World scale as the product of the local scales (rotation not taken into account).</summary>
		public Vector3 lossyScale => m_pParent == null ? localScale : Vector3.Scale(m_pParent.lossyScale, localScale);

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p);
			return m_pParent == null ? v : m_pParent.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(localRotation) * ((m_pParent == null ? p : m_pParent.InverseTransformPoint(p)) - localPosition);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}

		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position += relativeTo == Space.Self ? rotation * translation : translation;
		}
	}
}
