/*
 * Thin static wrapper that turns objects into JSON text and back with JsonFx's JsonWriter and
 * JsonReader.
 */
namespace ServerCommon.Json
{
    using Pathfinding.Serialization.JsonFx;

    public static class JsonSeriablizer
    {
        public static string SerializeObject(object o)
        {
            string data = JsonWriter.Serialize(o);

            return data;
        }

        public static T DeserializeObject<T>(string json)
        {
            return JsonReader.Deserialize<T>(json);
        }
    }
}
