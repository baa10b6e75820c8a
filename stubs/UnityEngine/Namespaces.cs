// Stand-in for the Unity engine (UnityEngine, Unity 4 shape), plain: it lets the game's code run,
// it does not render. Namespaces that the game's files name only in a using directive; C# needs
// a type inside to declare one, so each holds an internal placeholder.
namespace UnityEngine.UI { internal static class NamespaceAnchor { } }
namespace UnityEngine.SceneManagement { internal static class NamespaceAnchor { } }
namespace UnityEngine.EventSystems { internal static class NamespaceAnchor { } }
namespace UnityEngine.Events { internal static class NamespaceAnchor { } }
namespace UnityEngine.Video { internal static class NamespaceAnchor { } }
namespace UnityEngine.Rendering { internal static class NamespaceAnchor { } }
namespace UnityEngine.Profiling { internal static class NamespaceAnchor { } }
namespace UnityEngine.Sprites { internal static class NamespaceAnchor { } }
namespace UnityEngine_easy { internal static class NamespaceAnchor { } }
namespace PreloadFor2022 { internal static class NamespaceAnchor { } }
namespace OptimizeSpace { internal static class NamespaceAnchor { } }
namespace MiniJSON { internal static class NamespaceAnchor { } }
