// Stand-in for ZenFulcrum's embedded browser: records the page it is asked to show and its size; nothing is fetched or drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenFulcrum.EmbeddedBrowser
{
    public class Browser : MonoBehaviour
    {
        private readonly List<Action> _whenLoaded = new List<Action>();
        private string _url;
        private int _width = 512, _height = 512;
        private bool _loaded;

        public bool EnableInput { get; set; } = true;
        public bool EnableRendering { get; set; } = true;

        public void Resize(int width, int height) { _width = width; _height = height; }

        /// <summary>The page counts as loaded at once; callbacks waiting for it run then.</summary>
        public void LoadURL(string url, bool force)
        {
            _url = url;
            _loaded = true;
            foreach (Action a in _whenLoaded.ToArray()) a();
            _whenLoaded.Clear();
        }

        public void WhenLoaded(Action callback)
        {
            if (_loaded) callback();
            else _whenLoaded.Add(callback);
        }

        internal override string Describe()
            => _url == null ? null : $"browser {_width}x{_height} {_url}" + (EnableRendering ? "" : " (not rendering)") + (EnableInput ? "" : " (no input)");
    }
}
