/*
 * Base component for purchasable shrines. InitializeInteractableBase runs once on the prefab: it
 * adds a Highlight per child renderer, finds the CostHologram and Core children, caches the
 * required components, creates the spawn card and applies SetDefaults, which subclasses override
 * to change cost, text and limits. On spawned copies, Awake routes purchases to OnPurchaseEvent,
 * which plays an effect, posts an optional chat message, disables the shrine and hides Core, and
 * FixedUpdate re-enables it after refreshTime while uses remain. DrawOutlinesOnSubmeshes lets the
 * outline hook draw every part of the model.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using RoR2;
using RoR2.Hologram;
using UnityEngine;
using RoR2.Networking;
using System.Linq;
using R2API.Utils;
using UnityEngine.Networking;

namespace TooManyShrines
{
    [RequireComponent(typeof(PurchaseInteraction), typeof(CostHologramContent), typeof(HologramProjector))]
    public class CustomShrineBehaviour : NetworkBehaviour
    {
        public InteractableSpawnCard spawnCard;
        /// <summary>
        /// Index 0 is the first renderer found, whose Highlight sits on the root object; the rest
        /// carry their own Highlight.
        /// </summary>
        public Renderer[] childRendererList;

        public GameObject costHologram;
        public GameObject shrineCore;
        public PurchaseInteraction purchaseInteraction;
        public CostHologramContent costHologramContent;
        public HologramProjector hologramProjector;
        public PurchaseEvent purchaseEvent;

        /// <summary>
        /// Set by OnPurchaseEvent when uses remain; FixedUpdate then counts refreshTimer down to
        /// zero.
        /// </summary>
        public bool waitingForRefresh;
        public float refreshTimer;

        public int timesUsed;

        // Custom statistics.
        public GameObject modelToCopyMatFrom = TooManyShrines.teleporterModel;
        /// <summary>
        /// Defaults used unless a subclass's SetDefaults changes them; modelToCopyMatFrom, set just
        /// above from a static, is read when AddComponent runs, so it holds whatever the plugin had
        /// cached by then.
        /// </summary>
        public Color32 shrineUseEffectColor = new Color32(171, 26, 10, 255);
        public Color32 onUseMessageColor = new Color32(171, 26, 10, 255);
        public string onUseMessageText = string.Empty;

        public bool updateMaterials = true;
        public bool unlimitedUses = false;

        public float refreshTime = 2f; // How long it takes for the shrine to refresh.
        public int maxUses = 1;

        /// <summary>
        /// Child object names: the first keeps these parts out of the extra outlines, the second
        /// keeps their materials unchanged.
        /// </summary>
        public string[] excludeHighlightObjects = new string[] { "Core" };
        public string[] excludeMatUpdateObjects = new string[] { "Core" };

        // Pre-Initialization methods.
        public void FillRenderersList()
        {
            // Only renderers on active objects are collected, as GetComponentsInChildren skips
            // inactive ones by default.
            childRendererList = base.gameObject.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < childRendererList.Length; i++)
            {
                if (i == 0)
                {
                    base.gameObject.AddComponent<Highlight>();
                    base.gameObject.GetComponent<Highlight>().targetRenderer = childRendererList[i];
                    continue;
                }

                childRendererList[i].gameObject.AddComponent<Highlight>();
                childRendererList[i].gameObject.GetComponent<Highlight>().targetRenderer = childRendererList[i];
            }
        }

        // Initialization methods.
        public virtual void Awake()
        {
            // purchaseInteraction must already be set: on spawned copies it comes from the value
            // InitializeInteractableBase stored on the prefab, and assigning onPurchase replaces
            // whatever event object it held.
            purchaseEvent = new PurchaseEvent();
            purchaseEvent.AddListener(OnPurchaseEvent);
            purchaseInteraction.onPurchase = purchaseEvent;
        }

        public virtual void FixedUpdate()
        {
            if (waitingForRefresh)
            {
                // Counts down in physics steps; at a step of 0.02 s the default refreshTime of 2
                // takes 100 steps.
                refreshTimer -= Time.fixedDeltaTime;
                if (refreshTimer <= 0)
                {
                    // Re-enables purchase and shows Core both locally and through the client RPC.
                    purchaseInteraction.SetAvailable(true);
                    shrineCore?.SetActive(true);
                    CallRpc_ToggleShrineCore(true);

                    waitingForRefresh = false;
                }
            }
        }

        public virtual void InitializeInteractableBase()
        {
            FillRenderersList();
            // Find returns null for a missing child, so costHologram or shrineCore may be null;
            // later uses check with ?.
            costHologram = base.gameObject.transform.Find("CostHologram")?.gameObject;
            shrineCore = base.gameObject.transform.Find("Core")?.gameObject;

            purchaseInteraction = base.gameObject.GetComponent<PurchaseInteraction>();
            costHologramContent = base.gameObject.GetComponent<CostHologramContent>();
            hologramProjector = base.gameObject.GetComponent<HologramProjector>();

            // The card is created at runtime and points at this same prefab, so spawning it
            // instantiates the shrine with every component added here.
            spawnCard = (InteractableSpawnCard)ScriptableObject.CreateInstance(typeof(InteractableSpawnCard));
            spawnCard.prefab = base.gameObject;
            spawnCard.sendOverNetwork = true;
            spawnCard.orientToFloor = true;
            spawnCard.slightlyRandomizeOrientation = false;

            // SetDefaults comes last because it uses the components and spawnCard set above.
            SetDefaults();
        }

        public virtual void SetDefaults()
        {
            // Called with its parameter defaults: no name tokens, one lunar coin, scaled with
            // difficulty; subclasses call it again afterwards to override these.
            SetPurchaseInteractionDefaults();

            hologramProjector.displayDistance = 15f;
            hologramProjector.disableHologramRotation = false;
            // Null when the prefab has no CostHologram child.
            hologramProjector.hologramPivot = costHologram?.transform;
        }

        // Shrine use methods.
        public virtual void OnPurchaseEvent(Interactor interactor)
        {
            SpawnDefaultEffect(base.transform.position, Quaternion.identity, 1f, shrineUseEffectColor);
            if (onUseMessageText != string.Empty) ChatMessage.SendColored(onUseMessageText, onUseMessageColor);

            // Example: with maxUses 1, the first purchase makes timesUsed 1, which is not below 1,
            // so no refresh is queued and the shrine stays unavailable; with unlimitedUses every
            // purchase queues a refresh.
            timesUsed++;
            purchaseInteraction.SetAvailable(false);
            shrineCore?.SetActive(false);
            CallRpc_ToggleShrineCore(false);
            if (unlimitedUses || timesUsed < maxUses)
            {
                waitingForRefresh = true;
                refreshTimer = refreshTime;
            }
        }

        [ClientRpc]
        public void Rpc_ToggleShrineCore(bool state)
        {
            shrineCore?.SetActive(state);
        }

        // What Unity's network weaver generates for the RPC: the stand-in game is the host, which
        // runs it here too.
        public void CallRpc_ToggleShrineCore(bool state)
        {
            Rpc_ToggleShrineCore(state);
        }

        // Interactable methods.
        public void SetPurchaseInteractionDefaults (string displayNameToken="", string contextToken="", CostTypeIndex costType=CostTypeIndex.LunarCoin, int cost=1, bool automaticallyScaleCostWithDifficulty=true)
        {
            purchaseInteraction.displayNameToken = displayNameToken;
            purchaseInteraction.contextToken = contextToken;

            purchaseInteraction.costType = costType;
            purchaseInteraction.cost = cost;
            purchaseInteraction.automaticallyScaleCostWithDifficulty = automaticallyScaleCostWithDifficulty;
            // The hologram shows the cost set here, also when a subclass sets it after SetDefaults.
            costHologramContent.costType = purchaseInteraction.costType;
            costHologramContent.displayValue = purchaseInteraction.cost;
        }

        // Visual methods.
        public void SpawnDefaultEffect(Vector3 origin, Quaternion rotation, float scale, Color32 color)
        {
            // Loads the effect prefab on every call; the final true sends the effect to clients as
            // well.
            EffectManager.SpawnEffect(Resources.Load<GameObject>("Prefabs/Effects/ShrineUseEffect"), new EffectData
            {
                origin = origin,
                rotation = rotation,
                scale = scale,
                color = color
            }, true);
        }

        public void DrawOutlinesOnSubmeshes(Queue<OutlineHighlight.HighlightInfo> renderQueue, Color color)
        {
            // Starts at 1, skipping the renderer whose Highlight is on the root, and queues every
            // other part not named in excludeHighlightObjects, in the color the game chose for the
            // shrine.
            for (var i = 1; i < childRendererList.Length; i++)
            {
                if (excludeHighlightObjects != null && excludeHighlightObjects.Contains(childRendererList[i].gameObject.name)) continue;
                renderQueue.Enqueue(new OutlineHighlight.HighlightInfo { renderer = childRendererList[i], color = color });
            }
        }
    }
}
