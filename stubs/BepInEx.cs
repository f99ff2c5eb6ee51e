// Stand-in for BepInEx, the loader that adds the plug-in to a GameObject: its plug-in base class
// and the attribute it looks for. Not BepInEx's code.
using System;
using UnityEngine;

namespace BepInEx
{
    public class BaseUnityPlugin : MonoBehaviour { }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version) { }
    }
}
