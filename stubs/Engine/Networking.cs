// Stand-in for the Unity engine: UnityEngine.Networking.UnityWebRequest doing real HTTP on a worker thread.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        private readonly string _body;
        public string url { get; }
        public string method { get; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public int timeout { get; set; }

        /// <summary>
        /// Unity has no constructor that takes a string body, since there the body goes in through
        /// an upload handler; here Send writes it as UTF-8 with a JSON content type.
        /// </summary>
        public UnityWebRequest(string url, string method, string body = null)
        {
            this.url = url;
            this.method = method;
            _body = body;
        }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET");

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation { webRequest = this };
            Player.StartWork(() =>
            {
                Send();
                return operation.Complete;
            });
            return operation;
        }

        private void Send()
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;
                request.KeepAlive = false;
                if (timeout > 0) request.Timeout = timeout * 1000;
                if (_body != null)
                {
                    request.ContentType = "application/json";
                    byte[] bytes = Encoding.UTF8.GetBytes(_body);
                    using (Stream s = request.GetRequestStream()) s.Write(bytes, 0, bytes.Length);
                }
                using (var response = (HttpWebResponse)request.GetResponse()) Read(response);
                result = Result.Success;
            }
            catch (WebException e) when (e.Response is HttpWebResponse response)
            {
                Read(response);
                error = $"HTTP/1.1 {responseCode} {response.StatusDescription}";
                result = Result.ProtocolError;
            }
            catch (Exception e)
            {
                error = e.Message;
                result = Result.ConnectionError;
            }
        }

        private void Read(HttpWebResponse response)
        {
            responseCode = (long)response.StatusCode;
            using (var memory = new MemoryStream())
            {
                response.GetResponseStream()?.CopyTo(memory);
                downloadHandler.data = memory.ToArray();
            }
        }
    }
}

namespace UnityEngine
{
    public static partial class Player
    {
        private static readonly System.Collections.Generic.Queue<Action> MainThread = new System.Collections.Generic.Queue<Action>();

        /// <summary>Queues work from another thread to run on the player loop at the start of the next frame.</summary>
        public static void Post(Action action)
        {
            lock (MainThread) MainThread.Enqueue(action);
        }

        private static int _work;

        /// <summary>Runs work on a thread; what it returns runs on the player loop. A frame waits for running work
        /// (10 s at most), so that typed sessions and tests see the answers of the local server at the next frame.</summary>
        internal static void StartWork(Func<Action> work)
        {
            Interlocked.Increment(ref _work);
            new Thread(() =>
            {
                Action then = work();
                Post(then);
                Interlocked.Decrement(ref _work);
            }) { IsBackground = true }.Start();
        }

        private static void WaitForWork()
        {
            for (int i = 0; i < 10000 && Volatile.Read(ref _work) > 0; i++) Thread.Sleep(1);
        }

        internal static void RunPosted()
        {
            while (true)
            {
                Action next;
                lock (MainThread)
                {
                    if (MainThread.Count == 0) return;
                    next = MainThread.Dequeue();
                }
                try { next(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
