using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws an electronic fence's outline: a LineRenderer through its points, closed back to the
/// first one when there are three or more. Points is the owning ElectronicFenceSystem's list, so
/// Draw always follows the points where the gizmo has moved them.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class ElectronicFenceDrawer : MonoBehaviour
{
    [HideInInspector]
    public List<GameObject> Points = new List<GameObject>();
    public float LineWidth = 0.05f;
    public float HighlightLineWidth = 0.12f;
    /// <summary>
    /// Set for the fence being edited, which is drawn with HighlightLineWidth.
    /// </summary>
    [HideInInspector]
    public bool Highlight;

    private LineRenderer Line;

    /// <summary>
    /// Rebuilds the line from the points' current positions.
    /// </summary>
    public void Draw()
    {
        if (Line == null)
        {
            Line = GetComponent<LineRenderer>();
            Line.useWorldSpace = true;
        }
        Line.startWidth = Line.endWidth = Highlight ? HighlightLineWidth : LineWidth;

        int n = Points.Count;
        Line.positionCount = n > 2 ? n + 1 : n;
        for (int i = 0; i < Line.positionCount; i++)
        {
            Line.SetPosition(i, Points[i % n].transform.position);
        }
    }
}
