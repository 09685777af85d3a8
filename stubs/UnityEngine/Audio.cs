// Stand-in for the Unity engine (UnityEngine): audio, animation, renderers and meshes. Nothing is
// heard, moved or drawn; they keep the state that code sets and read it back (an AudioSource
// whether it plays, an Animator its triggers and parameters).
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }
        public float time { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }

        public void Play() { isPlaying = clip != null; time = 0; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        /// <summary>The triggers set.</summary>
        public HashSet<string> Triggers { get; } = new HashSet<string>();
        public float speed { get; set; } = 1f;

        /// <summary>A parameter's id; the parameter keeps its name here.</summary>
        public static int StringToHash(string name)
        {
            int hash = name.GetHashCode();
            names[hash] = name;
            return hash;
        }
        static string Name(int id) { return names.TryGetValue(id, out var name) ? name : id.ToString(); }
        public void SetTrigger(int id) { SetTrigger(Name(id)); }
        public void SetBool(int id, bool value) { SetBool(Name(id), value); }
        public bool GetBool(int id) { return GetBool(Name(id)); }
        public void SetFloat(int id, float value) { SetFloat(Name(id), value); }
        public float GetFloat(int id) { return GetFloat(Name(id)); }
        /// <summary>No clip plays: the state is the one Play last named, at its start.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(parameters.TryGetValue("state", out var s) ? (string)s : ""); }

        public void SetTrigger(string name) { Triggers.Add(name); }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && (bool)v; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out var v) ? (float)v : 0f; }
        public void Play(string stateName) { parameters["state"] = stateName; }
    }

    public struct AnimatorStateInfo
    {
        readonly string name;
        internal AnimatorStateInfo(string name) { this.name = name; }
        /// <summary>The states carry no tags.</summary>
        public bool IsTag(string tag) { return false; }
    }

    public class Renderer : Component
    {
        Material material_;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; } = new Material();
        /// <summary>A material of this renderer's own, copied from the shared one on first use.</summary>
        public Material material
        {
            get { return material_ ?? (material_ = new Material(sharedMaterial)); }
            set { material_ = value; }
        }
        public Material[] materials { get { return new[] { material }; } set { if (value.Length > 0) material = value[0]; } }
    }

    public class ParticleSystemRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class MeshRenderer : Renderer { }

    /// <summary>A mesh keeps its vertices and triangles; nothing is drawn.</summary>
    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
        public void RecalculateTangents() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public TextAnchor anchor { get; set; }
        public int fontSize { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Animation : Behaviour
    {
        public bool Play(string animation) { return true; }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest(Object asset) { this.asset = asset; Finish(); }
        public Object asset { get; private set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        /// <summary>The snapshot last transitioned to.</summary>
        public static AudioMixerSnapshot Current { get; private set; }
        public void TransitionTo(float timeToReach) { Current = this; }
    }
}
