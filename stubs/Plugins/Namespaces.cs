// Stand-in for plug-in namespaces the game only imports (FindObject, GoogleMobileAds.Common). A namespace exists
// for another assembly only if it holds a public type, so each holds one small marker.
namespace FindObject { public static class FindObjectPlugin { } }
