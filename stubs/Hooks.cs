// Stand-in for the generated On.* hooks: adding a hook wraps the method, the last added outermost,
// and calling the method runs the chain, the method's own body innermost. Not the generated code.
using System;
using UnityEngine.Rendering.PostProcessing;

namespace On
{
    public static class RampFogRenderer
    {
        public delegate void orig_Render(global::RampFogRenderer self, PostProcessRenderContext context);
        public delegate void hook_Render(orig_Render orig, global::RampFogRenderer self, PostProcessRenderContext context);

        internal static orig_Render render = (self, context) => self.OwnRender(context);

        public static event hook_Render Render
        {
            add { var inner = render; render = (self, context) => value(inner, self, context); }
            remove => throw new NotSupportedException();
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
            remove => throw new NotSupportedException();
        }
    }
}
