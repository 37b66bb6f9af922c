using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Evvavo
{
    /// <summary>Tells of the platform's errors: every exception logged while the editor runs.</summary>
    public static class CoreErrorManager
    {
        public static event Action<Exception> OnError;

        static CoreErrorManager()
        {
            Application.logMessageReceived += (condition, stackTrace, type) =>
            {
                if (type == LogType.Exception)
                {
                    OnError?.Invoke(new Exception(condition));
                }
            };
        }
    }
}

namespace Evvavo.Log
{
    /// <summary>Descriptions of the platform's error codes, and the log messages that are not the user's concern.</summary>
    public static class ErrorHelper
    {
        private static readonly Dictionary<int, string> Descriptions = new Dictionary<int, string>
        {
            { (int)ErrorCodes.ExceptionOccurredOnSaving, "The scene could not be saved." },
        };

        /// <summary>Failures the user is already shown where they happen (the multiplayer screens show a failed connection).</summary>
        private static readonly string[] PopupIgnoredMessages = { "Cannot connect to", "Cannot listen on" };

        public static string GetErrorDescByCode(int code)
            => Descriptions.TryGetValue(code, out string text) ? text : $"Unknown error (code {code}).";

        public static bool NeedIgnoreMessage(string message)
            => string.IsNullOrWhiteSpace(message);

        public static bool IsPopupIgnoreMessage(string message)
            => message != null && PopupIgnoredMessages.Any(message.StartsWith);
    }
}

namespace Evvavo.Web
{
    /// <summary>A message to the program that hosts the editor.</summary>
    public class Command<T>
    {
        public T Data;

        public Command(T data) => Data = data;
    }
}

namespace Core.Evvavo
{
    /// <summary>
    /// The channel to the program that hosts the editor: each command is one line on standard output,
    /// "[host] " and the command as JSON, which the host reads.
    /// </summary>
    public class CommandPipe
    {
        public const string Prefix = "[host] ";
        public static CommandPipe Instance { get; } = new CommandPipe();

        /// <param name="log">Also writes the command to the log.</param>
        public void SendPipeCommand<T>(global::Evvavo.Web.Command<T> command, bool log)
        {
            string json = JsonConvert.SerializeObject(command);
            Player.Out.WriteLine(Prefix + json);
            Player.Out.Flush();
            if (log)
            {
                Debug.Log("Sent to the host: " + json);
            }
        }
    }
}
