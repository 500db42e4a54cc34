using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// One electronic fence: a closed polygon of point objects with a line drawn through them
/// (ElectronicFenceDrawer), a wall per side, a laser frame along the top of the walls, an index
/// text at each point and an info text (the fence's shown name) above its centre.
/// Hierarchy, which Global.OnChangeSelectObject relies on: this object is named
/// ElectronicFenceName and holds "Points", whose children are the point objects tagged
/// "ElectronicFenceSelectedObjects" (so a point's parent.parent is the fence).
/// Built by ElectronicFenceGenerator; moved through the RTEditor gizmo events in Global.
/// </summary>
public class ElectronicFenceSystem : MonoBehaviour
{
    public const string PointTag = "ElectronicFenceSelectedObjects";

    /// <summary>
    /// The fence's object name, unique in the scene; the shown name is ElectronicFenceInfo.text.
    /// </summary>
    public string ElectronicFenceName;
    /// <summary>
    /// EFID of the web platform's record, sent back unchanged.
    /// </summary>
    public int ElectronicFenceID;
    public TextMeshPro ElectronicFenceInfo;
    public ElectronicFenceDrawer ElectronicFenceDrawer;
    public LineRenderer LaserFrame;
    public List<GameObject> Points = new List<GameObject>();
    public List<TextMeshPro> PointTexts = new List<TextMeshPro>();
    public List<Transform> Walls = new List<Transform>();

    public float WallHeight = 2f;
    public float WallThickness = 0.05f;
    /// <summary>
    /// Height of the point and info texts above the point / the top of the walls.
    /// </summary>
    public float TextOffset = 0.3f;

    private Transform PointsRoot;
    private Transform PointTextsRoot;
    private Transform WallsRoot;

    /// <summary>
    /// Creates the parts of a fence named Name, shown as ShownName, through Positions (in order),
    /// and draws it.
    /// </summary>
    public void Build(string Name, string ShownName, int ID, List<Vector3> Positions, float Height, float Thickness)
    {
        gameObject.name = ElectronicFenceName = Name;
        ElectronicFenceID = ID;
        WallHeight = Height;
        WallThickness = Thickness;

        PointsRoot = NewChild("Points", transform).transform;
        PointTextsRoot = NewChild("PointTexts", transform).transform;
        WallsRoot = NewChild("Walls", transform).transform;

        for (int i = 0; i < Positions.Count; i++)
        {
            GameObject point = NewChild("Point_" + i, PointsRoot);
            point.tag = PointTag;
            point.transform.position = Positions[i];
            Points.Add(point);

            TextMeshPro pointText = NewChild("PointText_" + i, PointTextsRoot).AddComponent<TextMeshPro>();
            pointText.text = i.ToString();
            PointTexts.Add(pointText);
        }

        ElectronicFenceInfo = NewChild("Info", transform).AddComponent<TextMeshPro>();
        ElectronicFenceInfo.text = ShownName;

        ElectronicFenceDrawer = NewChild("Line", transform).AddComponent<ElectronicFenceDrawer>();
        ElectronicFenceDrawer.Points = Points;

        LaserFrame = NewChild("LaserFrame", transform).AddComponent<LineRenderer>();
        LaserFrame.useWorldSpace = true;
        LaserFrame.startWidth = LaserFrame.endWidth = ElectronicFenceDrawer.LineWidth;

        ElectronicFenceDrawer.Draw();
        UpdateLaserFrame();
        UpdateWallTransform();
        UpdatePointTextAndInfoPosition();
    }

    /// <summary>
    /// Lays the laser frame along the top of the walls: the points raised by WallHeight, closed
    /// back to the first one.
    /// </summary>
    public void UpdateLaserFrame()
    {
        int n = Points.Count;
        LaserFrame.positionCount = n > 2 ? n + 1 : n;
        for (int i = 0; i < LaserFrame.positionCount; i++)
        {
            LaserFrame.SetPosition(i, Points[i % n].transform.position + Vector3.up * WallHeight);
        }
    }

    /// <summary>
    /// Puts one wall on each side (i to i+1, the last one closing to the first): centred on the
    /// side, half the height up, facing along it, scaled to thickness x height x side length.
    /// Two points make one wall, fewer none.
    /// </summary>
    public void UpdateWallTransform()
    {
        int n = Points.Count;
        int sides = n > 2 ? n : (n == 2 ? 1 : 0);
        while (Walls.Count < sides)
        {
            Walls.Add(NewChild("Wall_" + Walls.Count, WallsRoot).transform);
        }
        while (Walls.Count > sides)
        {
            Destroy(Walls[Walls.Count - 1].gameObject);
            Walls.RemoveAt(Walls.Count - 1);
        }

        for (int i = 0; i < sides; i++)
        {
            Vector3 a = Points[i].transform.position;
            Vector3 b = Points[(i + 1) % n].transform.position;
            Vector3 side = b - a;
            Walls[i].position = (a + b) / 2 + Vector3.up * (WallHeight / 2);
            if (side.sqrMagnitude > 0)
            {
                Walls[i].rotation = Quaternion.LookRotation(side);
            }
            Walls[i].localScale = new Vector3(WallThickness, WallHeight, side.magnitude);
        }
    }

    /// <summary>
    /// Puts each point's index text above its point and the info text above the centre of the
    /// points, over the walls.
    /// </summary>
    public void UpdatePointTextAndInfoPosition()
    {
        Vector3 center = Vector3.zero;
        for (int i = 0; i < Points.Count; i++)
        {
            Vector3 p = Points[i].transform.position;
            PointTexts[i].transform.position = p + Vector3.up * TextOffset;
            center += p;
        }
        if (Points.Count > 0)
        {
            center /= Points.Count;
        }
        ElectronicFenceInfo.transform.position = center + Vector3.up * (WallHeight + TextOffset);
    }

    /// <summary>
    /// Marks the fence as the one being edited (a wider line) or not, and redraws it.
    /// </summary>
    public void SetEditing(bool Editing)
    {
        ElectronicFenceDrawer.Highlight = Editing;
        ElectronicFenceDrawer.Draw();
    }

    private static GameObject NewChild(string Name, Transform Parent)
    {
        GameObject child = new GameObject(Name);
        child.transform.SetParent(Parent, false);
        return child;
    }
}
