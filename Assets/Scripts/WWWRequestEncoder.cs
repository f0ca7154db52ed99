using System;
using System.Collections.Generic;
using System.Text;
using JsonFx.Json;
using UnityEngine;

// Turns requests into HTTP posts to the lobby and its answers back into the game's classes. An
// answer that is an Error is thrown; a request that got no answer decodes to null.
public static class WWWRequestEncoder
{
    public static WWWRequest EncodeRequestWWWPost(Request request)
    {
        if (request == null)
        {
            return null;
        }
        return Post(request, request.url, JsonWriter.Serialize(request));
    }

    // The list goes as the body; the request's sign-in token goes in the query.
    public static WWWRequest EncodeRequestWWWPostArray<T>(Request request, List<T> list)
    {
        if (request == null)
        {
            return null;
        }
        return Post(request, request.url + "?authToken=" + Uri.EscapeDataString(request.authToken ?? string.Empty), JsonWriter.Serialize(list));
    }

    private static WWWRequest Post(Request request, string url, string json)
    {
        HTTP.Request www = new HTTP.Request("POST", url, Encoding.UTF8.GetBytes(json));
        www.SetHeader("Content-Type", "application/json");
        return new WWWRequest(request, www);
    }

    public static T DecodeResponse<T>(WWWRequest request)
    {
        string text = Answer(request);
        if (text == null)
        {
            return default(T);
        }
        return new JsonReader(text, Settings()).Deserialize<T>();
    }

    public static List<T> DecodeResponseArray<T>(WWWRequest request)
    {
        string text = Answer(request);
        if (text == null)
        {
            return new List<T>();
        }
        return new JsonReader(text, Settings()).Deserialize<List<T>>() ?? new List<T>();
    }

    // The answer's text, null when there is none; an Error answer is thrown.
    private static string Answer(WWWRequest request)
    {
        if (request == null || request.www.exception != null || request.www.response == null)
        {
            Debug.Log("No answer: " + request);
            return null;
        }
        string text = request.www.ResponseText();
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }
        Error error = new JsonReader(text, Settings()).Deserialize() as Error;
        if (error != null)
        {
            throw error;
        }
        return text;
    }

    private static JsonReaderSettings Settings()
    {
        JsonReaderSettings settings = new JsonReaderSettings();
        settings.TypeHintName = "_t";
        return settings;
    }

    public static string ByteArrayToHexString(byte[] bytes)
    {
        StringBuilder sb = new StringBuilder(bytes.Length * 2);
        foreach (byte b in bytes)
        {
            sb.Append(b.ToString("x2"));
        }
        return sb.ToString();
    }
}
