/*
 * Loads the asset bundle whose bytes are embedded as an assembly resource and keeps it in a static
 * field for later lookups.
 */
using UnityEngine;
using R2API.Utils;
using RoR2;
using RoR2.CharacterAI;

namespace TooManyShrines
{
    public static class AssetHandler
    {
        public static AssetBundle mainBundle;

        public static AssetBundle LoadMainBundle()
        {
            mainBundle = AssetBundle.LoadFromMemory(Properties.Resources.tms_mainbundle);
            return mainBundle;
        }
    }
}
