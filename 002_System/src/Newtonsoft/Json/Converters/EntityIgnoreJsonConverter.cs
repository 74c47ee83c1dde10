/*
 * JSON converter for any type whose short name is EntityWrapperWithoutRelationships`1, whatever
 * its namespace or type argument. It writes JSON null for such values and always reads them back
 * as null.
 */
using System;
using System.Runtime.Serialization.Formatters;
using Newtonsoft.Json;

namespace Newtonsoft.Json.Converters
{
    public class EntityIgnoreJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType.Name == "EntityWrapperWithoutRelationships`1";
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue((object)null);
        }
    }
}
