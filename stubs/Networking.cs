// Stand-in for Unity's networking (namespace UnityEngine.Networking): the base class and attributes
// the plug-in names. The stand-in game runs as the host, with no clients. Not Unity's code.
using System;

namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute { }
}
