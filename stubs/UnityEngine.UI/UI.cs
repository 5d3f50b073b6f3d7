// Stand-in for the UnityEngine.UI namespace (Unity is not here): the scripts import it but use none of its types.
namespace UnityEngine.UI
{
	// A namespace needs one type in it to exist.
	internal static class Placeholder { }
}
