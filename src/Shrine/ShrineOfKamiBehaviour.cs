/*
 * Shrine that, when bought, cloaks every player-controlled body for buffTime and, while the buff
 * lasts, tints the post-process fog. A purchase starts a synced timer that FixedUpdate counts
 * down; each instance hooks the fog renderer in Awake and unhooks in OnDestroy, and the hook
 * either draws its own fog pass or defers to the original. Two uses are allowed, and the refresh
 * delay outlasts the buff.
 */
using RoR2;
using RoR2.Navigation;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering.PostProcessing;
using R2API.DirectorAPI.Helpers;

namespace TooManyShrines.Shrine
{
	public sealed class ShrineOfKamiBehaviour : CustomShrineBehaviour
	{
        // Custom statistics.
        public Color32 fogColor = new Color32(220, 145, 255, 0);

        /// <summary>
        /// Seconds the cloak buffs and the fog override last; SetDefaults also derives refreshTime
        /// from it.
        /// </summary>
        public float buffTime = 25f;

        /// <summary>
        /// SyncVar fields are sent from server to clients, so clients see buffActive change and
        /// their fog hook follows it.
        /// </summary>
        [SyncVar]
        public bool buffActive;

        [SyncVar]
        public float timer;

        public override void Awake()
        {
            base.Awake();

            try
            {
                // Every shrine instance adds its own hook, removed when it is destroyed; a shrine whose
                // buff is active replaces fog rendering.
                On.RampFogRenderer.Render += RampFogRenderer_Render;
            } catch { }
        }

        public void OnDestroy()
        {
            On.RampFogRenderer.Render -= RampFogRenderer_Render;
        }

        public override void SetDefaults()
        {
            base.SetDefaults();
            // Overrides the spawn card setting after base.SetDefaults, through
            // InitializeInteractableBase, set it to true.
            spawnCard.orientToFloor = false;

            // Copies materials from the chance shrine's base mesh; if the lookup ends in null,
            // UpdateShrineMaterials logs a warning and leaves the materials as they are.
            modelToCopyMatFrom = TooManyShrines.LoadInteractableCard(InteractableNames.ChanceShrine)?.prefab.transform.Find("Base")?.Find("mdlShrineChance")?.gameObject;
            maxUses = 2;
            onUseMessageText = "You get to possess the ancient powers of Kami. But can you hold it?";
            onUseMessageColor = new Color32(186, 15, 255, 255);
            shrineUseEffectColor = onUseMessageColor;
            // 25 + 2 = 27 s, so the shrine cannot be bought again until two seconds after the
            // previous purchase's buff ends.
            refreshTime = buffTime + 2f;

            // Cost of 1120 money, scaled by difficulty; this call runs after the base defaults, so
            // its values are the ones kept.
            SetPurchaseInteractionDefaults("Shrine of Kami", "Offer to Shrine of Kami", CostTypeIndex.Money, 1120, true);
        }
        
        public override void OnPurchaseEvent(Interactor interactor)
        {
            base.OnPurchaseEvent(interactor);

            // Only player-controlled bodies get the buffs and the stealth effect at their feet.
            foreach(CharacterBody body in CharacterBody.readOnlyInstancesList)
            {
                if (!body.isPlayerControlled) continue;

                body.AddTimedBuff(BuffIndex.Cloak, buffTime);
                body.AddTimedBuff(BuffIndex.CloakSpeed, buffTime);

                EffectManager.SimpleEffect(Resources.Load<GameObject>("Prefabs/Effects/ProcStealthkit"), body.footPosition, Quaternion.identity, true);
            }

            // Both fields are SyncVars, so the fog override starts on clients too.
            timer = buffTime;
            buffActive = true;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (buffActive)
            {
                // Example: with buffTime 25 the override ends once 25 s of physics steps have
                // passed, matching the buff duration.
                timer -= Time.fixedDeltaTime;
                if (timer <= 0) buffActive = false;
            }
        }

        public void OverrideFog(RampFogRenderer renderer)
        {
            // Does nothing unless the renderer and its settings exist, the buff is active and this
            // component still exists.
            if (!(renderer != null && renderer.settings != null && buffActive) || !this) return;
            // Each stop keeps fogColor's RGB with its own alpha, 20, 50 and 255 from start to end,
            // and skybox strength is set to 0.
            renderer.settings.fogColorStart.value = new Color32(fogColor.r, fogColor.g, fogColor.b, 20);
            renderer.settings.fogColorMid.value = new Color32(fogColor.r, fogColor.g, fogColor.b, 50);
            renderer.settings.fogColorEnd.value = new Color32(fogColor.r, fogColor.g, fogColor.b, 255);
            renderer.settings.skyboxStrength.value = 0f;
        }

        /// <summary>
        /// While this shrine's buff lasts, replaces the original render entirely, rebuilding the pass
        /// with the same properties; otherwise hands on to orig, so other shrines' hooks still run.
        /// </summary>
        public void RampFogRenderer_Render(On.RampFogRenderer.orig_Render orig, RampFogRenderer self, PostProcessRenderContext context)
        {
            if (!buffActive) { orig(self, context); return; }
            OverrideFog(self);

            var sheet = context.propertySheets.Get(Shader.Find("Hidden/PostProcess/RampFog"));
            sheet.properties.SetFloat("_FogIntensity", self.settings.fogIntensity);
            sheet.properties.SetFloat("_FogPower", self.settings.fogPower);
            sheet.properties.SetFloat("_FogZero", self.settings.fogZero);
            sheet.properties.SetFloat("_FogOne", self.settings.fogOne);
            sheet.properties.SetFloat("_FogHeightStart", self.settings.fogHeightStart);
            sheet.properties.SetFloat("_FogHeightEnd", self.settings.fogHeightEnd);
            sheet.properties.SetFloat("_FogHeightIntensity", self.settings.fogHeightIntensity);
            sheet.properties.SetColor("_FogColorStart", self.settings.fogColorStart);
            sheet.properties.SetColor("_FogColorMid", self.settings.fogColorMid);
            sheet.properties.SetColor("_FogColorEnd", self.settings.fogColorEnd);
            sheet.properties.SetFloat("_SkyboxStrength", self.settings.skyboxStrength);

            // Draws pass 0 of the fog shader from the source to the destination target; orig is
            // not called on this path.
            RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, context.destination, sheet, 0, false, null);
        }
    }
}
