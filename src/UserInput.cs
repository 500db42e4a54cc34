/*
 * Free-fly camera control run every frame. Holding the right mouse button turns the view, the
 * movement axes move along the object's own forward and right, Q and E move along its up, and End
 * toggles cursor lock. Every step is scaled by Time.deltaTime, so speeds are in units per second.
 */
using UnityEngine;
using Draverix;

public class UserInput : MonoBehaviour
{
    public float cameraSensitivity = 90;
    public float climbSpeed = 4;
    public float normalMoveSpeed = 10;
    public float slowMoveFactor = 0.25f;
    public float fastMoveFactor = 3;

    /// <summary>
    /// Accumulated yaw and pitch in degrees; the rotation is rebuilt from them each frame instead
    /// of being added to.
    /// </summary>
    private float rotationX = 0.0f;
    private float rotationY = 0.0f;
    private float startX = 0.0f;
    private float startY = 0.0f;

    void Start()
    {
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(1))
        {
            startX = Input.GetAxis("Mouse X");
            startY = Input.GetAxis("Mouse Y");
        }

        if (Input.GetMouseButton(1))
        {
            // With sensitivity 90, a Mouse X value of 2 and a 0.02 s frame, yaw grows by 3.6
            // degrees.
            rotationX = rotationX + Input.GetAxis("Mouse X") * cameraSensitivity * Time.deltaTime;
            rotationY = rotationY + Input.GetAxis("Mouse Y") * cameraSensitivity * Time.deltaTime;
            // Pitch is kept within ±90 degrees, so the view cannot tip past straight up or down.
            rotationY = Mathf.Clamp(rotationY, -90f, 90f);
            startX = Input.GetAxis("Mouse X");
            startY = Input.GetAxis("Mouse Y");
            // Yaw about world up is set first, and pitch about the left axis is multiplied after
            // it, so pitch tilts around the already-turned view.
            transform.localRotation = Quaternion.AngleAxis(rotationX, Vector3.up);
            transform.localRotation *= Quaternion.AngleAxis(rotationY, Vector3.left);
        }

        // Shift is checked before Control, so holding both gives the fast speed: 10 × 3 = 30 units
        // per second, against 2.5 with Control alone and 10 with neither.
        if (Input.GetKey(KeyCode.LeftShift) || (Input.GetKey(KeyCode.RightShift)))
        {
            transform.position += transform.forward * (normalMoveSpeed * fastMoveFactor) * Input.GetAxis("Vertical") * Time.deltaTime;
            transform.position += transform.right * (normalMoveSpeed * fastMoveFactor) * Input.GetAxis("Horizontal") * Time.deltaTime;
        }
        else if (Input.GetKey(KeyCode.LeftControl) || (Input.GetKey(KeyCode.RightControl)))
        {
            transform.position += transform.forward * (normalMoveSpeed * slowMoveFactor) * Input.GetAxis("Vertical") * Time.deltaTime;
            transform.position += transform.right * (normalMoveSpeed * slowMoveFactor) * Input.GetAxis("Horizontal") * Time.deltaTime;
        }
        else
        {
            transform.position += transform.forward * normalMoveSpeed * Input.GetAxis("Vertical") * Time.deltaTime;
            transform.position += transform.right * normalMoveSpeed * Input.GetAxis("Horizontal") * Time.deltaTime;
        }

        if (Input.GetKey(KeyCode.Q))
        {
            transform.position += transform.up * climbSpeed * Time.deltaTime;
        }

        if (Input.GetKey(KeyCode.E))
        {
            transform.position -= transform.up * climbSpeed * Time.deltaTime;
        }

        if (Input.GetKeyDown(KeyCode.End))
        {
            Screen.lockCursor = Screen.lockCursor == false ? true : false;
        }
    }

    void On1GUI()
    {
        // Draws a box with one button that locks or unlocks the cursor, the same state that End
        // toggles.
        GUI.BeginGroup(new Rect(10, 10, 400, 200));
        GUI.Box(new Rect(0, 0, 200, 200), "");
        //--------------------------------------------
        //	Lock Mouse UI
        //--------------------------------------------
        if (Screen.lockCursor)
        {
            if (GUI.Button(new Rect(10, 70, 50, 30), "Unlock"))
            {
                Screen.lockCursor = false;
            }
        }
        else
        {
            if (GUI.Button(new Rect(10, 70, 50, 30), "Lock"))
            {
                Screen.lockCursor = true;
            }
        }

        GUI.EndGroup();
    }
}
