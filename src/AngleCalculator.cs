/*
 * Each frame, treats pointA and pointB positions as directions from the world origin and, while
 * their angle stays within maxAngle, stores their angles projected onto the XZ plane (horizontal)
 * and YZ plane (vertical).
 */
using UnityEngine;

public class AngleCalculator : MonoBehaviour
{

    public Transform pointA;
    public Transform pointB;

    public float horizontalAngle;
    public float verticalAngle;

    public float maxAngle = 90f; // Maximum angle for calculation

    public bool Out;
    private void Update()
    {
        // Check if angle exceeds the limit
        if (Vector3.Angle(pointB.position, pointA.position) > maxAngle)
        {
            // Out flags the limit case, and both angle fields keep their previous values.
            Out = true;
            Debug.Log("Angle exceeds the limit. Calculation stopped.");
            return;
        }
        Out = false;
        // Perform angle calculation
        horizontalAngle = CalculateAngle(pointA.position, pointB.position,true);
        verticalAngle = CalculateAngle(pointA.position, pointB.position,false);
    }

    /// <summary>
    /// Zeroes y for horizontal or x for vertical, then measures a 0 to 180 degree angle, so (1,0,1)
    /// and (0,0,1) give 45 horizontally.
    /// </summary>
    private float CalculateAngle(Vector3 vector1, Vector3 vector2,bool IsHorizontal)
    {
        // Calculate the angle between two vectors
        return Vector3.Angle(new Vector3(IsHorizontal?vector2.x:0, IsHorizontal ? 0 : vector2.y, vector2.z), new Vector3(IsHorizontal ? vector1.x : 0, IsHorizontal ? 0 : vector1.y, vector1.z));
    }
}
