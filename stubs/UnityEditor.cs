// Stands in for UnityEditor and Uniject: the game only imports these namespaces (an editor-only
// sprite packer and an unused dependency-injection library); nothing of them runs here.
namespace UnityEditor
{
    /// <summary>Marks the namespace; the game calls nothing in it.</summary>
    public static class EditorApplication { }
}

namespace Uniject
{
    /// <summary>Marks the namespace; the game calls nothing in it.</summary>
    public static class UnijectNamespace { }
}
