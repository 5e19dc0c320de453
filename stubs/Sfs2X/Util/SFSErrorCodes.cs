// Small replacement for the SmartFoxServer 2X client (Sfs2X.Util): the texts of login error codes, with {0}, {1}... filled from the server's error parameters.
using System.Collections.Generic;

namespace Sfs2X.Util
{
    public static class SFSErrorCodes
    {
        static readonly Dictionary<int, string> messages = new Dictionary<int, string>();

        static SFSErrorCodes() { UnityEngine.Engine.Resetting += () => messages.Clear(); }

        public static void SetErrorMessage(int code, string message) { messages[code] = message; }

        internal static string GetErrorMessage(int code, string[] args)
        {
            args = args ?? new string[0];
            if (messages.TryGetValue(code, out string template))
            {
                try { return string.Format(template, args); }
                catch (System.FormatException) { return template; }
            }
            return "Error " + code + (args.Length > 0 ? ": " + string.Join(", ", args) : "");
        }
    }

    /// <summary>The reasons a CONNECTION_LOST event gives.</summary>
    public static class ClientDisconnectionReason
    {
        public const string MANUAL = "manual";
        public const string UNKNOWN = "unknown";
    }
}
