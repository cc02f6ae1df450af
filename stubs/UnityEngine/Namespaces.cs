// Part of the UnityEngine stand-in: the engine namespaces the game imports but does not use.
namespace UnityEngine.UI { internal static class Placeholder { } }
namespace UnityEngine.SceneManagement { internal static class Placeholder { } }
namespace UnityEngine.Rendering { internal static class Placeholder { } }
namespace UnityEngine.Networking { internal static class Placeholder { } }
namespace UnityEngine.Events { internal static class Placeholder { } }
namespace UnityEngine.EventSystems { internal static class Placeholder { } }
