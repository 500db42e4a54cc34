// Stand-in for the Runtime Transform Gizmos asset (RTEditor): the object selection with its
// selection events, the gizmo system with its translation gizmo and drag events, the editor camera
// and the listener interface objects implement. Nothing is drawn and there are no mouse picks: the
// host selects objects with Select/Deselect/ClearSelection and drags with TranslationGizmo.Drag,
// which raise the same events the asset raises. The asset is not on this machine.
using System.Collections.Generic;
using UnityEngine;

namespace RTEditor
{
    /// <summary>Implemented by objects that want to hear about their own selection and gizmo moves.</summary>
    public interface IRTEditorEventListener
    {
        bool OnCanBeSelected(ObjectSelectEventArgs selectEventArgs);
        void OnSelected(ObjectSelectEventArgs selectEventArgs);
        void OnDeselected(ObjectDeselectEventArgs deselectEventArgs);
        void OnAlteredByTransformGizmo(Gizmo gizmo);
    }

    public class ObjectSelectEventArgs
    {
        public readonly GameObject SelectedObject;
        public ObjectSelectEventArgs(GameObject selectedObject) { SelectedObject = selectedObject; }
    }

    public class ObjectDeselectEventArgs
    {
        public readonly GameObject DeselectedObject;
        public ObjectDeselectEventArgs(GameObject deselectedObject) { DeselectedObject = deselectedObject; }
    }

    public class ObjectSelectionChangedEventArgs
    {
        /// <summary>The whole selection after the change.</summary>
        public readonly List<GameObject> SelectedObjects;
        public readonly List<GameObject> DeselectedObjects;
        public ObjectSelectionChangedEventArgs(List<GameObject> selected, List<GameObject> deselected) { SelectedObjects = selected; DeselectedObjects = deselected; }
    }

    public delegate void SelectionChangedHandler(ObjectSelectionChangedEventArgs selectionChangedEventArgs);
    public delegate void GizmoDragStartHandler(Gizmo gizmo);
    public delegate void GizmoDragUpdateHandler(Gizmo gizmo);
    public delegate void GizmoDragEndHandler(Gizmo gizmo);

    /// <summary>Scene singletons of the asset: the scene's instance, made on first use if the scene has none.</summary>
    public class RTSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T s_Instance;
        public static T Instance
        {
            get
            {
                if (s_Instance == null) s_Instance = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
                return s_Instance;
            }
        }
    }

    public class EditorObjectSelection : RTSingleton<EditorObjectSelection>
    {
        readonly List<GameObject> m_Selected = new List<GameObject>();
        public event SelectionChangedHandler SelectionChanged;
        public List<GameObject> SelectedGameObjects => new List<GameObject>(m_Selected);

        /// <summary>Adds the objects to the selection (replacing it unless append), asking their listeners first.</summary>
        public void Select(IEnumerable<GameObject> objects, bool append = false)
        {
            var deselected = new List<GameObject>();
            if (!append) { deselected.AddRange(m_Selected); m_Selected.Clear(); }
            foreach (GameObject go in objects)
            {
                if (go == null || m_Selected.Contains(go)) continue;
                var args = new ObjectSelectEventArgs(go);
                var listener = go.GetComponent<IRTEditorEventListener>();
                if (listener != null && !listener.OnCanBeSelected(args)) continue;
                m_Selected.Add(go);
                deselected.Remove(go);
                listener?.OnSelected(args);
            }
            foreach (GameObject go in deselected) if (go != null) go.GetComponent<IRTEditorEventListener>()?.OnDeselected(new ObjectDeselectEventArgs(go));
            SelectionChanged?.Invoke(new ObjectSelectionChangedEventArgs(new List<GameObject>(m_Selected), deselected));
        }
        public void Select(GameObject go, bool append = false) => Select(new[] { go }, append);
        public void Deselect(GameObject go)
        {
            if (!m_Selected.Remove(go)) return;
            go.GetComponent<IRTEditorEventListener>()?.OnDeselected(new ObjectDeselectEventArgs(go));
            SelectionChanged?.Invoke(new ObjectSelectionChangedEventArgs(new List<GameObject>(m_Selected), new List<GameObject> { go }));
        }
        public void ClearSelection() => Select(new GameObject[0]);
    }

    public class Gizmo : MonoBehaviour
    {
        public event GizmoDragStartHandler GizmoDragStart;
        public event GizmoDragUpdateHandler GizmoDragUpdate;
        public event GizmoDragEndHandler GizmoDragEnd;
        protected void RaiseDragStart() => GizmoDragStart?.Invoke(this);
        protected void RaiseDragUpdate() => GizmoDragUpdate?.Invoke(this);
        protected void RaiseDragEnd() => GizmoDragEnd?.Invoke(this);
    }

    public class TranslationGizmo : Gizmo
    {
        /// <summary>A drag of the gizmo: moves it and the selected objects by offset in steps, raising start, one update per step, and end.</summary>
        public void Drag(Vector3 offset, int steps = 1)
        {
            RaiseDragStart();
            for (int i = 0; i < steps; i++)
            {
                Vector3 step = offset / steps;
                transform.position += step;
                foreach (GameObject go in EditorObjectSelection.Instance.SelectedGameObjects)
                {
                    go.transform.position += step;
                    go.GetComponent<IRTEditorEventListener>()?.OnAlteredByTransformGizmo(this);
                }
                RaiseDragUpdate();
            }
            RaiseDragEnd();
        }
    }

    public class EditorGizmoSystem : RTSingleton<EditorGizmoSystem>
    {
        TranslationGizmo m_Translation;
        public TranslationGizmo TranslationGizmo
        {
            get
            {
                if (m_Translation == null) m_Translation = new GameObject("TranslationGizmo").AddComponent<TranslationGizmo>();
                return m_Translation;
            }
            set => m_Translation = value;
        }
    }

    /// <summary>The asset's fly camera; only switched on and off by the project.</summary>
    public class EditorCamera : MonoBehaviour { }
}
