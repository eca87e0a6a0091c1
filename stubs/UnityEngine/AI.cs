// Stand-in for the UnityEngine.AI namespace: the scripts only name it in a using directive.
namespace UnityEngine.AI
{
    internal static class NavMeshPlaceholder { }
}
