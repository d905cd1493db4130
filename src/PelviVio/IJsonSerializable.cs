/*
 * Contract for types that load from and save to a JsonObject.
 */
namespace PelviVio
{
	public interface IJsonSerializable
	{
		void FromJsonObject(JsonObject obj);
		JsonObject ToJsonObject();
	}
}
