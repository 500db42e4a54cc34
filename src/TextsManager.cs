/*
 * Keeps one TextsManager reachable through Instance and resizes every text it holds, both in its
 * cache list and in each per-topic list of TextMeshPro objects.
 */
using UnityEngine;
using Draverix;
using System.Collections.Generic;
using TMPro;

public class TextsManager : CachedManager
{
    public static TextsManager Instance { get; private set; }

    private void Awake()
    {
        // Only the first instance registers; later ones leave Instance as it is, and OnDestroy
        // clears it only for the registered one.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    void Start()
    {}

    void Update()
    {}

    public void UpdateTextsSize(int size)
    {
        foreach(GameObject go in cache)
        {
            // Every object in both collections must carry a TextMeshPro component, or t is null
            // here.
            TextMeshPro t = go.GetComponent<TextMeshPro>();

            t.fontSize = size;
        }

        foreach(KeyValuePair<int, List<GameObject>> kvp in topics)
        {
            foreach(GameObject go in kvp.Value)
            {
                TextMeshPro t = go.GetComponent<TextMeshPro>();

                t.fontSize = size;
            }
        }
    }
}
