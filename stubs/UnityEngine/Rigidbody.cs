// Part of the Unity engine stand-in: Rigidbody. Its state is kept, not simulated; a collider on its
// object or below it counts as moving, so that trigger messages reach it as in Unity.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
		public Vector3 velocity;
		public float mass = 1f;
		public float drag;

		public Rigidbody() { Physics.Register(this); }

		internal bool IsLive { get { return !destroyed && gameObject != null && !gameObject.isAsset && gameObject.activeInHierarchy; } }
	}
}
