/*
 * Adapts a Json.NET JsonSerializer to RestSharp's serializer and deserializer interfaces, so
 * requests write indented JSON and responses are read from the raw content string through the same
 * configured serializer instance.
 */
using System.IO;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Serializers;

namespace WelraTro.WebAdapter
{
	/// <summary>
	/// RestSharp serializer and deserializer that uses JSON.NET.
	/// </summary>
	public class RestSharpJsonNetSerializer : ISerializer, RestSharp.Deserializers.IDeserializer
	{
		private readonly JsonSerializer _serializer;

		/// <summary>
		/// Default settings ignore JSON members with no matching property and write null and
		/// default-valued members instead of omitting them.
		/// </summary>
		public RestSharpJsonNetSerializer() : this(
			new JsonSerializer
			{
				MissingMemberHandling = MissingMemberHandling.Ignore,
				NullValueHandling = NullValueHandling.Include,
				DefaultValueHandling = DefaultValueHandling.Include
			}
		) { }

		public RestSharpJsonNetSerializer(JsonSerializer serializer)
		{
			// Matches the "application/json" handler name that the client registers for this type.
			ContentType = "application/json";
			this._serializer = serializer;
		}

		public string DateFormat { get; set; }
		public string RootElement { get; set; }
		public string Namespace { get; set; }
		public string ContentType { get; set; }

		public string Serialize(object obj)
		{
			using (var stringWriter = new StringWriter())
			{
				using (var jsonTextWriter = new JsonTextWriter(stringWriter))
				{
					jsonTextWriter.Formatting = Formatting.Indented;
					jsonTextWriter.QuoteChar = '"';

					_serializer.Serialize(jsonTextWriter, obj);

					var result = stringWriter.ToString();
					return result;
				}
			}
		}

		public T Deserialize<T>(IRestResponse response)
		{
			// Reads from response.Content, not the raw bytes, so the text decoding RestSharp
			// already applied is used.
			using (var reader = new JsonTextReader(new StringReader(response.Content)))
			{
				return _serializer.Deserialize<T>(reader);
			}
		}
	}
}
