// Stand-in for the Unity engine's namespaces UnityEngine.Networking and UnityEngine.SocialPlatforms: the scripts import them
// and use nothing from them, so each holds only an internal placeholder.
namespace UnityEngine.Networking
{
    internal static class NetworkingPlaceholder { }
}

namespace UnityEngine.SocialPlatforms
{
    internal static class SocialPlatformsPlaceholder { }
}
