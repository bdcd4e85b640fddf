// Stand-in for the Unity engine (UnityEngine): Transform, the position, rotation and scale of a GameObject in its
// parent's space, and the parent/child hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 _localPosition;
		internal Quaternion _localRotation = Quaternion.identity;
		internal Vector3 _localScale = Vector3.one;
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();

		internal Transform() { }

		/// <summary>Setting it keeps the world position, rotation and scale (as Unity does).</summary>
		public Transform parent { get { return _parent; } set { SetParent(value, true); } }
		public void SetParent(Transform parent) { SetParent(parent, true); }
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if ((object)parent == _parent) return;
			Vector3 p = position, s = lossyScale;
			Quaternion r = rotation;
			Attach(parent);
			if (worldPositionStays)
			{
				position = p;
				rotation = r;
				Vector3 ps = (object)parent == null ? Vector3.one : parent.lossyScale;
				_localScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
			}
			if ((object)_gameObject != null) Lifecycle.SyncHierarchy(_gameObject);
		}
		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		/// <summary>Moves this into the parent's list of children, leaving the local values as they are.</summary>
		internal void Attach(Transform parent)
		{
			if ((object)_parent != null) _parent._children.Remove(this);
			_parent = parent;
			if ((object)parent != null) parent._children.Add(this);
		}

		/// <summary>Enumerates the direct children (a copy, so the loop may re-parent or destroy them).</summary>
		public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
		public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { _localRotation = Quaternion.Euler(value); } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
				return (object)_parent == null ? m : _parent.localToWorldMatrix * m;
			}
		}

		public Vector3 position
		{
			get { return (object)_parent == null ? _localPosition : _parent.localToWorldMatrix.MultiplyPoint3x4(_localPosition); }
			set { _localPosition = (object)_parent == null ? value : _parent.localToWorldMatrix.inverse.MultiplyPoint3x4(value); }
		}
		public Quaternion rotation
		{
			get { return (object)_parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = (object)_parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		internal Vector3 lossyScale { get { return (object)_parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		/// <summary>Moves along the object's own axes.</summary>
		public void Translate(Vector3 translation) { position += rotation * translation; }
		/// <summary>Rotates about the object's own axes by Euler angles (degrees).</summary>
		public void Rotate(float xAngle, float yAngle, float zAngle) { _localRotation = _localRotation * Quaternion.Euler(xAngle, yAngle, zAngle); }
		public void Rotate(Vector3 axis, float angle) { _localRotation = _localRotation * Quaternion.AngleAxis(angle, axis); }

		public Vector3 TransformPoint(Vector3 position) { return localToWorldMatrix.MultiplyPoint3x4(position); }
	}
}
