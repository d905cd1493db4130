// Stand-in for the QualaTorUnitySDK namespaces that the game's code names only in `using` lines.
// Nothing in them is called, so each holds one empty marker type that lets the namespace exist.
namespace QualaTorUnitySDK.GlobalObjects
{
	static class Marker
	{
	}
}

namespace QualaTorUnitySDK.GameLocalizationSystem
{
	static class Marker
	{
	}
}

namespace QualaTorUnitySDK.Utils
{
	static class Marker
	{
	}
}
