namespace RTEditor
{
    /// <summary>
    /// Convenience class that allows the user to group all SNAP-related settings related
    /// to the rotation gizmo. These settings control how snapping works during
    /// rotation operations.
    /// </summary>
    [System.Serializable]
    public class RotationGizmoSnapSettings
    {
        /// <summary>
        /// This property is used to get/set the step used to perform SNAP during 
        /// rotation operations (in degrees).
        /// </summary>
        public float StepValueInDegrees
        {
            get 
            {
                // Reads the serialized field directly, so a value edited in the Inspector or file
                // below 0.1 is returned unclamped.
                return _stepValueInDegrees;
            }
            set 
            {
                // Clamps instead of rejecting, so a zero, negative or tiny step becomes 0.1
                // degrees and snapping never divides by zero. For example, setting -5 stores 0.1.
                _stepValueInDegrees = UnityEngine.Mathf.Max(MinStepValue, value);
            }
        }

        /// <summary>
        /// This property represents the minimum step that can be applied to rotation operations when
        /// SNAP is enabled (usually 0.1f).
        /// </summary>
        public static float MinStepValue 
        {
            // Declared as a property rather than a field so it stays read-only and is shared by
            // all instances.
            get { return 0.1f; }
        }

        // This member is used to hold the step used to perform SNAP during rotation operation (in degrees).
        // The step determines the granularity of snap, a higher value means that we snap at larger angles while a
        // lower value means that we snap at smaller angles.
        [UnityEngine.SerializeField] private float _stepValueInDegrees = 15.0f;
    }
}
