// Stand-in for the Unity engine (UnityEngine): assets, asset bundles, Resources and WWW.
// A bundle is one text file holding text assets, each starting with a line "@@asset <name>"; a
// text asset whose name is asked for as a GameObject is a prefab described in JSON
// ({"name", "components": [type names], "fields": {type name: {field: value, or the path of the
// child an object field holds}}, "children": [...], "active": false when hidden}). Missing art is
// a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; } = 2;
        public virtual int height { get; set; } = 2;
    }

    public class Texture2D : Texture
    {
        internal Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public void Apply() { }
        /// <summary>Nothing is drawn: the pixels read are blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        /// <summary>A PNG file's signature only: nothing is drawn.</summary>
        public byte[] EncodeToPNG() { return new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }; }
    }

    public enum TextureFormat { RGB24, RGBA32, ARGB32 }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector4 border { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
        }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
        /// <summary>
        /// Gives the text re-encoded as UTF-8, unlike Unity, which gives the asset's raw bytes, so
        /// binary data held as text may not come back unchanged.
        /// </summary>
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Always gives a shader, even for a name that exists nowhere, unlike Unity, which gives
        /// null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        internal Material() { shader = Shader.Find("Standard"); }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; name = source.name; properties = new Dictionary<string, object>(source.properties); }
        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetColor(string property, Color value) { properties[property] = value; }
        public Color GetColor(string property) { return properties.TryGetValue(property, out var v) ? (Color)v : Color.white; }
        public void SetTexture(string property, Texture value) { properties[property] = value; }
        public Texture GetTexture(string property) { return properties.TryGetValue(property, out var v) ? (Texture)v : null; }
        public void SetFloat(string property, float value) { properties[property] = value; }
        public float GetFloat(string property) { return properties.TryGetValue(property, out var v) ? (float)v : 0f; }
        public Vector2 mainTextureOffset { get { return properties.TryGetValue("_MainTex_ST.offset", out var v) ? (Vector2)v : Vector2.zero; } set { SetTextureOffset("_MainTex", value); } }
        public void SetTextureOffset(string property, Vector2 value) { properties[property + "_ST.offset"] = value; }
        public void SetTextureScale(string property, Vector2 value) { properties[property + "_ST.scale"] = value; }
    }

    public sealed class Font : Object
    {
        public Material material { get; } = new Material();
    }

    public sealed class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts one second here, unlike Unity, where length is the clip's real
        /// duration.
        /// </summary>
        public float length { get { return 1f; } }
    }

    public struct Hash128
    {
        readonly string value;
        Hash128(string value) { this.value = value; }
        public static Hash128 Parse(string hash) { return new Hash128(hash); }
        public override string ToString() { return value ?? "00000000000000000000000000000000"; }
    }

    public class AssetBundle : Object
    {
        readonly Dictionary<string, string> texts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        internal static AssetBundle Read(string name, string content)
        {
            var bundle = new AssetBundle { name = name };
            string asset = null; var lines = new List<string>();
            foreach (var line in (content + "\n@@asset ").Replace("\r\n", "\n").Split('\n'))
            {
                if (!line.StartsWith("@@asset ")) { lines.Add(line); continue; }
                if (asset != null) bundle.texts[asset] = string.Join("\n", lines).TrimEnd('\n');
                asset = line.Substring(8).Trim(); lines.Clear();
            }
            return bundle;
        }

        /// <summary>True for a text asset the bundle holds, and for any art, which the data leaves out.</summary>
        public bool Contains(string name) { return true; }


        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

        public Object LoadAsset(string name, Type type)
        {
            string key = type.Name + ":" + name;
            if (loaded.TryGetValue(key, out var found)) return found;
            string text;
            bool held = texts.TryGetValue(name, out text) || texts.TryGetValue(Path.GetFileNameWithoutExtension(name), out text);
            Object asset;
            // A type other than TextAsset that the bundle does not hold comes back as a blank
            // asset, unlike Unity, which gives null for a missing asset.
            if (type == typeof(TextAsset)) asset = held ? new TextAsset(text) { name = name } : null;
            else if (type == typeof(GameObject) && held) asset = Prefab.Build(JObject.Parse(text));
            else asset = Engine.Blank(type, name);
            loaded[key] = asset;
            return asset;
        }

    }

    /// <summary>Builds a prefab asset (not in the scene) from its JSON description.</summary>
    static class Prefab
    {
        internal static GameObject Build(JObject description)
        {
            Engine.buildingAsset = true;
            try { return Make(description); }
            finally { Engine.buildingAsset = false; }
        }

        static GameObject Make(JObject d)
        {
            var go = new GameObject((string)d["name"]);
            foreach (var typeName in d["components"]?.Values<string>() ?? Enumerable.Empty<string>())
            {
                var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
                if (type == null) throw new InvalidOperationException("Unknown component type " + typeName);
                go.AddComponent(type);
            }
            foreach (JObject child in d["children"] ?? new JArray())
                Make(child).transform.SetParent(go.transform, false);
            foreach (var c in go.components.ToList()) c.BuildDefault();
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList()) Engine.Wire(mb);
            // The values the prefab gives, after the wiring: a field given as null holds nothing.
            foreach (var component in (JObject)d["fields"] ?? new JObject())
            {
                var c = go.components.First(x => x.GetType().FullName == component.Key);
                foreach (var field in (JObject)component.Value)
                {
                    var info = c.GetType().GetField(field.Key, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    var wired = (info.GetValue(c) as Component)?.gameObject ?? info.GetValue(c) as GameObject;
                    if (wired != null && wired.placeholder) wired.transform.SetParent(null);
                    // An object field names the child that holds it.
                    bool child = typeof(Object).IsAssignableFrom(info.FieldType) && field.Value.Type == JTokenType.String;
                    info.SetValue(c, child ? Child(go, (string)field.Value, info.FieldType) : field.Value.ToObject(info.FieldType));
                }
            }
            if (d["active"] != null) go.SetActive((bool)d["active"]);
            return go;
        }

        static Object Child(GameObject go, string path, Type type)
        {
            var child = go.transform.Find(path).gameObject;
            return type == typeof(GameObject) ? child : type == typeof(Transform) ? child.transform : (Object)child.GetComponent(type);
        }
    }

    public class AssetBundleManifest : Object
    {
        internal string[] bundles = new string[0];
        public string[] GetAllAssetBundles() { return bundles; }
        /// <summary>
        /// The hash comes from the bundle's name, not its content, unlike Unity, so it stays the
        /// same when the bundle's content changes.
        /// </summary>
        public Hash128 GetAssetBundleHash(string assetBundleName) { return Hash128.Parse(assetBundleName.GetHashCode().ToString("x32")); }
    }

    /// <summary>Reads file:// and http:// addresses at once, so it is done when first waited on.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly byte[] data;
        AssetBundle bundle;

        public WWW(string url)
        {
            this.url = url;
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile) data = File.ReadAllBytes(uri.LocalPath);
                else using (var client = new WebClient()) data = client.DownloadData(uri);
            }
            catch (Exception e) { error = e.Message; }
        }

        /// <summary>
        /// Hash, version and crc are ignored: nothing is cached and each call reads the address
        /// anew, unlike Unity, which can serve a cached bundle.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc = 0) { return new WWW(url); }
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc = 0) { return new WWW(url); }

        public string url { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public override bool keepWaiting { get { return false; } }
        public byte[] bytes { get { return data; } }
        public string text { get { return data == null ? "" : System.Text.Encoding.UTF8.GetString(data); } }
        /// <summary>
        /// Each read gives a new blank 8 by 8 texture, whatever was downloaded, unlike Unity, which
        /// decodes the image data.
        /// </summary>
        public Texture2D texture { get { return new Texture2D(8, 8) { name = url }; } }

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && data != null)
                    bundle = AssetBundle.Read(Path.GetFileName(new Uri(url).LocalPath), text);
                return bundle;
            }
        }

        public void Dispose() { }
    }

    /// <summary>Form data for a web request: its fields and files.</summary>
    public class WWWForm
    {
        public Dictionary<string, object> Fields { get; } = new Dictionary<string, object>();
        /// <summary>
        /// Only the bytes are kept: the file name is dropped, unlike Unity, which sends it with the
        /// data.
        /// </summary>
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { Fields[fieldName] = contents; }
    }

    /// <summary>
    /// The game's Resources: a prefab (or a component of it) is a JSON file in data/Resources named
    /// by its path (as in the bundles); anything else is missing art.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            // Text assets always load as null, unlike Unity, which loads a text file found under
            // Resources.
            if (type == typeof(TextAsset)) return null;
            string file = Path.Combine(AppContext.BaseDirectory, "data", "Resources", path);
            if ((type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type)) && File.Exists(file))
            {
                if (!prefabs.TryGetValue(path, out var prefab)) prefabs[path] = prefab = Prefab.Build(JObject.Parse(File.ReadAllText(file)));
                return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
            }
            // A path with no prefab file gives a blank asset rather than null as in Unity.
            return Engine.Blank(type == typeof(Object) ? typeof(GameObject) : type, path);
        }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest(Load(path, typeof(T))); }
    }
}
