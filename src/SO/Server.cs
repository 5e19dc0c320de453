/*
 * Asset storing one server's IP address and port.
 */
using UnityEngine;

namespace SO
{
    [CreateAssetMenu(menuName = "Scriptable Objects/Server")]
    public class Server : ScriptableObject
    {
        public string IP;
        public int Port;
    }
}
