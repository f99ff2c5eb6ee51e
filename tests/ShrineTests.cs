/*
 * Tests the TooManyShrines plug-in against static game classes: the static constructor boots the
 * game and starts the plug-in once, and every test then works on that plug-in's director. Stage
 * starts a seeded run, loads a scene and returns the single shrine of the asked type. Body makes
 * player or monster bodies that can buy. Output captures console text. Shaders and RenderFog turn
 * prefabs and fog settings into values that can be compared. Because state lasts between tests, a
 * test that loads a stage replaces the shrines the previous test left.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using R2API;
using RoR2;
using RoR2.Hologram;
using TooManyShrines;
using TooManyShrines.Shrine;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

// The stand-ins hold static state, as the game does: the plug-in loads once and tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ShrineTests
{
    // Under this run seed both shrines roll at most 0.4 and spawn.
    const ulong BothSpawn = 4;

    /// <summary>
    /// Shared by every test; Start fills its director with the built prefabs.
    /// </summary>
    static readonly TooManyShrines.TooManyShrines plugin;

    // Runs before the first test, as the loader does: Awake on adding the plug-in, then Start.
    static ShrineTests()
    {
        Game.Boot();
        plugin = new GameObject("BepInEx_Manager").AddComponent<TooManyShrines.TooManyShrines>();
        plugin.Start();
    }

    /// <summary>
    /// Single throws when zero or several objects match, so T must name a type present exactly once
    /// after this seed's stage loads.
    /// </summary>
    static T Stage<T>(ulong seed = BothSpawn)
    {
        Game.StartRun(seed);
        Game.LoadScene(countsAsStage: true);
        return UnityEngine.Object.FindObjectsOfType<T>().Single();
    }

    /// <summary>
    /// The Interactor is what callers pass to OnInteractionBegin as the buyer.
    /// </summary>
    static CharacterBody Body(bool playerControlled)
    {
        var body = new GameObject(playerControlled ? "Player" : "Monster").AddComponent<CharacterBody>();
        body.isPlayerControlled = playerControlled;
        body.gameObject.AddComponent<Interactor>();
        return body;
    }

    /// <summary>
    /// The finally block puts the old writer back even when the action throws, so one failing test
    /// cannot swallow the console output of the next.
    /// </summary>
    static string Output(Action action)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    /// <summary>
    /// Names come in GetComponentsInChildren order, which for both shrines is Base, Pillar, Core.
    /// </summary>
    static string[] Shaders(GameObject prefab) => prefab.GetComponentsInChildren<Renderer>().Select(r => r.material.shader.name).ToArray();

    /// <summary>
    /// A fresh context per call means each render starts from empty properties; the sheet for the
    /// RampFog shader holds what the renderer set.
    /// </summary>
    static MaterialPropertyBlock RenderFog(RampFog settings)
    {
        var context = new PostProcessRenderContext();
        new RampFogRenderer { settings = settings }.Render(context);
        return context.propertySheets.Get(Shader.Find("Hidden/PostProcess/RampFog")).properties;
    }

    [Fact]
    public void Start_BuildsBothShrinePrefabsWithTheirMaterialsAndCosts()
    {
        var director = plugin.director;

        // Order is Redemption first, then Kami, which the seeded rolls elsewhere depend on.
        Assert.Equal(new[] { director.shrineOfRedemption, director.shrineOfKami }, director.shrinePrefabs);
        // Base, Pillar and Core: the game's models have shaders of their own, the bundle's are Standard.
        Assert.Equal(new[] { "Game/Teleporter", "Game/Teleporter", "Standard" }, Shaders(director.shrineOfRedemption));
        Assert.Equal(new[] { "Game/ShrineChance", "Game/ShrineChance", "Standard" }, Shaders(director.shrineOfKami));

        var redemptionHologram = director.shrineOfRedemption.GetComponent<CostHologramContent>();
        var kamiHologram = director.shrineOfKami.GetComponent<CostHologramContent>();
        Assert.Equal((CostTypeIndex.LunarCoin, 1), (redemptionHologram.costType, redemptionHologram.displayValue));
        Assert.Equal((CostTypeIndex.Money, 1120), (kamiHologram.costType, kamiHologram.displayValue));
        // Each prefab must be registered for networking, or clients could not spawn it.
        Assert.All(director.shrinePrefabs, prefab => Assert.Contains(prefab, PrefabAPI.networkPrefabs));
    }

    [Fact]
    public void BundleLackingAPrefab_WarnsAndBuildsOnlyTheOther()
    {
        // The bundle holds only the Kami prefab, so the Redemption load is the one that fails.
        var bundle = AssetBundle.LoadFromMemory(Encoding.UTF8.GetBytes("Assets/Prefabs/ShrineOfKami.prefab: models Base Pillar Core; empty CostHologram\n"));
        var director = new CustomDirector(bundle);

        var output = Output(director.BuildShrinePrefabs);

        Assert.Contains("[Warning] Failed to load asset with name ShrineOfRedemption", output);
        Assert.Equal("ShrineOfKami", director.shrinePrefabs.Single().name);
    }

    [Fact]
    public void PopulateScene_SpawnsOnAStageTheShrinesRollingAtMostPointFour()
    {
        // Under seed 3 the Shrine of Redemption rolls above 0.4 and the Shrine of Kami below.
        const ulong seed = 3;
        // One draw per prefab, in shrinePrefabs order: with seed 3 the first draw is above 0.4 and
        // the second at most 0.4, so only "ShrineOfKami(Clone)" is expected.
        var roll = new Xoroshiro128Plus(seed);
        var expected = plugin.director.shrinePrefabs.Where(_ => roll.nextNormalizedFloat <= 0.4f).Select(p => p.name + "(Clone)");

        var spawned = Stage<CustomShrineBehaviour>(seed);

        Assert.Equal(expected, new[] { spawned.gameObject.name });
        // The spawned shrine is an instance, so buying it cannot change the prefab.
        Assert.NotSame(plugin.director.shrineOfKami, spawned.gameObject);
        Assert.Same(spawned.GetComponent<PurchaseInteraction>(), spawned.purchaseInteraction);

        Game.StartRun(BothSpawn);
        // Same seed that spawns both shrines, but a scene that is not a stage spawns neither.
        Game.LoadScene(countsAsStage: false);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<CustomShrineBehaviour>());
    }

    [Fact]
    public void BuyingRedemption_TakesACoinAndWoundsEveryMonsterOnce()
    {
        var shrine = Stage<ShrineOfRedemptionBehaviour>();
        var player = Body(playerControlled: true);
        player.lunarCoins = 1;
        var monsters = new[] { Body(false), Body(false) };

        var output = Output(() => shrine.purchaseInteraction.OnInteractionBegin(player.GetComponent<Interactor>()));

        Assert.Contains("You watch them drown in their own blood.", output);
        Assert.Contains("[Effect] ShrineUseEffect", output);
        Assert.Equal(0, player.lunarCoins);
        // Each monster ends between 0 and 60% of full health; a single purchase never takes a
        // monster below zero.
        Assert.All(monsters, m => Assert.InRange(m.healthComponent.health, 0f, 0.6f * m.healthComponent.fullHealth));
        // Even after refreshTime plus one second, Redemption stays closed, unlike Kami.
        EngineLoop.RunFixedUpdate(shrine.refreshTime + 1f);
        Assert.False(shrine.purchaseInteraction.available);
        Assert.False(shrine.shrineCore.activeSelf);
    }

    [Fact]
    public void BuyingKami_CloaksPlayersAndTintsTheFogUntilTheBuffEnds()
    {
        var shrine = Stage<ShrineOfKamiBehaviour>();
        var player = Body(playerControlled: true);
        var monster = Body(false);
        player.money = 1120;

        shrine.purchaseInteraction.OnInteractionBegin(player.GetComponent<Interactor>());

        Assert.Equal(0, player.money);
        // Both cloak buffs last 25 seconds and go only to player-controlled bodies.
        Assert.Equal(25f, player.timedBuffs[BuffIndex.Cloak]);
        Assert.Equal(25f, player.timedBuffs[BuffIndex.CloakSpeed]);
        Assert.Empty(monster.timedBuffs);
        Assert.False(shrine.purchaseInteraction.available);
        Assert.False(shrine.shrineCore.activeSelf);
        var tinted = RenderFog(new RampFog());
        // While the buff lasts, the fog colours' alphas come out as 20, 50 and 255 whatever the
        // settings were, and the skybox is turned off.
        Assert.Equal(new byte[] { 20, 50, 255 }, new[] { "_FogColorStart", "_FogColorMid", "_FogColorEnd" }.Select(c => ((Color32)tinted.GetColor(c)).a));
        Assert.Equal(0f, tinted.GetFloat("_SkyboxStrength"));

        // 27 seconds passes the 25-second buff, so the shrine reopens and the fog renders settings
        // unchanged, for example 0.1, 0.2, 0.3, 0.4 in and out.
        EngineLoop.RunFixedUpdate(27f);
        Assert.True(shrine.purchaseInteraction.available);
        Assert.True(shrine.shrineCore.activeSelf);
        var settings = new RampFog();
        settings.fogColorStart.value = new Color(0.1f, 0.2f, 0.3f, 0.4f);
        Assert.Equal(settings.fogColorStart.value, RenderFog(settings).GetColor("_FogColorStart"));

        player.money = 1120;
        // A second purchase charges the full 1120 again and closes the shrine.
        shrine.purchaseInteraction.OnInteractionBegin(player.GetComponent<Interactor>());
        EngineLoop.RunFixedUpdate(28f);
        Assert.Equal(0, player.money);
        Assert.False(shrine.purchaseInteraction.available);
    }

    [Fact]
    public void Outlines_CoverEveryPartOfACustomShrineButCore()
    {
        var shrine = Stage<ShrineOfRedemptionBehaviour>();
        // The player's driver decides which interactable gets outlined.
        var driver = Body(playerControlled: true).gameObject.AddComponent<InteractionDriver>();
        var other = new GameObject("Barrel");
        other.AddComponent<Highlight>().targetRenderer = other.AddComponent<Renderer>();

        driver.currentInteractable = shrine.gameObject;
        // Core is left out; Base and Pillar follow in child order.
        Assert.Equal(new[] { "Base", "Pillar" }, new OutlineHighlight().Render().Select(r => r.gameObject.name));
        driver.currentInteractable = other;
        // A plain Highlight outlines only its own target renderer.
        Assert.Equal(new[] { "Barrel" }, new OutlineHighlight().Render().Select(r => r.gameObject.name));
    }
}
