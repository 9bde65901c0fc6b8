// Stand-in for Unity's UnityWebRequest: no network. A request reads from this machine only and
// finishes on the next frame (through the main-thread pump). A file:// URL reads that file; an
// http(s) URL is served from the local folder that the host maps its host name to (see MapHost):
// https://cdn.example/Settings/X reads <folder>/Settings/X. A missing file gives ProtocolError 404,
// an unmapped host, or any host while the host program is offline, ConnectionError "Cannot resolve
// destination host".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";

        private static readonly Dictionary<string, string> FolderByHost = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> _requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private bool _sent;
        private UnityWebRequestAsyncOperation _operation;

        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError,
        }

        public UnityWebRequest() : this(null, kHttpVerbGET)
        {
        }

        public UnityWebRequest(string url) : this(url, kHttpVerbGET)
        {
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        /// <summary>The host's part: serves http(s) requests to hostName from the files under folder (null removes the mapping).</summary>
        public static void MapHost(string hostName, string folder)
        {
            if (folder == null) FolderByHost.Remove(hostName);
            else FolderByHost[hostName] = Path.GetFullPath(folder);
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);

        /// <summary>Form encoding: spaces become '+', other reserved characters %XX of their UTF-8 bytes.</summary>
        public static string EscapeURL(string s) => s == null ? null : WebUtility.UrlEncode(s);

        public string url { get; set; }
        public string method { get; set; }
        public Uri uri => Uri.TryCreate(url, UriKind.Absolute, out var u) ? u : null;
        public int timeout { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool isDone { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public float downloadProgress => isDone ? 1f : _sent ? 0f : -1f;

        /// <summary>Starts the request; it is done on the next frame.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_sent) throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be altered");
            _sent = true;
            _operation = new UnityWebRequestAsyncOperation();
            Host.MainThreadContext.Instance.Post(_ => Finish(), null);
            return _operation;
        }

        private void Finish()
        {
            if (isDone) return;
            var (outcome, message, body) = Read();
            if (outcome == Result.Success && downloadHandler != null && method != kHttpVerbHEAD)
            {
                var handlerError = downloadHandler.Receive(body);
                if (handlerError != null)
                {
                    End(Result.DataProcessingError, handlerError);
                    return;
                }
            }
            End(outcome, message);
        }

        private void End(Result outcome, string message)
        {
            result = outcome;
            error = message;
            isDone = true;
            if (downloadHandler != null) downloadHandler.IsDoneFlag = true;
            _operation.Finish();
        }

        /// <summary>Reads the body from this machine: a file:// path, or the file under the folder mapped to the host.</summary>
        private (Result, string, byte[]) Read()
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var u) && !Uri.TryCreate("http://" + url, UriKind.Absolute, out u))
                return (Result.ConnectionError, "Malformed URL", null);

            if (u.IsFile)
            {
                return File.Exists(u.LocalPath)
                    ? (Result.Success, null, File.ReadAllBytes(u.LocalPath))
                    : (Result.ConnectionError, "Cannot connect to destination host", null);
            }

            if (u.Scheme != Uri.UriSchemeHttp && u.Scheme != Uri.UriSchemeHttps)
                return (Result.ConnectionError, "Unsupported Protocol", null);
            if (Host.Offline || !FolderByHost.TryGetValue(u.Host, out var folder))
                return (Result.ConnectionError, "Cannot resolve destination host", null);
            if (method != kHttpVerbGET && method != kHttpVerbHEAD)
                return (Result.ProtocolError, "HTTP/1.1 405 Method Not Allowed", null);

            var relative = Uri.UnescapeDataString(u.AbsolutePath).TrimStart('/');
            var path = Path.GetFullPath(Path.Combine(folder, relative));
            var inside = path.StartsWith(folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal);
            if (!inside || !File.Exists(path))
                return (Result.ProtocolError, "HTTP/1.1 404 Not Found", null);
            return (Result.Success, null, File.ReadAllBytes(path));
        }

        public void Dispose()
        {
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }
    }

    /// <summary>Keeps the body to send; only GET and HEAD are served, so it is never read.</summary>
    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }

        public virtual void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal void Finish() => Complete();
    }
}
