/*
 * BBoxMsg holds one box's position, moving direction, Euler angles, point arrays and flags, and
 * BoxPoint numbers a box's center as 0 and eight named corners 1–8, with the front four first.
 */
using UnityEngine;

public struct BBoxMsg
{
    public int boxId;
    public int pointCount;
    public Vector3 bboxPos;
    public Vector3 bboxMovingDirect;
    public Vector3 bboxEulerAngle;
    public Vector3[] pointsPos;
    public Color[] colors;
    public UnityEngine.Vector2[] uvs;
    public int[] pointIds;
    public int[] reflence;
    public bool compared;
    public bool needUpdate;
    public GameObject carParent;
    public Color boxColor;
    public float limitDistance;

}

public enum BoxPoint
{
    Center = 0,
    FrontTopLeft = 1,
    FrontTopRight = 2,
    FrontBottomRight = 3,
    FrontBottomLeft = 4,
    BackTopLeft = 5,
    BackTopRight = 6,
    BackBottomRight = 7,
    BackBottomLeft = 8,
}
