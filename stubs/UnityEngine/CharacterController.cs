// Part of the Unity engine stand-in: CharacterController. Its capsule is an upright box (radius,
// height); Move goes axis by axis (x, z, then y), stops at the first non-trigger collider, and
// steps up onto what is no higher than stepOffset above its feet.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class CharacterController : Collider
	{
		const float Touch = 1e-4f;

		public float radius = 0.5f;
		public float height = 2f;
		public Vector3 center = Vector3.zero;
		public float slopeLimit = 45f;
		public float stepOffset = 0.3f;

		CollisionFlags flags;
		Vector3 lastVelocity;

		public bool isGrounded { get { return (flags & CollisionFlags.Below) != 0; } }
		public CollisionFlags collisionFlags { get { return flags; } }
		public Vector3 velocity { get { return lastVelocity; } }

		internal override void SetShape(Vector3 position, Quaternion rotation, Vector3 scale)
		{
			float r = radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.z));
			float h = Math.Max(height * Math.Abs(scale.y), 2f * r);
			worldBox = new Bounds(rotation * Vector3.Scale(center, scale) + position, new Vector3(2f * r, h, 2f * r));
		}

		/// <summary>Moves by the motion, sliding along whatever blocks one axis, and tells where it was blocked.</summary>
		public CollisionFlags Move(Vector3 motion)
		{
			if (!UpdateShape(false))
			{
				Debug.LogWarning("CharacterController.Move called on inactive controller");
				return CollisionFlags.None;
			}
			Bounds box = worldBox;
			Bounds sweep = box;
			sweep.Encapsulate(new Bounds(box.center + motion, box.size));
			List<Bounds> obstacles = new List<Bounds>();
			foreach (Collider c in Physics.LiveColliders(Physics.AllLayers, false))
			{
				if (c == this) continue;
				if (c.worldBox.Intersects(sweep) && !c.transform.IsChildOf(transform)) obstacles.Add(c.worldBox);
			}

			flags = CollisionFlags.None;
			Vector3 moved = Vector3.zero;
			foreach (int axis in new[] { 0, 2, 1 })
			{
				if (axis == 1)
				{
					// Step up onto a low obstacle walked into (or stood in).
					float lift = 0f;
					foreach (Bounds b in obstacles)
						if (Across(box, b, 1) && b.max.y > box.min.y + Touch && b.max.y <= box.min.y + stepOffset && b.min.y < box.max.y)
							lift = Math.Max(lift, b.max.y - box.min.y);
					if (lift > 0f)
					{
						box.center += new Vector3(0f, lift, 0f);
						moved.y += lift;
						flags |= CollisionFlags.Below;
					}
				}
				float want = motion[axis];
				if (want == 0f) continue;
				float allowed = want;
				foreach (Bounds b in obstacles)
				{
					if (!Across(box, b, axis) || axis != 1 && b.max.y <= box.min.y + stepOffset) continue;
					if (want > 0f && b.min[axis] >= box.max[axis] - Touch) allowed = Math.Min(allowed, Math.Max(0f, b.min[axis] - box.max[axis]));
					else if (want < 0f && b.max[axis] <= box.min[axis] + Touch) allowed = Math.Max(allowed, Math.Min(0f, b.max[axis] - box.min[axis]));
				}
				if (allowed != want) flags |= axis != 1 ? CollisionFlags.Sides : want < 0f ? CollisionFlags.Below : CollisionFlags.Above;
				Vector3 step = Vector3.zero;
				step[axis] = allowed;
				box.center += step;
				moved += step;
			}
			transform.position += moved;
			lastVelocity = Time.deltaTime > 0f ? moved / Time.deltaTime : Vector3.zero;
			return flags;
		}

		// Whether the two boxes overlap (more than touching) on the axes other than the one moved along.
		static bool Across(Bounds a, Bounds b, int axis)
		{
			for (int i = 0; i < 3; i++)
				if (i != axis && (a.max[i] <= b.min[i] + Touch || b.max[i] <= a.min[i] + Touch)) return false;
			return true;
		}
	}
}
