// Stand-in for the single-file JSON helper (global JSON, MiniJSON style): Hashtable/ArrayList/int or double/string/bool, via Newtonsoft.Json.
using System.Collections;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSON
{
    // Null when the text is not valid JSON.
    public static object JsonDecode(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            return null;
        }
        try
        {
            var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None };
            return Convert(JToken.ReadFrom(reader, new JsonLoadSettings { CommentHandling = CommentHandling.Ignore }));
        }
        catch (JsonException e)
        {
            UnityEngine.Debug.LogWarning("JSON.JsonDecode: " + e.Message);
            return null;
        }
    }

    private static object Convert(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                var table = new Hashtable();
                foreach (JProperty property in ((JObject)token).Properties())
                {
                    table[property.Name] = Convert(property.Value);
                }
                return table;
            case JTokenType.Array:
                var list = new ArrayList();
                foreach (JToken item in (JArray)token)
                {
                    list.Add(Convert(item));
                }
                return list;
            case JTokenType.Integer:
                long whole = (long)token;
                return whole >= int.MinValue && whole <= int.MaxValue ? (object)(int)whole : (double)whole;
            case JTokenType.Float:
                return System.Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture);
            case JTokenType.Boolean:
                return (bool)token;
            case JTokenType.String:
                return (string)token;
            default:
                return null;
        }
    }
}
