// Stand-in for the generated On.* hooks: adding a hook wraps the method, the last added outermost,
// and calling the method runs the chain, the method's own body innermost; the fog's hooks can be
// removed. Not the generated code.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering.PostProcessing;

namespace On
{
    public static class RampFogRenderer
    {
        public delegate void orig_Render(global::RampFogRenderer self, PostProcessRenderContext context);
        public delegate void hook_Render(orig_Render orig, global::RampFogRenderer self, PostProcessRenderContext context);

        static readonly List<hook_Render> hooks = new List<hook_Render>();

        internal static void render(global::RampFogRenderer self, PostProcessRenderContext context) => Chain(0)(self, context);

        static orig_Render Chain(int i) => i == hooks.Count ? (self, context) => self.OwnRender(context) : (orig_Render)((self, context) => hooks[i](Chain(i + 1), self, context));

        public static event hook_Render Render
        {
            add => hooks.Insert(0, value);
            remove => hooks.Remove(value);
        }
    }
}

namespace On.RoR2
{
    public static class SceneDirector
    {
        public delegate void orig_PopulateScene(global::RoR2.SceneDirector self);
        public delegate void hook_PopulateScene(orig_PopulateScene orig, global::RoR2.SceneDirector self);

        internal static orig_PopulateScene populateScene = self => { };

        public static event hook_PopulateScene PopulateScene
        {
            add { var inner = populateScene; populateScene = self => value(inner, self); }
            // Removing a hook throws in this stub, while the generated On.* events let a hook be
            // removed with -=.
            remove => throw new NotSupportedException();
        }
    }

    public static class InteractionDriver
    {
        public delegate void orig_OnPreRenderOutlineHighlight(global::RoR2.OutlineHighlight outlineHighlight);
        public delegate void hook_OnPreRenderOutlineHighlight(orig_OnPreRenderOutlineHighlight orig, global::RoR2.OutlineHighlight outlineHighlight);

        internal static orig_OnPreRenderOutlineHighlight onPreRenderOutlineHighlight = global::RoR2.InteractionDriver.QueueLookedAt;

        public static event hook_OnPreRenderOutlineHighlight OnPreRenderOutlineHighlight
        {
            add { var inner = onPreRenderOutlineHighlight; onPreRenderOutlineHighlight = outlineHighlight => value(inner, outlineHighlight); }
            // Removal throws here too, unlike the generated event.
            remove => throw new NotSupportedException();
        }
    }
}
