// Part of the UnityEngine stand-in: Transform (hierarchy, world position/rotation, rotations, moves).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Vector3 localPosition;
		internal Quaternion localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.One;
		internal Transform parent;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		// Keeps the local values (as Unity's SetParent(p, false)).
		internal void SetParent(Transform p)
		{
			if (parent != null) parent.children.Remove(this);
			parent = p;
			if (p != null) p.children.Add(this);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			SetParent(p);
			// Only position and rotation are kept here; Unity with worldPositionStays also changes
			// the local scale to keep the world scale.
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
			}
		}

		internal Matrix4x4 LocalToWorld
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(localPosition, localRotation, m_localScale);
				return parent == null ? m : Matrix4x4.Mul(parent.LocalToWorld, m);
			}
		}

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.LocalToWorld.MultiplyPoint(localPosition);
			set => localPosition = parent == null ? value : Matrix4x4.Inverse(parent.LocalToWorld).MultiplyPoint(value);
		}

		// What is assigned is normalised; a zero quaternion becomes the identity.
		public Quaternion rotation
		{
			get => parent == null ? localRotation : Quaternion.Normalize(Quaternion.Mul(parent.rotation, localRotation));
			set
			{
				Quaternion q = Quaternion.Normalize(value);
				localRotation = parent == null ? q : Quaternion.Normalize(Quaternion.Mul(Quaternion.Inverse(parent.rotation), q));
			}
		}

		public Vector3 localScale
		{
			get => m_localScale;
			set => m_localScale = value;
		}

		public Vector3 up
		{
			get => Quaternion.Rotate(rotation, Vector3.Up);
			set => rotation = Quaternion.FromToRotation(Vector3.Up, value);
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = Vector3.Sub(worldPosition, position);
			if (d.Length < 1e-6f) return;
			rotation = Quaternion.LookRotation(d, Vector3.Up);
		}

		public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = Quaternion.Normalize(Quaternion.Mul(localRotation, q));
			else rotation = Quaternion.Mul(q, rotation);
		}

		// Angle in degrees about an axis in local space.
		public void Rotate(Vector3 axis, float angle) =>
			localRotation = Quaternion.Normalize(Quaternion.Mul(localRotation, Quaternion.AngleAxis(angle, axis)));

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + Quaternion.Rotate(q, Vector3.Sub(position, point));
			rotation = Quaternion.Mul(q, rotation);
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			if (relativeTo == Space.Self) translation = Quaternion.Rotate(rotation, translation);
			position = position + translation;
		}
	}
}
