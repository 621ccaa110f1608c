/*
 * Adapts XmlUtils to RestSharp's XML interfaces. Deserialization returns default(T) rather than
 * throwing whenever the transport failed, the response is incomplete, the status isn't 200, the
 * body is empty, or the content type isn't XML.
 */
using System;
using WelraTro.Toolkit;
using RestSharp;
using RestSharp.Deserializers;
using RestSharp.Serialization.Xml;
using RestSharp.Serializers;

namespace WelraTro.WebAdapter
{
	/// <summary>
	/// RestSharp serializer and deserializer that uses System.Xml.
	/// </summary>
	public class RestSharpSystemXmlSerializer : IDeserializer, IXmlSerializer
	{

		public RestSharpSystemXmlSerializer()
		{
			ContentType = "application/xml";
		}

		public string DateFormat { get; set; }

		public string RootElement { get; set; }

		public string Namespace { get; set; }

		public string ContentType { get; set; }

		public string Serialize(object obj)
		{
			return XmlUtils.SerializeToString(obj, true, false);
		}

		public T Deserialize<T>(IRestResponse response)
		{
			if (response.ErrorException != null)
			{
				return default(T);
			}

			if (response.ResponseStatus != ResponseStatus.Completed)
			{
				return default(T);
			}

			if (response.StatusCode != System.Net.HttpStatusCode.OK)
			{
				return default(T);
			}

			// Only a reported length of zero stops here; an unknown length passes on.
			if (response.ContentLength == 0)
			{
				return default(T);
			}

			// Contains rather than equality, so "application/xml; charset=utf-8" or "text/xml"
			// both pass.
			if (!response.ContentType.Contains("application/xml") && !response.ContentType.Contains("text/xml"))
			{
				return default(T);
			}

			return XmlUtils.DeserializeFromString<T>(response.Content);
			
		}
		
	}
}
