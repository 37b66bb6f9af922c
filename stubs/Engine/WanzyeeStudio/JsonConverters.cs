// Stand-in for WanzyeeStudio's Json.NET converters of Unity types: Color, Vector2 and Vector3 as objects of their fields.
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace WanzyeeStudio.Json
{
    /// <summary>Reads and writes a struct as an object of named float fields; a field left out keeps its existing value.</summary>
    public abstract class FieldsConverter<T> : JsonConverter<T> where T : struct
    {
        private readonly string[] _names;
        protected FieldsConverter(params string[] names) { _names = names; }
        protected abstract float Get(T value, int index);
        protected abstract T Make(float[] values);

        public override T ReadJson(JsonReader reader, Type objectType, T existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            JObject o = JObject.Load(reader);
            return Make(_names.Select((n, i) => o[n]?.Value<float>() ?? Get(existingValue, i)).ToArray());
        }

        public override void WriteJson(JsonWriter writer, T value, JsonSerializer serializer)
        {
            var o = new JObject();
            for (int i = 0; i < _names.Length; i++) o[_names[i]] = Get(value, i);
            o.WriteTo(writer);
        }
    }

    public class ColorConverter : FieldsConverter<Color>
    {
        public ColorConverter() : base("r", "g", "b", "a") { }
        protected override float Get(Color value, int index) => value[index];
        protected override Color Make(float[] v) => new Color(v[0], v[1], v[2], v[3]);
    }

    public class Vector2Converter : FieldsConverter<Vector2>
    {
        public Vector2Converter() : base("x", "y") { }
        protected override float Get(Vector2 value, int index) => value[index];
        protected override Vector2 Make(float[] v) => new Vector2(v[0], v[1]);
    }

    public class Vector3Converter : FieldsConverter<Vector3>
    {
        public Vector3Converter() : base("x", "y", "z") { }
        protected override float Get(Vector3 value, int index) => value[index];
        protected override Vector3 Make(float[] v) => new Vector3(v[0], v[1], v[2]);
    }
}
