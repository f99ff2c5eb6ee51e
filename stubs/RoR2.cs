// Stand-in for the game (namespace RoR2): only the members the plug-in calls, plus Game, the boot
// and scene loading that the example and tests drive. Not the game's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoR2
{
    public static class Game
    {
        /// <summary>Registers the game's assets that the plug-in loads.</summary>
        public static void Boot()
        {
            Register("SpawnCards/InteractableSpawnCard/" + R2API.DirectorAPI.Helpers.InteractableNames.Teleporter,
                Card(new GameObject("Teleporter").With(GameObject.Model("TeleporterBaseMesh", "Game/Teleporter"))));
            Register("SpawnCards/InteractableSpawnCard/" + R2API.DirectorAPI.Helpers.InteractableNames.ChanceShrine,
                Card(new GameObject("ShrineChance").With(new GameObject("Base").With(GameObject.Model("mdlShrineChance", "Game/ShrineChance")))));
            Register("Prefabs/Effects/ShrineUseEffect", new GameObject("ShrineUseEffect").AsAsset());
            Register("Prefabs/Effects/ProcStealthkit", new GameObject("ProcStealthkit").AsAsset());
        }

        static void Register(string path, UnityEngine.Object asset) => Resources.registered[path] = asset;

        static SpawnCard Card(GameObject prefab)
        {
            var card = (SpawnCard)ScriptableObject.CreateInstance(typeof(InteractableSpawnCard));
            card.prefab = prefab.AsAsset();
            return card;
        }

        public static void StartRun(ulong seed) => Run.instance = new Run
        {
            runRNG = new Xoroshiro128Plus(seed),
            stageRng = new Xoroshiro128Plus(~seed)
        };

        /// <summary>A new scene, without the last one's objects (each component's OnDestroy runs), populated.</summary>
        public static void LoadScene(bool countsAsStage)
        {
            foreach (var component in GameObject.scene.SelectMany(g => g.components).ToList()) component.Call("OnDestroy");
            GameObject.scene.Clear();
            new GameObject("SceneInfo").AddComponent<SceneInfo>().countsAsStage = countsAsStage;
            var director = new GameObject("Director");
            director.AddComponent<DirectorCore>();
            director.AddComponent<SceneDirector>().PopulateScene();
        }
    }

    public class Run
    {
        public static Run instance;
        public Xoroshiro128Plus runRNG, stageRng;
    }

    /// <summary>xoroshiro128+, seeded through splitmix64: the same seed gives the same numbers.</summary>
    public class Xoroshiro128Plus
    {
        ulong s0, s1;

        public Xoroshiro128Plus(ulong seed)
        {
            s0 = SplitMix(ref seed);
            s1 = SplitMix(ref seed);
        }

        static ulong SplitMix(ref ulong state)
        {
            var z = state += 0x9E3779B97F4A7C15UL;
            z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
            z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
            return z ^ (z >> 31);
        }

        static ulong RotateLeft(ulong x, int k) => (x << k) | (x >> (64 - k));

        public ulong nextUlong
        {
            get
            {
                ulong a = s0, b = s1, result = a + b;
                b ^= a;
                s0 = RotateLeft(a, 24) ^ b ^ (b << 16);
                s1 = RotateLeft(b, 37);
                return result;
            }
        }

        /// <summary>In [0, 1), from the top 24 bits.</summary>
        public float nextNormalizedFloat => (nextUlong >> 40) / 16777216f;
    }

    public class SceneInfo : MonoBehaviour
    {
        public static SceneInfo instance;
        public bool countsAsStage;

        void Awake() => instance = this;
    }

    public class SceneDirector : MonoBehaviour
    {
        /// <summary>Runs the hooks around the game's own pass, which places nothing here.</summary>
        public void PopulateScene() => On.RoR2.SceneDirector.populateScene(this);
    }

    public class DirectorCore : MonoBehaviour
    {
        public static DirectorCore instance;

        void Awake() => instance = this;

        /// <summary>Instantiates the card's prefab at a place drawn from the request's generator.</summary>
        public GameObject TrySpawnObject(DirectorSpawnRequest directorSpawnRequest)
        {
            var rng = directorSpawnRequest.rng;
            var position = new Vector3(rng.nextNormalizedFloat * 200f - 100f, 0f, rng.nextNormalizedFloat * 200f - 100f);
            // This stub always spawns and never returns null, unlike the game's director, which
            // returns null when it finds no place for the card.
            return Instantiate(directorSpawnRequest.spawnCard.prefab, position, Quaternion.identity);
        }
    }

    /// <summary>Placement is always at random here.</summary>
    public class DirectorSpawnRequest
    {
        public SpawnCard spawnCard;
        public Xoroshiro128Plus rng;

        public DirectorSpawnRequest(SpawnCard spawnCard, DirectorPlacementRule placementRule, Xoroshiro128Plus rng)
        {
            // The placement rule is dropped in this stub; the game's request keeps it in its
            // placementRule field, and the director places by it.
            this.spawnCard = spawnCard;
            this.rng = rng;
        }
    }

    public class DirectorPlacementRule
    {
        public enum PlacementMode { Random }

        public PlacementMode placementMode;
    }

    public class SpawnCard : ScriptableObject
    {
        public GameObject prefab;
        public bool sendOverNetwork;
    }

    public class InteractableSpawnCard : SpawnCard
    {
        public bool orientToFloor, slightlyRandomizeOrientation;
    }

    public class EntityLocator : MonoBehaviour
    {
        public GameObject entity;
    }

    public enum CostTypeIndex { Money, LunarCoin }

    public class Interactor : MonoBehaviour { }

    public class PurchaseEvent
    {
        Action<Interactor> listeners;

        public void AddListener(Action<Interactor> call) => listeners += call;

        public void Invoke(Interactor interactor) => listeners?.Invoke(interactor);
    }

    public class PurchaseInteraction : MonoBehaviour
    {
        public string displayNameToken, contextToken;
        public CostTypeIndex costType;
        public int cost;
        /// <summary>
        /// Never read in this stub; in the game, a set flag makes the interaction scale its cost
        /// with the run's difficulty.
        /// </summary>
        public bool automaticallyScaleCostWithDifficulty;
        public bool available = true;
        public PurchaseEvent onPurchase = new PurchaseEvent();

        public void SetAvailable(bool newAvailable) => available = newAvailable;

        public void OnInteractionBegin(Interactor activator)
        {
            var body = activator.GetComponent<CharacterBody>();
            if (!available || !body || !body.Pay(costType, cost)) return;
            onPurchase.Invoke(activator);
        }
    }

    public enum BuffIndex { Cloak, CloakSpeed }

    [RequireComponent(typeof(HealthComponent))]
    public class CharacterBody : MonoBehaviour
    {
        public static IReadOnlyList<CharacterBody> readOnlyInstancesList => FindObjectsOfType<CharacterBody>();

        public bool isPlayerControlled;
        public int money, lunarCoins;
        public readonly Dictionary<BuffIndex, float> timedBuffs = new Dictionary<BuffIndex, float>();

        public HealthComponent healthComponent => GetComponent<HealthComponent>();
        public float maxHealth => healthComponent.fullHealth;
        public Vector3 footPosition => transform.position;

        /// <summary>
        /// Timed buffs never count down or expire in this stub; the game's body ticks them down
        /// each fixed update and removes them when they run out.
        /// </summary>
        public void AddTimedBuff(BuffIndex buffType, float duration) => timedBuffs[buffType] = duration;

        internal bool Pay(CostTypeIndex costType, int cost)
        {
            if ((costType == CostTypeIndex.Money ? money : lunarCoins) < cost) return false;
            if (costType == CostTypeIndex.Money) money -= cost;
            else lunarCoins -= cost;
            return true;
        }
    }

    public class HealthComponent : MonoBehaviour
    {
        public float fullHealth = 100f;
        public float health = 100f;

        /// <summary>
        /// Takes the damage as given and never kills in this stub; the game's health component also
        /// applies armour and other modifiers and kills the body at zero health.
        /// </summary>
        public void TakeDamage(DamageInfo damageInfo) => health = Math.Max(0f, health - damageInfo.damage);
    }

    public class DamageInfo
    {
        public GameObject attacker;
        public float damage;
    }

    public class Highlight : MonoBehaviour
    {
        public Renderer targetRenderer;
    }

    public class OutlineHighlight
    {
        public struct HighlightInfo
        {
            public Renderer renderer;
            public Color color;
        }

        public readonly Queue<HighlightInfo> highlightQueue = new Queue<HighlightInfo>();

        /// <summary>The drivers queue what they look at, then each queued renderer is drawn: returned.</summary>
        public List<Renderer> Render()
        {
            InteractionDriver.OnPreRenderOutlineHighlight(this);
            var drawn = highlightQueue.Select(info => info.renderer).ToList();
            highlightQueue.Clear();
            return drawn;
        }
    }

    public class InteractionDriver : MonoBehaviour
    {
        public GameObject currentInteractable;

        public static void OnPreRenderOutlineHighlight(OutlineHighlight outlineHighlight) => On.RoR2.InteractionDriver.onPreRenderOutlineHighlight(outlineHighlight);

        /// <summary>Queues the root Highlight of what each driver looks at.</summary>
        internal static void QueueLookedAt(OutlineHighlight outlineHighlight)
        {
            foreach (var driver in FindObjectsOfType<InteractionDriver>())
            {
                var highlight = driver.currentInteractable ? driver.currentInteractable.GetComponent<Highlight>() : null;
                if (highlight) outlineHighlight.highlightQueue.Enqueue(new OutlineHighlight.HighlightInfo { renderer = highlight.targetRenderer, color = new Color(1f, 1f, 0f, 1f) });
            }
        }
    }

    public class EffectData
    {
        public Vector3 origin;
        public Quaternion rotation;
        public float scale;
        public Color32 color;
    }

    public static class EffectManager
    {
        /// <summary>
        /// Only prints in this stub; the game's manager instantiates the effect and, with transmit
        /// set, also sends it to clients.
        /// </summary>
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit) =>
            Console.WriteLine($"[Effect] {effectPrefab?.name} at {effectData.origin}, colour {effectData.color}");

        public static void SimpleEffect(GameObject effectPrefab, Vector3 position, Quaternion rotation, bool transmit) =>
            Console.WriteLine($"[Effect] {effectPrefab?.name} at {position}");
    }

    public static class ChatMessage
    {
        public static void SendColored(string message, Color32 color) =>
            Console.WriteLine($"[Chat] <color=#{color.r:X2}{color.g:X2}{color.b:X2}>{message}</color>");
    }
}

namespace RoR2.Hologram
{
    public class CostHologramContent : MonoBehaviour
    {
        public CostTypeIndex costType;
        public int displayValue;
    }

    public class HologramProjector : MonoBehaviour
    {
        public float displayDistance;
        public bool disableHologramRotation;
        public Transform hologramPivot;
    }
}

// Namespaces of the game's that the plug-in names in using directives and takes nothing from.
namespace RoR2.Navigation { internal static class NamespaceMarker { } }
namespace RoR2.CharacterAI { internal static class NamespaceMarker { } }
namespace RoR2.Orbs { internal static class NamespaceMarker { } }
namespace RoR2.Networking { internal static class NamespaceMarker { } }
