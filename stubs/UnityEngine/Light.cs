// Part of the Unity engine stand-in: Light. It keeps its settings and lights nothing.
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
	}

	public enum LightType { Spot, Directional, Point }
}
