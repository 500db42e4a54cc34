/*
 * Debugging aid: while EnableGetUIHierarchy is on, each left mouse press raycasts the UI under the
 * pointer through the current EventSystem. It then logs the frontmost hit's full transform path,
 * root first and joined by slashes. Instance holds the first AdminTools to wake.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;

public class AdminTools : MonoBehaviour
{
    public static AdminTools Instance;
    public bool EnableGetUIHierarchy;

    void Awake()
    {
        // Only the first instance to wake is stored; later ones leave Instance unchanged but still
        // run their own Update.
        if(Instance == null) { Instance = this; }
    }

    void Update()
    {
        if (EnableGetUIHierarchy)
        {
            if (Input.GetMouseButtonDown(0))
            {
                LogClickedUIHierarchy();
            }
        }
    }

    void LogClickedUIHierarchy()
    {
        // 创建指向当前事件系统的指针数据
        PointerEventData eventData = new PointerEventData(EventSystem.current)
        {
            position = Input.mousePosition
        };

        // 存储Raycast结果的列表
        List<RaycastResult> results = new List<RaycastResult>();

        // 在当前事件系统上执行射线投射
        EventSystem.current.RaycastAll(eventData, results);

        // 检查是否有任何被射线投射击中的对象
        if (results.Count > 0)
        {
            // 获取第一个击中的UI对象
            RaycastResult firstResult = results[0];
            // RaycastAll sorts its results, so index 0 is the frontmost UI element; nothing is
            // logged when no raycast target is under the pointer.
            GameObject hitObject = firstResult.gameObject;

            // 打印UI对象的层级名
            Debug.Log(GetUIHierarchy(hitObject));
        }
    }

    string GetUIHierarchy(GameObject uiObject)
    {
        StringBuilder hierarchyBuilder = new StringBuilder();
        Transform currentTransform = uiObject.transform;

        // 递归至父级遍历层级
        while (currentTransform != null)
        {
            // 将当前层级添加到hierarchyBuilder中
            if (hierarchyBuilder.Length > 0)
            {
                // Each parent name is prepended, so Canvas > Panel > Button builds "Button", then
                // "Panel/Button", then "Canvas/Panel/Button"; the first name is appended without a
                // slash.
                hierarchyBuilder.Insert(0, currentTransform.name + "/");
            }
            else
            {
                hierarchyBuilder.Append(currentTransform.name);
            }

            currentTransform = currentTransform.parent;
        }

        return hierarchyBuilder.ToString();
    }
}
