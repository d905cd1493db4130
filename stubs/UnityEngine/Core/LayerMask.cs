// Stand-in for Unity's LayerMask (UnityEngine): layer names and masks.
namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] _names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		public int value { get; set; }

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }

		public static int NameToLayer(string layerName)
		{
			// Only built-in layer names resolve; user layers give -1.
			return System.Array.IndexOf(_names, layerName);
		}
	}
}
