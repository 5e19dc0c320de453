/*
 * Asset referencing whichever Server asset is marked active.
 */
using UnityEngine;

namespace SO
{
    [CreateAssetMenu(menuName = "Scriptable Objects/Server Settings")]
    public class ServerSettings : ScriptableObject
    {
        public Server ActiveServer;
    }
}
