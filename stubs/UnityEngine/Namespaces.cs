// Stand-ins for namespaces the scripts import but whose members they don't call.
namespace UnityEngine.UI { internal static class Placeholder { } }
namespace UnityEngine.Analytics { internal static class Placeholder { } }
namespace UnityEngine.Advertisements { internal static class Placeholder { } }
