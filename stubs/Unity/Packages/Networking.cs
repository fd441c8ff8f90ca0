// Stand-in for UnityWebRequest: real HTTP through HttpClient, with the timeout, headers and WWWForm bodies the
// scripts set. The request runs on the thread pool; a coroutine that yields its operation resumes when it ends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        volatile bool finished;
        public override bool isDone { get => finished; internal set => finished = value; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        readonly string method, url;
        readonly WWWForm form;
        readonly List<(string name, string value)> headers = new List<(string, string)>();

        public int timeout;
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        UnityWebRequest(string method, string url, WWWForm form) { this.method = method; this.url = url; this.form = form; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest("GET", uri, null);
        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest("POST", uri, formData);

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a request header with a null or empty name");
            headers.Add((name, value));
        }

        /// <summary>
        /// A second call here starts another request, while Unity throws when a request that was
        /// already sent is sent again.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            Task.Run(async () =>
            {
                using var cancel = new CancellationTokenSource();
                if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
                try
                {
                    var message = new HttpRequestMessage(new HttpMethod(method), url);
                    if (form != null) message.Content = new FormUrlEncodedContent(form.fields);
                    // Content headers such as Content-Type fail TryAddWithoutValidation and are
                    // silently dropped here, while Unity sends a header given to SetRequestHeader.
                    foreach (var (name, value) in headers) message.Headers.TryAddWithoutValidation(name, value);
                    using var response = await client.SendAsync(message, cancel.Token);
                    downloadHandler.text = await response.Content.ReadAsStringAsync(cancel.Token);
                    if (response.IsSuccessStatusCode) result = Result.Success;
                    else { result = Result.ProtocolError; error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}"; }
                }
                catch (OperationCanceledException) { result = Result.ConnectionError; error = "Request timeout"; }
                catch (Exception e) { result = Result.ConnectionError; error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message; }
                op.isDone = true;
            });
            return op;
        }

        /// <summary>
        /// Does nothing here, while Unity's Dispose frees the request's native resources.
        /// </summary>
        public void Dispose() { }
    }
}
