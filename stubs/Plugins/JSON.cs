// Stand-in for the JSON helper: Hashtable, ArrayList, string, double, bool and null, by Newtonsoft.Json.
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class JSON
{
	public static string JsonEncode(object json)
	{
		return JsonConvert.SerializeObject(json);
	}

	// Null for text that is not JSON.
	public static object JsonDecode(string json)
	{
		try
		{
			JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
			JToken token = JToken.ReadFrom(reader);
			return reader.Read() ? null : ToValue(token);
		}
		catch (JsonException) { return null; }
	}

	static object ToValue(JToken token)
	{
		switch (token.Type)
		{
			case JTokenType.Object:
				Hashtable table = new Hashtable();
				foreach (JProperty p in ((JObject)token).Properties()) table[p.Name] = ToValue(p.Value);
				return table;
			case JTokenType.Array:
				ArrayList list = new ArrayList();
				foreach (JToken item in token) list.Add(ToValue(item));
				return list;
			case JTokenType.Integer:
			case JTokenType.Float: return (double)token;
			case JTokenType.Boolean: return (bool)token;
			case JTokenType.String: return (string)token;
			default: return null;
		}
	}
}
