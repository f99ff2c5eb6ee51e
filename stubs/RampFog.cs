// Stand-in for the game's ramp fog effect (global namespace): its settings, and a renderer whose
// Render runs the On.RampFogRenderer.Render hooks around its own pass. Not the game's code.
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public sealed class RampFog : ScriptableObject
{
    public FloatParameter fogIntensity = Float(1f), fogPower = Float(1f), fogZero = Float(0f), fogOne = Float(1f);
    public FloatParameter fogHeightStart = Float(0f), fogHeightEnd = Float(100f), fogHeightIntensity = Float(0f), skyboxStrength = Float(1f);
    public ColorParameter fogColorStart = Colour(new Color(1f, 1f, 1f, 0f)), fogColorMid = Colour(new Color(1f, 1f, 1f, 0.5f)), fogColorEnd = Colour(new Color(1f, 1f, 1f, 1f));

    static FloatParameter Float(float value) => new FloatParameter { value = value };
    static ColorParameter Colour(Color value) => new ColorParameter { value = value };
}

public sealed class RampFogRenderer
{
    public RampFog settings;

    public void Render(PostProcessRenderContext context) => On.RampFogRenderer.render(this, context);

    /// <summary>The game's own pass, in part: the fog's colours and skybox strength onto its sheet.</summary>
    internal void OwnRender(PostProcessRenderContext context)
    {
        var sheet = context.propertySheets.Get(Shader.Find("Hidden/PostProcess/RampFog"));
        sheet.properties.SetColor("_FogColorStart", settings.fogColorStart);
        sheet.properties.SetColor("_FogColorMid", settings.fogColorMid);
        sheet.properties.SetColor("_FogColorEnd", settings.fogColorEnd);
        sheet.properties.SetFloat("_SkyboxStrength", settings.skyboxStrength);
        RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, context.destination, sheet, 0);
    }
}
