// Stand-in for UnityEngine's WWW and WWWForm: a real HTTP request (System.Net.Http) or a real file read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    // http(s) URLs are fetched in the background; file:// URLs and plain paths are read at construction.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { UseProxy = false });

        readonly string m_url;
        readonly Dictionary<string, string> m_headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        byte[] m_bytes;
        string m_error;
        volatile bool m_done;

        public WWW(string url) : this(url, (byte[])null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_url = url;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                Task.Run(() => Send(postData, headers));
                return;
            }
            try
            {
                m_bytes = File.ReadAllBytes(url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url);
            }
            catch (Exception e)
            {
                m_error = e.Message;
            }
            m_done = true;
        }

        async Task Send(byte[] post_data, Dictionary<string, string> headers)
        {
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(post_data == null ? HttpMethod.Get : HttpMethod.Post, m_url))
                {
                    if (post_data != null)
                    {
                        request.Content = new ByteArrayContent(post_data);
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                    }
                    foreach (KeyValuePair<string, string> h in headers ?? new Dictionary<string, string>())
                    {
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        {
                            request.Content.Headers.Remove(h.Key);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                    using (HttpResponseMessage response = await s_client.SendAsync(request))
                    {
                        m_bytes = await response.Content.ReadAsByteArrayAsync();
                        foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers.Concat(response.Content.Headers))
                        {
                            m_headers[h.Key] = string.Join(", ", h.Value);
                        }
                        if (!response.IsSuccessStatusCode)
                        {
                            m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_error = e.Message;
            }
            m_done = true;
        }

        public bool isDone
        {
            get { return m_done; }
        }

        public float progress
        {
            // Only 0 or 1, never a fraction, unlike Unity, which reports partial download
            // progress.
            get { return m_done ? 1f : 0f; }
        }

        public string error
        {
            get { return m_done ? m_error : null; }
        }

        public byte[] bytes
        {
            get { return m_done && m_bytes != null ? m_bytes : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); }
        }

        public Dictionary<string, string> responseHeaders
        {
            get { return m_done ? m_headers : new Dictionary<string, string>(); }
        }

        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(0, 0);
                tex.LoadImage(bytes);
                return tex;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                string path = m_url.Split('?')[0];
                return m_done && m_error == null ? new AssetBundle(path.Substring(path.LastIndexOf('/') + 1), bytes) : null;
            }
        }

        public override bool keepWaiting
        {
            get { return !m_done; }
        }

        /// <summary>
        /// Does nothing, so a background request keeps running, whereas Unity's Dispose aborts an
        /// unfinished download.
        /// </summary>
        public void Dispose()
        {
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        public static string UnEscapeURL(string s)
        {
            return WebUtility.UrlDecode(s);
        }
    }

    public class WWWForm
    {
        readonly List<(string name, byte[] value, string file, string type)> m_fields = new List<(string, byte[], string, string)>();
        readonly string m_boundary = "form-" + Guid.NewGuid().ToString("N");

        bool Multipart
        {
            get { return m_fields.Any(f => f.file != null); }
        }

        public void AddField(string fieldName, string value)
        {
            m_fields.Add((fieldName, Encoding.UTF8.GetBytes(value), null, null));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            m_fields.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers
        {
            get
            {
                string type = Multipart ? "multipart/form-data; boundary=" + m_boundary : "application/x-www-form-urlencoded";
                return new Dictionary<string, string> { { "Content-Type", type } };
            }
        }

        public byte[] data
        {
            get
            {
                if (!Multipart)
                {
                    return Encoding.UTF8.GetBytes(string.Join("&", m_fields.Select(f => WWW.EscapeURL(f.name) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(f.value)))));
                }
                MemoryStream ms = new MemoryStream();
                foreach (var f in m_fields)
                {
                    string head = "--" + m_boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\""
                        + (f.file != null ? "; filename=\"" + f.file + "\"\r\nContent-Type: " + f.type : "") + "\r\n\r\n";
                    ms.Write(Encoding.UTF8.GetBytes(head));
                    ms.Write(f.value);
                    ms.Write(Encoding.UTF8.GetBytes("\r\n"));
                }
                ms.Write(Encoding.UTF8.GetBytes("--" + m_boundary + "--\r\n"));
                return ms.ToArray();
            }
        }
    }
}
