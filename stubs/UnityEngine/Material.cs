// Stand-in for the Unity engine's Material, Shader, Sprite and Font. The renderer is not rebuilt:
// a Material keeps what SetFloat/SetInt/SetColor/SetVector/SetTexture/SetMatrix set, so it can be
// read back. Unity is not on this machine.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        public Shader(string name) { this.name = name; }
        public static Shader Find(string name) => new Shader(name);
        public static int PropertyToID(string name) => name.GetHashCode();
        public int renderQueue => 2000;
        public bool isSupported => true;
        public static void SetGlobalFloat(string name, float value) => Globals[name] = value;
        public static void SetGlobalColor(string name, Color value) => Globals[name] = value;
        public static void SetGlobalVector(string name, Vector4 value) => Globals[name] = value;
        public static void SetGlobalTexture(string name, Texture value) => Globals[name] = value;
        public static void SetGlobalMatrix(string name, Matrix4x4 value) => Globals[name] = value;
        public static readonly Dictionary<string, object> Globals = new Dictionary<string, object>();
    }

    public class Material : Object
    {
        Dictionary<string, object> m_Values = new Dictionary<string, object>();
        HashSet<string> m_Keywords = new HashSet<string>();
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source) { shader = source.shader; name = source.name; CopyPropertiesFromMaterial(source); }
        protected Material() : this(Shader.Find("Standard")) { }
        protected internal override void OnCloned() { m_Values = new Dictionary<string, object>(m_Values); m_Keywords = new HashSet<string>(m_Keywords); }
        public void CopyPropertiesFromMaterial(Material m) { m_Values = new Dictionary<string, object>(m.m_Values); m_Keywords = new HashSet<string>(m.m_Keywords); renderQueue = m.renderQueue; }

        T Get<T>(string name) => m_Values.TryGetValue(name, out object v) && v is T t ? t : default;
        public bool HasProperty(string name) => m_Values.ContainsKey(name);
        public bool HasProperty(int id) => false;
        public void SetFloat(string name, float value) => m_Values[name] = value;
        public void SetInt(string name, int value) => m_Values[name] = (float)value;
        public void SetInteger(string name, int value) => m_Values[name] = (float)value;
        public void SetColor(string name, Color value) => m_Values[name] = value;
        public void SetVector(string name, Vector4 value) => m_Values[name] = value;
        public void SetTexture(string name, Texture value) => m_Values[name] = value;
        public void SetMatrix(string name, Matrix4x4 value) => m_Values[name] = value;
        public void SetFloatArray(string name, float[] values) => m_Values[name] = (float[])values.Clone();
        public void SetFloatArray(string name, List<float> values) => m_Values[name] = values.ToArray();
        public void SetVectorArray(string name, Vector4[] values) => m_Values[name] = (Vector4[])values.Clone();
        public void SetVectorArray(string name, List<Vector4> values) => m_Values[name] = values.ToArray();
        public void SetColorArray(string name, Color[] values) => m_Values[name] = (Color[])values.Clone();
        public float GetFloat(string name) => Get<float>(name);
        public int GetInt(string name) => (int)Get<float>(name);
        public int GetInteger(string name) => (int)Get<float>(name);
        public Color GetColor(string name) => m_Values.TryGetValue(name, out object v) ? v is Color c ? c : v is Vector4 w ? (Color)w : default : default;
        public Vector4 GetVector(string name) => m_Values.TryGetValue(name, out object v) ? v is Vector4 w ? w : v is Color c ? (Vector4)c : default : default;
        public Texture GetTexture(string name) => Get<Texture>(name);
        public Matrix4x4 GetMatrix(string name) => Get<Matrix4x4>(name);
        public float[] GetFloatArray(string name) => Get<float[]>(name);
        public Vector4[] GetVectorArray(string name) => Get<Vector4[]>(name);
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetVector("_MainTex_Offset"); set => SetVector("_MainTex_Offset", value); }
        public Vector2 mainTextureScale { get => HasProperty("_MainTex_Scale") ? (Vector2)GetVector("_MainTex_Scale") : Vector2.one; set => SetVector("_MainTex_Scale", value); }
        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);
        public string[] shaderKeywords { get { var a = new string[m_Keywords.Count]; m_Keywords.CopyTo(a); return a; } set => m_Keywords = new HashSet<string>(value); }
        public bool SetPass(int pass) => true;
        public void SetOverrideTag(string tag, string value) => m_Values["tag:" + tag] = value;
        public string GetTag(string tag, bool searchFallbacks) => m_Values.TryGetValue("tag:" + tag, out object v) ? (string)v : "";
    }

    public enum SpriteMeshType { FullRect, Tight }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit);
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public int fontSize => 14;
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname);
        public static string[] GetOSInstalledFontNames() => new[] { "Arial" };
    }
}
