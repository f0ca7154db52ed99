// Stands in for UnityEngine.WWW: real HTTP through the host-name setting; a response is awaited when it is first looked at, so it lands within that frame.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);
        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false, AllowAutoRedirect = false }) { Timeout = Timeout };

        private readonly Task pending;
        private string failure;
        private byte[] body = new byte[0];

        public WWW(string url)
        {
            string target = Engine.ResolveUrl(url);
            if (target == null)
                failure = "Cannot resolve destination host";
            else
                pending = Fetch(target);
        }

        private async Task Fetch(string target)
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(target).ConfigureAwait(false))
                {
                    body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (TaskCanceledException)
            {
                failure = "Timed out";
            }
            catch (Exception e)
            {
                failure = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        private void Wait()
        {
            if (pending != null && !pending.IsCompleted && !pending.Wait(Timeout + TimeSpan.FromSeconds(1)))
                failure = failure ?? "Timed out";
        }

        /// <summary>
        /// Blocks until the request ends or times out and always gives true, unlike Unity, where
        /// isDone stays false while the download is still running.
        /// </summary>
        public bool isDone { get { Wait(); return true; } }

        public string error { get { Wait(); return failure; } }
        public byte[] bytes { get { Wait(); return body; } }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int bom = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, bom, b.Length - bom);
            }
        }

        // A placeholder of the image's size (the pixels are not decoded).
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        // Form-style escaping: spaces become '+', other reserved characters %XX.
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
    }
}
