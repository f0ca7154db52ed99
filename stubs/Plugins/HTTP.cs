// Stand-in for the HTTP request library (namespace HTTP: Request, Response), sending through HttpClient.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using UnityEngine;

namespace HTTP
{
    public class Response
    {
        public int status;
        public string message;
        public byte[] Bytes;
        public Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        public string Text
        {
            get { return Bytes == null ? null : Encoding.UTF8.GetString(Bytes); }
        }
    }

    // Send makes the transfer at once (waiting at most Timeout), but as the library, whose thread hands the answer to
    // the main thread's update, the request is done and its callback runs only at the start of the next frame.
    public class Request
    {
        private static readonly List<KeyValuePair<Request, Action<Request>>> answered = new List<KeyValuePair<Request, Action<Request>>>();

        static Request()
        {
            Engine.BeforeFrame += Deliver;
        }

        private static void Deliver()
        {
            var due = new List<KeyValuePair<Request, Action<Request>>>(answered);
            answered.Clear();
            foreach (KeyValuePair<Request, Action<Request>> answer in due)
            {
                answer.Key.isDone = true;
                if (LogAllRequests)
                {
                    Debug.Log(answer.Key.InfoString(VerboseLogging));
                }
                if (answer.Value != null)
                {
                    answer.Value(answer.Key);
                }
            }
        }

        public static bool LogAllRequests;
        public static bool VerboseLogging;
        public static bool wwwGlobalFallback;
        public static TimeSpan Timeout = TimeSpan.FromSeconds(15);

        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseProxy = false }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        public string method;
        public Uri uri;
        public byte[] bytes;
        public Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        public Response response;
        public Exception exception;
        public bool isDone;
        public bool wwwFallback = wwwGlobalFallback;
        private bool sent;

        public Request(string method, string uri)
        {
            this.method = method;
            this.uri = new Uri(uri);
        }

        public Request(string method, string uri, byte[] bytes) : this(method, uri)
        {
            this.bytes = bytes;
        }

        public string Text
        {
            get { return bytes == null ? null : Encoding.UTF8.GetString(bytes); }
            set { bytes = value == null ? null : Encoding.UTF8.GetBytes(value); }
        }

        public void AddHeader(string name, string value)
        {
            List<string> list;
            if (!headers.TryGetValue(name, out list))
            {
                headers[name] = list = new List<string>();
            }
            list.Add(value);
        }

        public void SetHeader(string name, string value)
        {
            headers[name] = new List<string> { value };
        }

        public void Send(Action<Request> callback)
        {
            sent = true;
            isDone = false;
            response = null;
            exception = null;
            try
            {
                Transfer();
            }
            catch (Exception e)
            {
                exception = e;
            }
            answered.Add(new KeyValuePair<Request, Action<Request>>(this, callback));
        }

        private void Transfer()
        {
            string url = Engine.ResolveUrl(uri.AbsoluteUri);
            if (string.IsNullOrEmpty(url))
            {
                throw new HttpRequestException("Host not mapped: " + uri.Host);
            }
            using (var message = new HttpRequestMessage(new HttpMethod(method), url))
            {
                if (bytes != null)
                {
                    message.Content = new ByteArrayContent(bytes);
                }
                foreach (KeyValuePair<string, List<string>> header in headers)
                {
                    if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                    {
                        message.Content.Headers.Remove(header.Key);
                        message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                using (var cancel = new System.Threading.CancellationTokenSource(Timeout))
                using (HttpResponseMessage reply = client.Send(message, cancel.Token))
                {
                    var result = new Response { status = (int)reply.StatusCode, message = reply.ReasonPhrase };
                    foreach (var header in reply.Headers)
                    {
                        result.headers[header.Key] = new List<string>(header.Value);
                    }
                    foreach (var header in reply.Content.Headers)
                    {
                        result.headers[header.Key] = new List<string>(header.Value);
                    }
                    var body = new MemoryStream();
                    reply.Content.ReadAsStream(cancel.Token).CopyTo(body);
                    result.Bytes = body.ToArray();
                    response = result;
                }
            }
        }

        // Sends the request if nobody has yet; the coroutine ends once the response is in.
        public IEnumerator WaitForResponse()
        {
            if (!sent)
            {
                Send(null);
            }
            while (!isDone)
            {
                yield return null;
            }
        }

        public string ResponseText()
        {
            return response == null ? null : response.Text;
        }

        public byte[] ResponseBytes()
        {
            return response == null ? null : response.Bytes;
        }

        public string InfoString(bool verbose)
        {
            var info = new StringBuilder();
            info.Append(method).Append(' ').Append(uri).Append(wwwFallback ? " (www fallback)" : string.Empty);
            info.Append(" -> ").Append(exception != null ? "error: " + exception.Message : response == null ? "no response" : response.status + " " + response.message);
            if (verbose)
            {
                foreach (KeyValuePair<string, List<string>> header in headers)
                {
                    info.Append("\n> ").Append(header.Key).Append(": ").Append(string.Join(", ", header.Value.ToArray()));
                }
                if (bytes != null)
                {
                    info.Append("\n> ").Append(Text);
                }
                if (response != null)
                {
                    foreach (KeyValuePair<string, List<string>> header in response.headers)
                    {
                        info.Append("\n< ").Append(header.Key).Append(": ").Append(string.Join(", ", header.Value.ToArray()));
                    }
                    info.Append("\n< ").Append(response.Text);
                }
            }
            return info.ToString();
        }
    }
}
