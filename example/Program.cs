// The loader's part, and a player's: boots the stand-in game, adds the plug-in to a GameObject as
// BepInEx does, calls Start, then plays a stage. The first argument is the run's seed.
using System;
using System.Linq;
using R2API;
using RoR2;
using TooManyShrines;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

// Drives the stubbed game through a scripted run of the plug-in, printing each result. After boot
// and a manual Start, it lists every shrine prefab. It then loads a seeded stage where a player
// with 3000 money and 2 lunar coins buys each spawned shrine twice, with a fog render, waits and
// any ShrineOfKamiBehaviour purchase in between. Buy, Wait and State share the player and the
// shrines found after that load.
Game.Boot();
var plugin = new GameObject("BepInEx_Manager").AddComponent<TooManyShrines.TooManyShrines>();
// The stubbed AddComponent runs only Awake, so Start must be called by hand before the prefabs are
// read.
plugin.Start();

Console.WriteLine("== Shrine prefabs built");
foreach (var prefab in plugin.director.shrinePrefabs)
{
    var hologram = prefab.GetComponent<RoR2.Hologram.CostHologramContent>();
    var shaders = prefab.GetComponentsInChildren<Renderer>().Select(r => $"{r.gameObject.name} {r.material.shader.name}");
    Console.WriteLine($"{prefab.name}: hologram {hologram.costType} {hologram.displayValue}; shaders {string.Join(", ", shaders)}; network prefab {PrefabAPI.networkPrefabs.Contains(prefab)}");
}

// Defaults to 4; ulong.Parse throws on a non-numeric or negative argument.
var seed = args.Length > 0 ? ulong.Parse(args[0]) : 4UL;
Console.WriteLine($"== Stage, run seed {seed}");
Game.StartRun(seed);
Game.LoadScene(countsAsStage: true);
var shrines = UnityEngine.Object.FindObjectsOfType<CustomShrineBehaviour>();
foreach (var shrine in shrines) Console.WriteLine($"Spawned {shrine.gameObject.name} at {shrine.transform.position}");

var player = Body("Player", true);
player.money = 3000;
player.lunarCoins = 2;
Body("Lemurian", false);
Body("Beetle", false);

foreach (var shrine in shrines) Buy(shrine);
var fog = new PostProcessRenderContext();
new RampFogRenderer { settings = new RampFog() }.Render(fog);
// Shader.Find keeps one Shader per name and the factory one sheet per shader, so this reads the
// sheet the hooked Render wrote; untouched defaults print RGBA(255, 255, 255, 0), RGBA(255, 255,
// 255, 128), RGBA(255, 255, 255, 255) and 1.
var sheet = fog.propertySheets.Get(Shader.Find("Hidden/PostProcess/RampFog")).properties;
Console.WriteLine($"-- Fog render: colours {string.Join(", ", new[] { "Start", "Mid", "End" }.Select(c => (Color32)sheet.GetColor($"_FogColor{c}")))}; skybox strength {sheet.GetFloat("_SkyboxStrength")}");
Wait();
var kami = shrines.FirstOrDefault(s => s is TooManyShrines.Shrine.ShrineOfKamiBehaviour);
if (kami)
{
    Buy(kami);
    Wait();
}
foreach (var shrine in shrines) Buy(shrine);

Console.WriteLine("== Outlines");
var driver = player.gameObject.AddComponent<InteractionDriver>();
foreach (var shrine in shrines)
{
    driver.currentInteractable = shrine.gameObject;
    // Render runs the OnPreRenderOutlineHighlight hooks around the step that queues the
    // Highlight.targetRenderer of each driver's current interactable.
    Console.WriteLine($"Looking at {shrine.gameObject.name}: outlined {string.Join(", ", new OutlineHighlight().Render().Select(r => r.gameObject.name))}");
}

Console.WriteLine("== A scene that is no stage");
// Clears the old scene first; the count then shows whether shrines spawn when countsAsStage is
// false.
Game.LoadScene(countsAsStage: false);
Console.WriteLine($"Shrines spawned: {UnityEngine.Object.FindObjectsOfType<CustomShrineBehaviour>().Length}");

void Buy(CustomShrineBehaviour shrine)
{
    Console.WriteLine($"-- Player buys {shrine.gameObject.name}");
    // OnInteractionBegin returns early when the shrine is unavailable or the body cannot pay, so
    // an unchanged timesUsed counts as a refusal.
    var timesUsed = shrine.timesUsed;
    shrine.purchaseInteraction.OnInteractionBegin(player.gameObject.GetComponent<Interactor>());
    if (shrine.timesUsed == timesUsed) Console.WriteLine("Refused");
    foreach (var body in CharacterBody.readOnlyInstancesList)
        Console.WriteLine($"{body.gameObject.name}: health {body.healthComponent.health:F0}/{body.maxHealth:F0}, buffs [{string.Join(", ", body.timedBuffs.Select(b => $"{b.Key} {b.Value} s"))}]");
    Console.WriteLine($"Player has {player.money} money and {player.lunarCoins} lunar coins left");
    State();
}

void Wait()
{
    Console.WriteLine("-- 28 s of FixedUpdate");
    EngineLoop.RunFixedUpdate(28f);
    State();
}

void State()
{
    foreach (var shrine in shrines)
        Console.WriteLine($"{shrine.gameObject.name}: available {shrine.purchaseInteraction.available}, Core shown {shrine.shrineCore.activeSelf}");
}

static CharacterBody Body(string name, bool playerControlled)
{
    var body = new GameObject(name).AddComponent<CharacterBody>();
    body.isPlayerControlled = playerControlled;
    body.gameObject.AddComponent<Interactor>();
    return body;
}
