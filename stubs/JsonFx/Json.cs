// Stand-in for JsonFx (JsonFx.Json): reading and writing JSON, handed on to Newtonsoft.Json, with JsonFx-style type converters.
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
	public abstract class JsonConverter
	{
		public abstract bool CanConvert(Type t);
		public abstract Dictionary<string, object> WriteJson(Type type, object value);
		public abstract object ReadJson(Type type, Dictionary<string, object> value);
	}

	// Lets Newtonsoft.Json apply a JsonFx converter: the value is written as the converter's dictionary and read back from it.
	class ConverterBridge : Newtonsoft.Json.JsonConverter
	{
		readonly JsonConverter converter;
		public ConverterBridge(JsonConverter converter) { this.converter = converter; }
		public override bool CanConvert(Type t) { return converter.CanConvert(t); }
		public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer) { serializer.Serialize(writer, converter.WriteJson(value.GetType(), value)); }
		public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type type, object existing, JsonSerializer serializer) { return converter.ReadJson(type, JObject.Load(reader).ToObject<Dictionary<string, object>>()); }
	}

	public class JsonReaderSettings
	{
		internal readonly JsonSerializerSettings json = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };
		public void AddTypeConverter(JsonConverter converter) { json.Converters.Add(new ConverterBridge(converter)); }
	}

	public class JsonWriterSettings
	{
		internal readonly JsonSerializerSettings json = new JsonSerializerSettings();
		public void AddTypeConverter(JsonConverter converter) { json.Converters.Add(new ConverterBridge(converter)); }
	}

	public class JsonReader
	{
		readonly string input;
		readonly JsonReaderSettings settings;
		public JsonReader(string input, JsonReaderSettings settings) { this.input = input; this.settings = settings; }
		public static T Deserialize<T>(string value) { return new JsonReader(value, new JsonReaderSettings()).Deserialize<T>(); }
		public T Deserialize<T>() { return JsonConvert.DeserializeObject<T>(input, settings.json); }
	}

	public class JsonWriter
	{
		readonly StringBuilder output;
		readonly JsonWriterSettings settings;
		public JsonWriter(StringBuilder output, JsonWriterSettings settings) { this.output = output; this.settings = settings; }
		public void Write(object value) { output.Append(JsonConvert.SerializeObject(value, settings.json)); }
	}
}
