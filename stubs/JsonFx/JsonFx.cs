// Stand-in for the JsonFx serializer as bundled in Pathfinding.Serialization.JsonFx (Pathfinding.JsonFx.dll),
// which no registry serves: the members the client calls, handing the work on to Newtonsoft.Json.
namespace Pathfinding.Serialization.JsonFx
{
    using System;
    using System.Reflection;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;

    /// <summary>Leaves a field or property out of the JSON text.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class JsonIgnoreAttribute : Attribute
    {
    }

    public static class JsonWriter
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, JsonFxSettings.Settings);
        }
    }

    public static class JsonReader
    {
        /// <summary>Empty text gives default(T), as JsonFx does.</summary>
        public static T Deserialize<T>(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(value, JsonFxSettings.Settings);
        }
    }

    internal static class JsonFxSettings
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new Resolver(),
        };

        /// <summary>Honours this library's JsonIgnore besides Newtonsoft's own.</summary>
        private sealed class Resolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                if (member.IsDefined(typeof(JsonIgnoreAttribute), true))
                {
                    property.Ignored = true;
                }
                return property;
            }
        }
    }
}
