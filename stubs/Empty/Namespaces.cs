// Stand-in written for this project: libraries whose namespaces the game only names in using
// lines and from which it uses nothing. A namespace exists for the compiler only when some type is
// in it, so each gets one small internal placeholder type.
namespace I2.Loc { internal static class Placeholder { } }
namespace NaughtyAttributes { internal static class Placeholder { } }
namespace MoreMountains.Tools { internal static class Placeholder { } }
namespace Ayellowpaper.SerializedCollections { internal static class Placeholder { } }
namespace UnityEngine.UI.Extensions { internal static class Placeholder { } }
namespace UnityEngine.Rendering { internal static class Placeholder { } }
namespace UnityEngine.SocialPlatforms { internal static class Placeholder { } }
