/*
 * Serializable value type holding a mouse button index plus pointer and wheel sensitivity values;
 * it only stores them, without validation.
 */
using UnityEngine;

[System.Serializable]
public struct MouseSettings {
    public int mouseButtonID;
    public float pointerSensitivity;
    public float wheelSensitivity;

    public MouseSettings(int mouseButtonID, float pointerSensitivity, float wheelSensitivity) {
        this.mouseButtonID = mouseButtonID;
        this.pointerSensitivity = pointerSensitivity;
        this.wheelSensitivity = wheelSensitivity;
    }

}
