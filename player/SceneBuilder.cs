// The scene, as Unity would load it from the saved scene: one GameObject for each scene component
// of the project (in the order their Awake methods need), the few objects the code finds by name,
// and the inspector references wired: a null field of an engine-object type gets the scene's
// component of that type, else a blank placeholder (a widget, a texture, a material).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>Marks a static method (SceneBuilder) that sets up part of the saved scene: it runs after the
/// scene components are placed and before the remaining references are wired.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class SceneSetupAttribute : Attribute { }

public class SceneBuilder
{
    /// <summary>The scene components, by type name, in the order their Awake and Start methods need (the scene's script
    /// execution order: ColorManager and UIHandlers load their saved values before Global.Start applies SysConfig's).</summary>
    public static readonly string[] SceneComponents =
    {
        "SysConfig", "GlobalRef", "ColorManager", "UIHandlers", "Global", "PointCloud", "VisualEnhancement", "MeshesManager", "PanelState", "MultiLanguage",
        "ResolutionControl", "SubCanvasController", "UserInput", "TutorialsMessages", "MouseRViz",
        "MouseOrbitImproved", "DirectAxisControl", "RadialGridController", "LeftSectorController", "PointsRotater",
        "ShowIntensityValue", "TextsManager", "SuperSlowMotion", "PointCloudFilter", "FitPlane",
        "PointCloudPerformance", "BlindZoneAnalysis", "DilateQuantification", "PerformanceEvaluation", "LabelInfomation",
        "CamViewConfig", "Velnovik_Cali", "AngleCalculator", "ws_script", "BestHTTP.Examples.Websockets.WebConnection", "LidarController",
        "LiveDataController", "ConnectionDiagnostic", "DataMonitor", "MacTerminal", "RegisterMyCommand", "AdminTools",
        "CheckDotNet", "LocalDataController", "lordalio.LocalDataPlayer", "LocalDataConvertor",
        "LocalDataConverterUIController", "Recorder", "PegasusControl", "ShowCase", "BannerController",
        "UDPClient", "DetailsPanel", "BoundingBoxesManager", "InitializeCarsMesh", "DirectionMarker", "EditionController",
        "ElectronicFenceGenerator", "LidarUtils", "OpenAIClient", "DebugMode", "CommandTerminal.Terminal",
    };

    /// <summary>The image effects on the main camera that the code fetches from it.</summary>
    public static readonly string[] CameraEffects = { "UnityStandardAssets.ImageEffects.Bloom", "UnityEngine.Rendering.PostProcessing.PostProcessLayer", "LeTai.Asset.TranslucentImage.TranslucentImageSource" };

    public readonly List<Component> Placed = new List<Component>();
    public GameObject Root;
    readonly HashSet<object> wired = new HashSet<object>(ReferenceEqualityComparer.Instance);

    static readonly Assembly[] Scripts = { Assembly.Load("Zalvitix"), typeof(GameObject).Assembly };

    public static Type Find(string name) => Scripts.Select(a => a.GetType(name)).FirstOrDefault(t => t != null);

    public void Build()
    {
        EngineLoop.BeginLoad();
        try
        {
            Root = new GameObject("Scene");
            var camera = Find("UnityEngine.Camera");
            if (camera != null)
            {
                GameObject main = Place(camera, "Main Camera").gameObject;
                main.tag = "MainCamera";
                foreach (string effect in CameraEffects) if (Find(effect) is Type e) Placed.Add(main.AddComponent(e));
            }
            var events = Find("UnityEngine.EventSystems.EventSystem");
            if (events != null) Place(events, "EventSystem");
            foreach (string n in SceneComponents)
            {
                Type t = Find(n);
                if (t != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) Place(t, t.Name);
            }
            foreach (MethodInfo setup in typeof(SceneBuilder).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(m => m.IsDefined(typeof(SceneSetupAttribute))).OrderBy(m => m.DeclaringType.Name))
                setup.Invoke(null, new object[] { this });
            foreach (Component c in Placed.ToArray()) Wire(c, 0);
        }
        finally { EngineLoop.EndLoad(); }
    }

    public Component Place(Type t, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(Root.transform, false);
        Component c = go.AddComponent(t);
        Placed.Add(c);
        return c;
    }

    /// <summary>The scene's component of a type (placed ones only), or null.</summary>
    public Component Get(Type t) => Placed.FirstOrDefault(c => t.IsInstanceOfType(c));

    public T Get<T>() where T : Component => (T)Get(typeof(T));

    /// <summary>A named object of the saved scene (found by name by the code), under a parent or the scene root.</summary>
    public GameObject Named(string name, Transform parent = null)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent ?? Root.transform, false);
        return go;
    }

    /// <summary>A widget of the saved scene: a named object holding a component of type T.</summary>
    public T Widget<T>(string name, Transform parent = null) where T : Component => Named(name, parent).AddComponent<T>();

    public Component Get(string typeName) => Placed.FirstOrDefault(c => c.GetType().Name == typeName || c.GetType().FullName == typeName);

    void Wire(object owner, int depth)
    {
        if (owner == null || depth > 4 || !wired.Add(owner)) return;
        Transform parent = (owner as Component)?.transform;
        for (Type t = owner.GetType(); t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                bool serialized = (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute))) || f.IsDefined(typeof(SerializeField));
                if (!serialized || f.IsInitOnly || f.IsLiteral) continue;
                object v = f.GetValue(owner);
                Type ft = f.FieldType;
                if (v == null || (v is Object o && o == null))
                {
                    v = Make(ft, f.Name, parent);
                    if (v != null) f.SetValue(owner, v);
                }
                if (v is Component pc && !Placed.Contains(pc)) Wire(pc, depth + 1);
                else if (v != null && !(v is Object) && !ft.IsPrimitive && ft.IsClass && ft != typeof(string) && ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(ft)) Wire(v, depth + 1);
                if (v is IList list && !(v is Array arr && arr.Rank > 1))
                    foreach (object e in list) if (e is Component ec && !Placed.Contains(ec)) Wire(ec, depth + 1);
            }
        }
    }

    object Make(Type ft, string name, Transform parent)
    {
        if (ft == typeof(string)) return "";
        if (ft.IsArray)
        {
            // An inspector array the saved scene leaves empty (a Scene.<Area> setup fills those the code indexes).
            return ft.GetArrayRank() == 1 ? Array.CreateInstance(ft.GetElementType(), 0) : null;
        }
        if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
        if (typeof(Component).IsAssignableFrom(ft))
        {
            Component existing = Get(ft);
            if (existing != null) return existing;
            Type concrete = Concrete(ft);
            if (concrete == null) return null;
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            return typeof(Transform).IsAssignableFrom(concrete) ? go.GetComponent(concrete) ?? go.AddComponent(concrete) : go.AddComponent(concrete);
        }
        if (ft == typeof(GameObject))
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }
        if (typeof(Object).IsAssignableFrom(ft)) return Blank(ft);
        if (ft.IsClass && !ft.IsAbstract && ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
            return Activator.CreateInstance(ft);
        return null;
    }

    /// <summary>A concrete component type for an abstract field type (e.g. Renderer -> MeshRenderer).</summary>
    static Type Concrete(Type ft)
    {
        if (!ft.IsAbstract) return ft;
        return ft.Assembly.GetTypes().FirstOrDefault(x => ft.IsAssignableFrom(x) && !x.IsAbstract && x.GetConstructor(Type.EmptyTypes) != null);
    }

    /// <summary>A blank engine asset (texture, material, mesh, ...): no art here.</summary>
    static Object Blank(Type ft)
    {
        if (ft.IsAbstract) ft = Concrete(ft);
        if (ft == null) return null;
        if (typeof(Texture2D).IsAssignableFrom(ft)) return new Texture2D(2, 2);
        ConstructorInfo c = ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
        return c != null ? (Object)c.Invoke(null) : null;
    }
}
