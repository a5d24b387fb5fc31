// Stands in for LitJson's JsonMapper (not served by the registry): the game's JSON to and from its data
// classes, handed to Newtonsoft.Json and mapped as LitJson maps them.
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace LitJson
{
    public static class JsonMapper
    {
        // LitJson maps every public field (with or without [NonSerialized]) and public property, skips the
        // members a class lacks, writes enums as numbers, leaves date-like strings as strings and gives each
        // list a new instance.
        class LitJsonContract : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                if (member is FieldInfo field && field.IsPublic && !field.IsStatic) property.Ignored = false;
                return property;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new LitJsonContract(),
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            DateParseHandling = DateParseHandling.None,
        };

        public static T ToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, settings);
        }
    }
}
