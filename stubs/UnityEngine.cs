// Stand-in for the Unity engine (namespace UnityEngine): only the members the plug-in calls, plus
// EngineLoop, the part of the engine's loop that the example and tests drive. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Only a null reference counts as false here; Unity also treats a destroyed object as
        /// false.
        /// </summary>
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null);

        /// <summary>
        /// Components of inactive objects are found too in this stub, unlike Unity, which leaves
        /// inactive objects out.
        /// </summary>
        public static T[] FindObjectsOfType<T>() => GameObject.scene.SelectMany(g => g.components).OfType<T>().ToArray();

        /// <summary>
        /// Clones the hierarchy and its components, points references to objects inside the original
        /// at their clones, then runs each clone's Awake.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clones = new Dictionary<object, object>();
            Clone(original, clones);
            foreach (var clone in clones.Values) PointAtClones(clone, clones);

            var root = (GameObject)clones[original];
            root.name += "(Clone)";
            // The rotation argument is ignored in this stub; Unity gives the clone that rotation.
            root.transform.position = position;
            foreach (var gameObject in clones.Values.OfType<GameObject>())
            {
                gameObject.asset = false;
                GameObject.scene.Add(gameObject);
            }
            // Awake runs on every clone, active or not, and Start never runs; Unity waits for an
            // inactive object to be activated and later calls Start itself.
            foreach (var component in clones.Values.OfType<Component>()) component.Call("Awake");
            return root;
        }

        static void Clone(GameObject original, Dictionary<object, object> clones)
        {
            clones[original] = original.MemberwiseClone();
            foreach (var component in original.components) clones[component] = component.MemberwiseClone();
            foreach (var child in original.transform.children) Clone(child.gameObject, clones);
        }

        static void PointAtClones(object clone, Dictionary<object, object> clones)
        {
            const BindingFlags fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = clone.GetType(); type != typeof(object); type = type.BaseType)
                foreach (var field in type.GetFields(fields))
                {
                    var value = field.GetValue(clone);
                    if (value is Object original && clones.TryGetValue(original, out var copy)) field.SetValue(clone, copy);
                    else if (value is IList list)
                    {
                        // Arrays and lists get a copy of their own, holding the clones of what they held.
                        var items = value is Array array ? (IList)array.Clone() : (IList)Activator.CreateInstance(value.GetType(), list);
                        for (var i = 0; i < items.Count; i++)
                            if (items[i] != null && clones.TryGetValue(items[i], out var item)) items[i] = item;
                        field.SetValue(clone, items);
                    }
                }
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool asset;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            scene.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf { get; private set; } = true;

        /// <summary>
        /// Only sets the flag in this stub: no OnEnable or OnDisable runs, and the object's
        /// components still get FixedUpdate from EngineLoop, unlike Unity, where inactive objects
        /// get no updates.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Adds first what the type's [RequireComponent] names and this object lacks; Awake runs on
        /// scene objects, not on assets.
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var requiredType in required.types)
                    if (!components.Any(requiredType.IsInstanceOfType)) AddComponent(requiredType);

            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (!asset) component.Call("Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t; t = t.parent)
                if (t.gameObject.GetComponent<T>() is T found) return found;
            return default(T);
        }

        /// <summary>
        /// Inactive children are included in this stub; Unity's call without an argument leaves
        /// them out.
        /// </summary>
        public T[] GetComponentsInChildren<T>() => Hierarchy().SelectMany(g => g.components.OfType<T>()).ToArray();

        IEnumerable<GameObject> Hierarchy() => new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Hierarchy()));

        /// <summary>Makes the hierarchy an asset: out of the scene, and no Awake for what is added to it.</summary>
        internal GameObject AsAsset()
        {
            foreach (var gameObject in Hierarchy())
            {
                gameObject.asset = true;
                scene.Remove(gameObject);
            }
            return this;
        }

        internal GameObject With(params GameObject[] children)
        {
            foreach (var child in children)
            {
                child.transform.parent = transform;
                transform.children.Add(child.transform);
            }
            return this;
        }

        /// <summary>A blank model: one renderer whose material has the named shader.</summary>
        internal static GameObject Model(string name, string shaderName)
        {
            var model = new GameObject(name);
            model.AddComponent<Renderer>().material = new Material(Shader.Find(shaderName));
            return model;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal void Call(string method) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public class MonoBehaviour : Component { }

    public class Transform : Component
    {
        public Vector3 position;
        public Transform parent;
        internal List<Transform> children = new List<Transform>();

        /// <summary>
        /// Only direct children match, by exact name, here; Unity's Find also takes a path through
        /// descendants separated by '/'.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);
    }

    public class Renderer : Component
    {
        /// <summary>
        /// A plain field in this stub; in Unity, reading Renderer.material gives the renderer its
        /// own copy of the shared material.
        /// </summary>
        public Material material;
    }

    public class Texture : Object { }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// An unknown name yields a new Shader here, while Unity returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) => shaders.TryGetValue(name, out var shader) ? shader : shaders[name] = new Shader { name = name };
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        T Get<T>(string name) => values.TryGetValue(name, out var value) ? (T)value : default(T);
        public float GetFloat(string name) => Get<float>(name);
        public Color GetColor(string name) => Get<Color>(name);
        public Texture GetTexture(string name) => Get<Texture>(name);
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetColor(string name, Color value) => values[name] = value;
        public void SetTexture(string name, Texture value) => values[name] = value;
    }

    public class Material : Object
    {
        readonly MaterialPropertyBlock properties = new MaterialPropertyBlock();
        public Shader shader;

        public Material(Shader shader) => this.shader = shader;

        public Texture GetTexture(string name) => properties.GetTexture(name);
        public Color GetColor(string name) => properties.GetColor(name);
        public void SetTexture(string name, Texture value) => properties.SetTexture(name, value);
        public void SetColor(string name, Color value) => properties.SetColor(name, value);

        public void CopyPropertiesFromMaterial(Material material)
        {
            foreach (var property in material.properties.values) properties.values[property.Key] = property.Value;
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type);
    }

    public class AssetBundle : Object
    {
        readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        /// <summary>
        /// Reads a placeholder bundle: plain text, one line a prefab,
        /// "path: models name...; empty name...", each model a blank renderer.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            var bundle = new AssetBundle();
            foreach (var line in Encoding.UTF8.GetString(binary).Split('\n').Where(l => l.Contains(':')))
            {
                var parts = line.Split(':', ';').Select(p => p.Trim()).ToArray();
                var prefab = new GameObject(Path.GetFileNameWithoutExtension(parts[0]));
                foreach (var words in parts.Skip(1).Select(p => p.Split(' ')))
                    prefab.With(words.Skip(1).Select(n => words[0] == "models" ? GameObject.Model(n, "Standard") : new GameObject(n)).ToArray());
                bundle.prefabs[parts[0]] = prefab.AsAsset();
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object => prefabs.TryGetValue(name, out var prefab) ? prefab as T : null;
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => registered.TryGetValue(path, out var asset) ? asset as T : null;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type[] types;

        public RequireComponent(params Type[] types) => this.types = types;
    }

    public static class Debug
    {
        public static void LogWarningFormat(string format, params object[] args) => Console.WriteLine("[Warning] " + string.Format(format, args));
    }

    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;
    }

    /// <summary>The engine's loop, as far as the host drives it: FixedUpdate on every scene component.</summary>
    public static class EngineLoop
    {
        public static void RunFixedUpdate(float seconds)
        {
            for (var step = 0; step * Time.fixedDeltaTime < seconds; step++)
                foreach (var component in Object.FindObjectsOfType<Component>()) component.Call("FixedUpdate");
        }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Min(Math.Max(value, min), max);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public static Quaternion identity => new Quaternion { w = 1f };
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color32(Color c) => new Color32(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a));

        static byte Byte(float f) => (byte)Math.Round(Mathf.Clamp(f, 0f, 1f) * 255f);

        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }
}
