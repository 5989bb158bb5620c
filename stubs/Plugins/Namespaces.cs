// Stand-in for plug-in namespaces the game only imports (Tapjoy, FindObject, GoogleMobileAds.Common). A namespace exists
// for another assembly only if it holds a public type, so each holds one small marker.
namespace Tapjoy { public static class TapjoyPlugin { } }
namespace FindObject { public static class FindObjectPlugin { } }
