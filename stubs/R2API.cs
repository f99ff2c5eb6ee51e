// Stand-in for R2API: the network prefab registry, the game's interactable card names and the
// submodule attribute that the plug-in names. Not R2API's code.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace R2API
{
    public static class PrefabAPI
    {
        /// <summary>The prefabs recorded as ones that spawn over the network.</summary>
        public static readonly List<GameObject> networkPrefabs = new List<GameObject>();

        public static void RegisterNetworkPrefab(GameObject prefab) => networkPrefabs.Add(prefab);
    }
}

namespace R2API.Utils
{
    [AttributeUsage(AttributeTargets.Class)]
    public class R2APISubmoduleDependency : Attribute
    {
        public R2APISubmoduleDependency(params string[] submoduleNames) { }
    }
}

namespace R2API.DirectorAPI.Helpers
{
    public static class InteractableNames
    {
        public const string Teleporter = "iscTeleporter";
        public const string ChanceShrine = "iscShrineChance";
    }
}
