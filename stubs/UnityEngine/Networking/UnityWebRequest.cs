// Stand-in for Unity's UnityWebRequest, DownloadHandler(Buffer, File) and WWWForm: real HTTP through
// System.Net.Http, the request running on its own while the player loop runs frames; SendWebRequest gives an
// AsyncOperation that a coroutine waits on, done when the answer has been read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };
        static int pending;
        static Func<bool> installedWork;

        public string url;
        public string method;
        public int timeout;
        public bool useHttpContinue = true;
        public DownloadHandler downloadHandler;
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }
        byte[] body;
        string contentType;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        long received, expected = -1;
        Task<Exception> task;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string url)
        {
            return new UnityWebRequest(url, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Post(string url, WWWForm form)
        {
            return new UnityWebRequest(url, kHttpVerbPOST)
            {
                downloadHandler = new DownloadHandlerBuffer(),
                body = form.data,
                contentType = "application/x-www-form-urlencoded",
            };
        }

        public float downloadProgress
        {
            get
            {
                if (isDone) return 1f;
                long e = Interlocked.Read(ref expected);
                return e > 0 ? (float)Interlocked.Read(ref received) / e : 0f;
            }
        }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (downloadHandler == null) downloadHandler = new DownloadHandlerBuffer();
            Interlocked.Increment(ref pending);
            if (PlayerLoop.realTimeWork != installedWork)
            {
                Func<bool> before = PlayerLoop.realTimeWork;
                installedWork = () => Volatile.Read(ref pending) > 0 || before();
                PlayerLoop.realTimeWork = installedWork;
            }
            task = Task.Run(Run);
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            op.doneCheck = () =>
            {
                if (!isDone && task.IsCompleted) Finish(task.Result);
                return isDone;
            };
            op.progressCheck = () => downloadProgress;
            return op;
        }

        async Task<Exception> Run()
        {
            try
            {
                using (var cts = new CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : Timeout.InfiniteTimeSpan))
                using (var msg = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    if (body != null)
                    {
                        msg.Content = new ByteArrayContent(body);
                        msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    }
                    foreach (var h in headers) msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using (HttpResponseMessage resp = await client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, cts.Token))
                    {
                        responseCode = (long)resp.StatusCode;
                        Interlocked.Exchange(ref expected, resp.Content.Headers.ContentLength ?? -1);
                        using (Stream s = await resp.Content.ReadAsStreamAsync(cts.Token))
                        {
                            var buffer = new byte[16384];
                            int n;
                            while ((n = await s.ReadAsync(buffer, 0, buffer.Length, cts.Token)) > 0)
                            {
                                downloadHandler.Receive(buffer, n);
                                Interlocked.Add(ref received, n);
                            }
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
            finally
            {
                Interlocked.Decrement(ref pending);
            }
        }

        void Finish(Exception ex)
        {
            downloadHandler.Complete();
            isDone = true;
            if (ex != null)
            {
                result = Result.ConnectionError;
                error = ex is OperationCanceledException ? "Request timeout" : "Cannot connect to destination host";
            }
            else if (responseCode >= 400)
            {
                result = Result.ProtocolError;
                error = "HTTP/1.1 " + responseCode;
            }
            else result = Result.Success;
        }


        public void Dispose()
        {
            downloadHandler?.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public abstract class DownloadHandler : IDisposable
    {
        internal abstract void Receive(byte[] buffer, int count);
        internal virtual void Complete() { }
        public virtual byte[] data { get { return null; } }
        public virtual string text { get { byte[] d = data; return d == null ? null : Encoding.UTF8.GetString(d); } }
        public virtual void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
        readonly MemoryStream stream = new MemoryStream();
        internal override void Receive(byte[] buffer, int count) { stream.Write(buffer, 0, count); }
        public override byte[] data { get { return stream.ToArray(); } }
    }

    /// <summary>Writes what is received straight to a file (the folder must exist).</summary>
    public class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        FileStream stream;
        public DownloadHandlerFile(string path) { this.path = path; }
        internal override void Receive(byte[] buffer, int count)
        {
            if (stream == null) stream = new FileStream(path, FileMode.Create, FileAccess.Write);
            stream.Write(buffer, 0, count);
        }
        internal override void Complete()
        {
            if (stream == null) File.WriteAllBytes(path, new byte[0]);
            Dispose();
        }
        public override void Dispose() { stream?.Dispose(); stream = null; }
        public override string text { get { return null; } }
    }
}

namespace UnityEngine
{
    /// <summary>A form posted as application/x-www-form-urlencoded.</summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}
