// Part of the Unity engine stand-in: Font, a plain asset that nothing is written with.
namespace UnityEngine
{
	public class Font : Object { }
}
