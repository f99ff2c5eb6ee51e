// Stand-in for Unity's post-processing stack (UnityEngine.Rendering.PostProcessing): parameters,
// one property sheet per shader whose values can be read after a render, and a blit that draws
// nothing. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public class ParameterOverride<T>
    {
        public T value;

        public static implicit operator T(ParameterOverride<T> parameter) => parameter.value;
    }

    public class FloatParameter : ParameterOverride<float> { }

    public class ColorParameter : ParameterOverride<Color> { }

    public class PropertySheet
    {
        public readonly MaterialPropertyBlock properties = new MaterialPropertyBlock();
    }

    public class PropertySheetFactory
    {
        readonly Dictionary<Shader, PropertySheet> sheets = new Dictionary<Shader, PropertySheet>();

        public PropertySheet Get(Shader shader) => sheets.TryGetValue(shader, out var sheet) ? sheet : sheets[shader] = new PropertySheet();
    }

    public class PostProcessRenderContext
    {
        public readonly PropertySheetFactory propertySheets = new PropertySheetFactory();
        public object command, source, destination;
    }

    public static class RuntimeUtilities
    {
        public static void BlitFullscreenTriangle(object command, object source, object destination, PropertySheet propertySheet, int pass, bool clear = false, object viewport = null) { }
    }
}
