// Stand-in for the Unity engine: UnityWebRequest (real HTTP POST of a WWWForm on a background task), WWWForm, DownloadHandler.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }

        /// <summary>UTF-8 decoding that keeps a byte-order mark as the character U+FEFF.</summary>
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient Client = new HttpClient();
        WWWForm form;

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public bool isDone { get; private set; }

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest { url = uri, method = "POST", form = formData };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            var content = new FormUrlEncodedContent(form?.Fields ?? new List<KeyValuePair<string, string>>());
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage resp = await Client.PostAsync(url, content))
                    {
                        responseCode = (long)resp.StatusCode;
                        downloadHandler.data = await resp.Content.ReadAsByteArrayAsync();
                        if (responseCode >= 400)
                        {
                            isHttpError = true;
                            error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                        }
                    }
                }
                catch (Exception e)
                {
                    isNetworkError = true;
                    error = e.InnerException?.Message ?? e.Message;
                }
                isDone = true;
                op.progress = 1f;
                op.isDone = true;
            });
            return op;
        }

        public void Dispose() { }
    }
}
