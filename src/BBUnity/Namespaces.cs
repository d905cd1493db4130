// The BBUnity library's namespaces, which the tile scripts name only in `using` lines: nothing in them
// is called, so each holds one empty marker type that lets the namespace exist.
namespace BBUnity.Actions
{
	static class Marker
	{
	}
}

namespace BBUnity.Actions.Callbacks
{
	static class Marker
	{
	}
}

namespace BBUnity.Fabric
{
	static class Marker
	{
	}
}

namespace BBUnity.Fabric.Serializers
{
	static class Marker
	{
	}
}
