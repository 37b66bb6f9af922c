// Stand-in for IngameDebugConsole's DebugLogManager: collects the log's entries and counts errors; its window is not drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace IngameDebugConsole
{
    public class DebugLogManager : MonoBehaviour
    {
        private readonly List<KeyValuePair<LogType, string>> _entries = new List<KeyValuePair<LogType, string>>();
        private int _filter = 7;
        private bool _shown;

        public int ErrorEntryCount { get; private set; }
        public event Action<int> OnErrorCountChanged;

        private void Awake() => Application.logMessageReceived += Received;
        private void OnDestroy() => Application.logMessageReceived -= Received;

        private void Received(string condition, string stackTrace, LogType type)
        {
            _entries.Add(new KeyValuePair<LogType, string>(type, condition));
            if (Flag(type) != 4) return;
            ErrorEntryCount++;
            OnErrorCountChanged?.Invoke(ErrorEntryCount);
        }

        /// <summary>The filter flag an entry answers to: 1 info, 2 warning, 4 error (errors, exceptions and asserts).</summary>
        private static int Flag(LogType type) => type == LogType.Log ? 1 : type == LogType.Warning ? 2 : 4;

        public void Show() => _shown = true;
        public void ShowLogWindow() => Show();

        /// <summary>Takes the flags enum of the console's filter (info 1, warning 2, error 4).</summary>
        public void SetFilter(Enum filter) => _filter = Convert.ToInt32(filter);

        internal override string Describe()
        {
            if (!_shown) return null;
            var shown = _entries.Where(e => (Flag(e.Key) & _filter) != 0).Select(e => e.Key + ": " + e.Value).ToList();
            return $"console ({shown.Count} entries, {ErrorEntryCount} errors)" + string.Concat(shown.Select(s => "\n    " + s));
        }
    }
}
