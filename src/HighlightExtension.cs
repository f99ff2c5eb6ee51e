/*
 * Extends the game's outline rendering so that a custom shrine is outlined on all its parts, not
 * just the renderer the game queued.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using R2API.Utils;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Hologram;
using RoR2.Navigation;
using RoR2.Orbs;
using BepInEx;

namespace TooManyShrines
{
    public static class HighlightExtension
    {
        public static void Enable()
        {
            On.RoR2.InteractionDriver.OnPreRenderOutlineHighlight += (orig, outlineHighlight) =>
            {
                orig(outlineHighlight);

                // The queue is copied first because DrawOutlinesOnSubmeshes enqueues into it, and
                // changing a Queue while enumerating it throws.
                List<OutlineHighlight.HighlightInfo> highlightList = outlineHighlight.highlightQueue.ToList();
                foreach (OutlineHighlight.HighlightInfo hlInfo in highlightList.Where(hlInfo =>
                {
                    if (hlInfo.renderer.gameObject.GetComponentInParent<CustomShrineBehaviour>()) return true;
                    else return false;
                }))
                {
                    CustomShrineBehaviour hlComp = hlInfo.renderer.gameObject.GetComponentInParent<CustomShrineBehaviour>();
                    if (!hlComp) continue;
                    // Each queued entry belonging to a shrine adds that shrine's other renderers
                    // in the same color.
                    hlComp.DrawOutlinesOnSubmeshes(outlineHighlight.highlightQueue, hlInfo.color);
                }
            };
        }
    }
}
