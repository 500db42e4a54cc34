using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// A pool of scene objects filed per topic (TextsManager's labels, BoundingBoxesManager's boxes).
/// GetTypeMesh hands out a hidden object of that type from the cache, or makes a new one;
/// AddTopicMesh files it under its topic. ClearTopic hides a topic's objects and puts them back in
/// the cache, so the next frame of that topic reuses them; HideAllData only hides them;
/// ClearAllData destroys every object, filed or cached.
/// </summary>
public class CachedManager : MonoBehaviour
{
    /// <summary>Parent of every object of this pool; hiding it hides them all.</summary>
    public GameObject root;

    /// <summary>Hidden objects waiting to be handed out again.</summary>
    public List<GameObject> cache = new List<GameObject>();

    /// <summary>Objects in use, by topic.</summary>
    public Dictionary<int, List<GameObject>> topics = new Dictionary<int, List<GameObject>>();

    /// <summary>
    /// An object of this type, shown: a cached one if there is one, else a new one. Each object
    /// keeps its type in its TopicType, so a type only gets back objects of its own kind.
    /// </summary>
    public GameObject GetTypeMesh(int type)
    {
        for (int i = 0; i < cache.Count; i++)
        {
            GameObject go = cache[i];
            if (go != null && go.GetComponent<TopicType>().type == type)
            {
                cache.RemoveAt(i);
                go.SetActive(true);
                return go;
            }
        }

        GameObject created = CreateMesh(type);
        TopicType tt = created.GetComponent<TopicType>();
        if (tt == null) tt = created.AddComponent<TopicType>();
        tt.type = type;
        tt.topic = -1;
        return created;
    }

    /// <summary>Files an object handed out by GetTypeMesh under a topic.</summary>
    public void AddTopicMesh(int topic, GameObject go)
    {
        if (!topics.TryGetValue(topic, out List<GameObject> list))
        {
            list = new List<GameObject>();
            topics[topic] = list;
        }
        go.GetComponent<TopicType>().topic = topic;
        go.SetActive(true);
        list.Add(go);
    }

    /// <summary>Hides the topic's objects and returns them to the cache.</summary>
    public void ClearTopic(int topic)
    {
        if (!topics.TryGetValue(topic, out List<GameObject> list)) return;

        foreach (GameObject go in list)
        {
            if (go == null) continue;
            go.SetActive(false);
            go.GetComponent<TopicType>().topic = -1;
            cache.Add(go);
        }
        list.Clear();
    }

    /// <summary>Hides every filed object; they stay filed until their topic is cleared.</summary>
    public void HideAllData()
    {
        foreach (KeyValuePair<int, List<GameObject>> kvp in topics)
        {
            foreach (GameObject go in kvp.Value)
            {
                if (go != null) go.SetActive(false);
            }
        }
    }

    /// <summary>Destroys every object of the pool, filed or cached.</summary>
    public void ClearAllData()
    {
        foreach (KeyValuePair<int, List<GameObject>> kvp in topics)
        {
            foreach (GameObject go in kvp.Value)
            {
                if (go != null) Destroy(go);
            }
        }
        topics.Clear();

        foreach (GameObject go in cache)
        {
            if (go != null) Destroy(go);
        }
        cache.Clear();
    }

    /// <summary>The parent of the pooled objects, made under this object when the scene gives none.</summary>
    protected Transform Root()
    {
        if (root == null)
        {
            root = new GameObject(name + " Root");
            root.transform.SetParent(transform, false);
        }
        return root.transform;
    }

    /// <summary>
    /// A new object of the pool: here a 3D text label that turns to the camera (TextsManager);
    /// BoundingBoxesManager makes boxes instead.
    /// </summary>
    protected virtual GameObject CreateMesh(int type)
    {
        GameObject go = new GameObject("Text");
        go.transform.SetParent(Root(), false);
        go.AddComponent<TextMeshPro>();
        go.AddComponent<TextCameraAlignment>();
        return go;
    }
}
