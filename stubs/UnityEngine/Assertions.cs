// Stand-in for UnityEngine.Assertions (Unity engine, not rebuilt): imported by a script, nothing of it used; the namespace needs one type.
namespace UnityEngine.Assertions
{
	public static class Assert { }
}
