// Stand-in for UnityEngine.Networking.UnityWebRequest and its download handlers (Unity engine), written from this project's callers.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
namespace UnityEngine.Networking
{
    /// <summary>Real HTTP through HttpClient; file:// (or a plain absolute path) reads the file.</summary>
    public partial class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; }
        public string method { get; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone => done;
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        /// <summary>Starts the request; the operation completes (on the frame loop) when the response has been read.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Calling this again starts another fetch on the same request, whereas Unity refuses
            // to send a request that has already been sent.
            var op = new UnityWebRequestAsyncOperation(this);
            Task.Run(Fetch).ContinueWith(_ =>
            {
                done = true;
                op.Complete();
            });
            return op;
        }

        async Task Fetch()
        {
            try
            {
                var uri = new Uri(url);
                byte[] data;
                if (uri.IsFile)
                    data = await File.ReadAllBytesAsync(uri.LocalPath, cancel.Token);
                else
                {
                    using var resp = await client.SendAsync(new HttpRequestMessage(new HttpMethod(method), uri), cancel.Token);
                    responseCode = (long)resp.StatusCode;
                    data = await resp.Content.ReadAsByteArrayAsync(cancel.Token);
                    if (!resp.IsSuccessStatusCode)
                        error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                }
                downloadHandler?.ReceiveData(data);
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = cancel.IsCancellationRequested ? "Request aborted" : e.Message;
            }
        }

        /// <summary>Aborts the request if it is still running.</summary>
        public void Dispose() => cancel.Cancel();
    }

    public partial class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; }
    }

    public partial class DownloadHandler
    {
        byte[] received;
        internal virtual void ReceiveData(byte[] data) => received = data;
        public byte[] data => received;
        public string text => received == null ? null : Encoding.UTF8.GetString(received);
    }

    public sealed partial class DownloadHandlerBuffer : DownloadHandler { }

    public sealed partial class DownloadHandlerAudioClip : DownloadHandler
    {
        AudioClip clip;
        /// <summary>
        /// The url and audioType arguments are ignored, and the clip made later holds no sound,
        /// whereas Unity decodes the downloaded data of that audio type into a playable clip.
        /// </summary>
        public DownloadHandlerAudioClip(string url, AudioType audioType) { }
        /// <summary>The clip made from the downloaded data, or null before it has arrived.</summary>
        public AudioClip audioClip => clip ??= data == null ? null : new AudioClip { name = "" };
        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
    }

    public static partial class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
        }
    }
}
