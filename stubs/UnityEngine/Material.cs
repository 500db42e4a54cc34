// Stand-in for the Unity engine's Material, Shader, Sprite and Font. The renderer is not rebuilt:
// a Material keeps what SetFloat/SetInt/SetColor/SetVector/SetTexture/SetMatrix set, so it can be
// read back. Unity is not on this machine.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        public Shader(string name) { this.name = name; }
        /// <summary>
        /// Always makes a new shader with the given name, unlike Unity, which returns null when no
        /// shader of that name exists.
        /// </summary>
        public static Shader Find(string name) => new Shader(name);
    }

    public class Material : Object
    {
        Dictionary<string, object> m_Values = new Dictionary<string, object>();
        HashSet<string> m_Keywords = new HashSet<string>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source) { shader = source.shader; name = source.name; CopyPropertiesFromMaterial(source); }
        protected Material() : this(Shader.Find("Standard")) { }
        protected internal override void OnCloned() { m_Values = new Dictionary<string, object>(m_Values); m_Keywords = new HashSet<string>(m_Keywords); }
        public void CopyPropertiesFromMaterial(Material m) { m_Values = new Dictionary<string, object>(m.m_Values); m_Keywords = new HashSet<string>(m.m_Keywords); }

        T Get<T>(string name) => m_Values.TryGetValue(name, out object v) && v is T t ? t : default;
        public void SetFloat(string name, float value) => m_Values[name] = value;
        public void SetInt(string name, int value) => m_Values[name] = (float)value;
        public void SetInteger(string name, int value) => m_Values[name] = (float)value;
        public void SetColor(string name, Color value) => m_Values[name] = value;
        public void SetVector(string name, Vector4 value) => m_Values[name] = value;
        public void SetTexture(string name, Texture value) => m_Values[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public int GetInt(string name) => (int)Get<float>(name);
        public int GetInteger(string name) => (int)Get<float>(name);
        public Color GetColor(string name) => m_Values.TryGetValue(name, out object v) ? v is Color c ? c : v is Vector4 w ? (Color)w : default : default;
        public Vector4 GetVector(string name) => m_Values.TryGetValue(name, out object v) ? v is Vector4 w ? w : v is Color c ? (Vector4)c : default : default;
        public Texture GetTexture(string name) => Get<Texture>(name);
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        /// <summary>
        /// Always reports success and renders nothing.
        /// </summary>
        public bool SetPass(int pass) => true;
    }


    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        /// <summary>
        /// Always centred on the origin whatever the pivot is. In Unity a sprite's bounds shift
        /// with its pivot.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
    }


    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        /// <summary>
        /// Fixed at 14 for every font in this stub.
        /// </summary>
        public int fontSize => 14;
    }
}
