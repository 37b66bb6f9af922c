using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Evvavo.WWW
{
    /// <summary>What a request brought back: the body as text.</summary>
    public class Response
    {
        public string Text;
    }

    public class ResponseTexture : Response
    {
        public Texture2D Texture;
    }

    /// <summary>
    /// One HTTP request to the platform's server, sent at once; OnFinish or OnError is raised on the
    /// main thread when the answer arrives. A managed request counts in RequestManager while it runs.
    /// </summary>
    public class Request
    {
        public static string AccessToken { get; set; }
        public static string RefreshToken { get; set; }
        public static int WorkspaceId { get; set; }

        private readonly UnityWebRequest _web;
        private bool _stopped;

        public event Action<Response> OnFinish;
        public event Action<string> OnError;

        public Request(string url, string method = "GET", string body = null, bool managed = true)
        {
            _web = new UnityWebRequest(url, method, body);
            if (managed)
            {
                RequestManager.Instance.Running.Add(this);
            }
            _web.SendWebRequest().completed += _ => Finish();
        }

        /// <summary>Makes the response of a successful answer; throws on data it cannot read.</summary>
        protected virtual Response Read(UnityWebRequest web) => new Response { Text = web.downloadHandler.text };

        private void Finish()
        {
            if (_stopped)
            {
                return;
            }
            RequestManager.Instance.Running.Remove(this);
            if (_web.result != UnityWebRequest.Result.Success)
            {
                string body = _web.downloadHandler.text;
                Fail(string.IsNullOrEmpty(body) ? _web.error : $"{_web.error} {body}");
                return;
            }
            Response response;
            try { response = Read(_web); }
            catch (Exception e) { Fail($"{_web.url}: {e.Message}"); return; }
            OnFinish?.Invoke(response);
        }

        private void Fail(string error)
        {
            if (OnError == null)
            {
                Debug.LogError($"{_web.method} {_web.url}: {error}");
            }
            OnError?.Invoke(error);
        }

        internal void Stop(string error)
        {
            _stopped = true;
            Fail(error);
        }
    }

    /// <summary>Downloads a PNG image as a texture.</summary>
    public class RequestTexture : Request
    {
        public RequestTexture(string url, bool managed = true) : base(url, "GET", null, managed) { }

        protected override Response Read(UnityWebRequest web)
        {
            var texture = new Texture2D(2, 2);
            if (!texture.LoadImage(web.downloadHandler.data))
            {
                throw new FormatException("not a PNG image");
            }
            return new ResponseTexture { Texture = texture };
        }
    }

    /// <summary>The managed requests running now.</summary>
    public class RequestManager
    {
        public static RequestManager Instance { get; } = new RequestManager();

        internal readonly List<Request> Running = new List<Request>();

        public bool WorkingWithRequests => Running.Count > 0;

        /// <summary>Stops every running managed request: their answers are dropped and their OnError gets the message.</summary>
        public void StopRequestsWithError(string error)
        {
            Request[] stopped = Running.ToArray();
            Running.Clear();
            foreach (Request request in stopped)
            {
                request.Stop(error);
            }
        }
    }
}
