// Small replacement for the SmartFoxServer 2X client (Sfs2X.Logging): the client's log, written to the Unity console.
namespace Sfs2X.Logging
{
    public class Logger
    {
        public void Warn(params string[] messages) { UnityEngine.Debug.LogWarning("[SFS - WARN] " + string.Join(" ", messages)); }
    }
}
