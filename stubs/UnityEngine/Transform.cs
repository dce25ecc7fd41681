// Stand-in for Unity's Transform: a real parent/child hierarchy with local and world position,
// rotation and scale kept consistent.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[System.NonSerialized] internal Transform parentTransform;
		[System.NonSerialized] internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		internal void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = newParent;
			if (newParent != null) newParent.children.Add(this);
			// Only position and rotation are put back here; localScale is left as it was, whereas
			// Unity's SetParent with worldPositionStays true also adjusts the local scale so the
			// world scale stays the same.
			if (worldPositionStays) { position = pos; rotation = rot; }
			bool nowActive = gameObject.activeInHierarchy;
			if (wasActive && !nowActive) Engine.Deactivated(gameObject);
			if (!wasActive && nowActive) Engine.Activated(gameObject);
		}

		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

		Vector3 lossyScale {
			get {
				Vector3 s = localScale;
				for (var p = parentTransform; p != null; p = p.parentTransform) s = Vector3.Scale(s, p.localScale);
				return s;
			}
		}

		public Vector3 position {
			get {
				if (parentTransform == null) return localPosition;
				return parentTransform.rotation * Vector3.Scale(localPosition, parentTransform.lossyScale) + parentTransform.position;
			}
			set {
				if (parentTransform == null) { localPosition = value; return; }
				Vector3 s = parentTransform.lossyScale;
				Vector3 v = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
				localPosition = new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
			}
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		/// <summary>
		/// Read-only here, while Unity's Transform.eulerAngles and up can also be set.
		/// </summary>
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		/// <summary>Moves along the object's own axes.</summary>
		public void Translate(Vector3 translation) { position += rotation * translation; }
	}
}
