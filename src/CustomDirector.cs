/*
 * Builds networked shrine prefabs from the embedded asset bundle and places them on stages.
 * BuildShrinePrefab loads a prefab, attaches its behaviour, lets that behaviour set itself up,
 * optionally restyles its materials and registers it for networking; only prefabs that get that
 * far join shrinePrefabs. Enable builds the prefabs, then hooks scene population so that, after
 * the game's own placement, each listed prefab gets its own random chance to spawn.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using RoR2;
using RoR2.Navigation;
using RoR2.Hologram;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Networking;
using System.Linq;
using RoR2.CharacterAI;
using R2API;
using R2API.Utils;

namespace TooManyShrines
{
    [R2APISubmoduleDependency(nameof(R2API.PrefabAPI))]
    public class CustomDirector
    {
        #region Fields
        public AssetBundle mainBundle;

        public GameObject shrineOfRedemption;
        public GameObject shrineOfKami;
        public GameObject shrineOfJungle;
        public GameObject shrineOfInfinity;

        /// <summary>
        /// Filled by BuildShrinePrefab and read on every stage population; a prefab whose asset
        /// failed to load is never added.
        /// </summary>
        public List<GameObject> shrinePrefabs = new List<GameObject>();
        #endregion

        #region Singleton Instance
        public static CustomDirector Instance
        {
            get;
            set;
        }
        #endregion

        #region Constructor
        public CustomDirector(AssetBundle mainBundle)
        {
            Instance = this;
            this.mainBundle = mainBundle;
        }
        #endregion

        #region Enable Method
        public void Enable()
        {
            // Prefabs are built here, not in the constructor, because each behaviour's field
            // initializer reads TooManyShrines.teleporterModel, which the plugin sets in Awake
            // after creating this director and before calling Enable from Start.
            BuildShrinePrefabs();

            On.RoR2.SceneDirector.PopulateScene += (orig, self) =>
            {
                orig(self);
                // orig runs first so the game's own interactables are placed before these; scenes
                // that do not count as stages get no shrines.
                if (!SceneInfo.instance.countsAsStage) return;

                foreach (GameObject prefab in shrinePrefabs)
                {
                    if (Run.instance.runRNG.nextNormalizedFloat > 0.4f) continue; // If the randomized number is greater than 40%, don't spawn the shrine.
                    // Each attempt places the card at a random spot, using a fresh generator
                    // seeded from the stage RNG.
                    DirectorCore.instance.TrySpawnObject(new DirectorSpawnRequest(prefab.GetComponent<CustomShrineBehaviour>().spawnCard, new DirectorPlacementRule() { placementMode = DirectorPlacementRule.PlacementMode.Random }, new Xoroshiro128Plus(Run.instance.stageRng.nextUlong)));
                }
            };
        }
        #endregion

        #region Custom Asset Setup
        public void BuildShrinePrefabs()
        {
            BuildShrinePrefab<Shrine.ShrineOfRedemptionBehaviour>(ref shrineOfRedemption, "ShrineOfRedemption");
            BuildShrinePrefab<Shrine.ShrineOfKamiBehaviour>(ref shrineOfKami, "ShrineOfKami");
        }

        public void BuildShrinePrefab<ShrineBehaviour>(ref GameObject prefab, string bundlePrefabName) where ShrineBehaviour : CustomShrineBehaviour
        {
            // The loaded asset is stored into the ref field before Unity's null check, so on
            // failure the field ends up null and the shrine is never added.
            if (!(prefab = mainBundle.LoadAsset<GameObject>($"Assets/Prefabs/{bundlePrefabName}.prefab")))
            {
                Debug.LogWarningFormat("Failed to load asset with name {0} while building shrine prefab.", bundlePrefabName);
                return;
            }

            ShrineBehaviour behaviour = prefab.AddComponent<ShrineBehaviour>();
            prefab.AddComponent<EntityLocator>().entity = prefab;
            // Setup runs before the updateMaterials check because a subclass's SetDefaults may
            // replace modelToCopyMatFrom.
            behaviour.InitializeInteractableBase();

            if (behaviour.updateMaterials) UpdateShrineMaterials(prefab, behaviour.modelToCopyMatFrom, behaviour.excludeMatUpdateObjects);

            // Registering lets clients create this prefab, which the spawn card requests by
            // setting sendOverNetwork.
            PrefabAPI.RegisterNetworkPrefab(prefab);
            shrinePrefabs.Add(prefab);
        }

        public void UpdateShrineMaterials(GameObject shrine, GameObject modelToCopyMatsFrom, string[] excludeObjects = null)
        {
            if (!(shrine && modelToCopyMatsFrom && modelToCopyMatsFrom.GetComponent<Renderer>()))
            {
                Debug.LogWarningFormat("Failed to update materials for shrine {0}.", shrine?.name);
                return;
            }

            Renderer sourceRenderer = modelToCopyMatsFrom.GetComponent<Renderer>();

            // Each renderer keeps its own _MainTex and _Color but takes the source material's
            // shader and other properties; names in excludeObjects, by default Core, are left
            // alone.
            foreach (Renderer renderer in shrine.GetComponentsInChildren<Renderer>())
            {
                if (excludeObjects != null && excludeObjects.Contains(renderer.gameObject.name)) continue;

                // An exception from one renderer ends only that renderer's steps; the loop
                // continues with the next.
                try
                {
                    Texture tex = renderer.material.GetTexture("_MainTex");
                    Color color = renderer.material.GetColor("_Color");

                    renderer.material = new Material(sourceRenderer.material.shader);
                    renderer.material.CopyPropertiesFromMaterial(sourceRenderer.material);

                    renderer.material.SetTexture("_MainTex", tex);
                    renderer.material.SetColor("_Color", color);
                }
                catch { }
            }
        }
        #endregion
    }
}
