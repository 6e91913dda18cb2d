// Stand-in for the rest of UnityEngine that the scripts call: Animator, audio, renderers and
// materials, Camera, LayerMask, Application and JsonUtility. Nothing is drawn or heard: each keeps
// the state that the scripts set, readable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed = 1;
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();

        /// <summary>Stand-in only: the name of the state that Play last played.</summary>
        public string CurrentState { get; private set; }

        // FNV-1a: the same name always gives the same hash.
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) h = (h ^ c) * 16777619;
            return (int)h;
        }

        public void Play(string stateName) { CurrentState = stateName; }
        public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { parameters[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { return parameters.TryGetValue(id, out object v) ? (float)v : 0; }
        public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(StringToHash(name), out object v) && (bool)v; }
        public void SetTrigger(string name) { SetBool(name, true); }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        // Nothing is heard here; a null clip plays nothing.
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Material : Object
    {
        public Material() { }
        public Material(Material source) { name = source.name; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material m_Material;
        bool instanced;

        // Reading it first gives the renderer its own copy, named as Unity names it.
        public Material material
        {
            get
            {
                if (!instanced && m_Material != null)
                {
                    m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    instanced = true;
                }
                return m_Material;
            }
            set { m_Material = value; instanced = false; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> positions = new List<Vector3>();

        public void SetPosition(int index, Vector3 position)
        {
            while (positions.Count <= index) positions.Add(Vector3.zero);
            positions[index] = position;
        }

        public Vector3 GetPosition(int index) { return positions[index]; }
    }

    public class Camera : Behaviour
    {
        // The first enabled Camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject g in Frames.objects)
                    if (g.tag == "MainCamera" && g.activeInHierarchy && g.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }
    }

    public struct LayerMask
    {
        static List<string> layers;

        // The layer's number from ProjectSettings/TagManager.asset beside the program; -1 when absent.
        public static int NameToLayer(string layerName)
        {
            if (layers == null)
            {
                layers = new List<string>();
                bool inLayers = false;
                foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset")))
                {
                    string t = line.Trim();
                    if (!line.StartsWith("  ")) continue;
                    if (!line.StartsWith("   ") && !t.StartsWith("-")) inLayers = t == "layers:";
                    else if (inLayers && t.StartsWith("-")) layers.Add(t.Substring(1).Trim());
                }
            }
            return layerName == "" ? -1 : layers.IndexOf(layerName);
        }
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "unity3d", "Program"); }
        }
    }

    public static class JsonUtility
    {
        // Public fields, as Unity's serializer writes them.
        public static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions { IncludeFields = true });
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}
