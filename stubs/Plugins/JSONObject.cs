// Stand-in for "JSONObject for Unity" (global JSONObject): parsed with Newtonsoft.Json.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
    private readonly JToken token;
    public string str;

    public JSONObject(string text) : this(Parse(text))
    {
    }

    private JSONObject(JToken token)
    {
        this.token = token;
        if (token != null && token.Type == JTokenType.String)
        {
            str = (string)token;
        }
    }

    private static JToken Parse(string text)
    {
        try
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            var reader = new JsonTextReader(new System.IO.StringReader(text)) { DateParseHandling = DateParseHandling.None };
            return JToken.ReadFrom(reader, new JsonLoadSettings { CommentHandling = CommentHandling.Ignore });
        }
        catch (JsonException e)
        {
            UnityEngine.Debug.LogWarning("JSONObject: " + e.Message);
            return null;
        }
    }

    // Null when this is not an object or has no such field.
    public JSONObject GetField(string name)
    {
        JObject obj = token as JObject;
        JToken field;
        return obj != null && obj.TryGetValue(name, out field) ? new JSONObject(field) : null;
    }

    public override string ToString()
    {
        return token == null ? "null" : token.ToString(Formatting.None);
    }
}
