/*
 * Plugin entry point: Awake loads the bundle, creates the director, enables the outline hook and
 * caches the teleporter base mesh; Start then builds and schedules the shrines, once that cache
 * exists.
 */
using BepInEx;
using RoR2;
using RoR2.Navigation;
using RoR2.Hologram;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using RoR2.CharacterAI;
using R2API.Utils;
using R2API.DirectorAPI.Helpers;

namespace TooManyShrines
{
    [BepInPlugin(MODUID, MODNAME, MODVERSION)]
    public class TooManyShrines : BaseUnityPlugin
    {
        #region Constants
        public const string MODUID = "_Prinomex.TooManyShrines";
        public const string MODNAME = "TooManyShrines";
        public const string MODVERSION = "1.0.0";

        public const string SPAWNCARDS_TEMPLATEPATH = "SpawnCards/InteractableSpawnCard/";
        #endregion

        #region Fields
        public static GameObject teleporterModel;

        public AssetBundle mainBundle;
        public CustomDirector director;
        #endregion

        #region Methods
        /// <summary>
        /// Joins the spawn card folder and the card name into a Resources path; Resources.Load
        /// returns null when nothing is found there.
        /// </summary>
        public static SpawnCard LoadInteractableCard(string cardName) => Resources.Load<SpawnCard>($"{SPAWNCARDS_TEMPLATEPATH}{cardName}");
        #endregion

        #region On Awake Method
        public void Awake()
        {
            mainBundle = AssetHandler.LoadMainBundle();
            director = new CustomDirector(mainBundle);

            HighlightExtension.Enable();

            // Read by the field initializer of every shrine behaviour as its default material
            // source; null if the card or child mesh is missing.
            teleporterModel = LoadInteractableCard(InteractableNames.Teleporter)?.prefab?.transform.Find("TeleporterBaseMesh")?.gameObject;
        }
        #endregion

        #region On Start Method
        public void Start()
        {
            director.Enable();
        }
        #endregion
    }
}
