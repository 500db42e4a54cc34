/*
 * Provides a standalone implicit-Euler spring step, a world-bounds lookup for a GameObject, and
 * Springs, a serializable settings object that picks one of three tracking modes. In each
 * UpdateSpring overload, Springs hands its tuning values and the frame's Time.deltaTime to the
 * matching Track method of a spring the caller passes by reference. Springs stores only settings,
 * so one instance can drive many springs, and each spring should be advanced once per frame.
 * Spring stands apart and updates a position and velocity in place.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using System;

namespace Seldario.Utils
{
    public class GameObjectUtils
    {
        /// <summary>
        /// Advances a damped spring toward xt by one step h using backward Euler, solving x' = x +
        /// h v' and v' = v + h(-2 zeta omega v' - omega squared (x' - xt)) by Cramer's rule, which
        /// stays stable even for large steps.
        /// </summary>
        public float Spring(ref float x, ref float v, float xt, float zeta, float omega, float h)
        {
            float f = 1.0f + 2.0f * h * zeta * omega;
            float oo = omega * omega;
            float hoo = h * oo;
            float hhoo = h * hoo;
            // Worked example: x=0, v=0, xt=1, zeta=1, omega=10, h=0.1 gives f=3, hhoo=1 and
            // detInv=0.25, so x becomes 0.25 and v becomes 2.5.
            float detInv = 1.0f / (f + hhoo);
            float detX = f * x + h * v + hhoo * xt;
            float detV = v + hoo * (xt - x);
            // Both values are written back through ref, so the caller keeps the new state for the
            // next step.
            x = detX * detInv;
            v = detV * detInv;
            return x;
        }

        /// <summary>
        /// Returns the world-space bounds of the object's own Renderer if it has one, otherwise
        /// those of the first Collider found on it or its children; with neither, it returns a
        /// zero-size Bounds at the origin.
        /// </summary>
        public static Bounds GetObject3DRect(GameObject obj)
        {
            var rect = obj.GetComponent<RectTransform>();
            var rnd = obj.GetComponent<Renderer>();
            var coll = obj.GetComponentInChildren<Collider>();
            Bounds b = new Bounds();
            if (rnd != null)
                b = rnd.bounds;
            else if (coll != null)
                b = coll.bounds;
            return b;
        }
    }
    /// <summary>
    /// Contains a set of damping functions to apply easing to transform parameters.
    /// </summary>
    [Serializable]
    public class Springs
    {
        /// <summary>
        /// Selects which Track method UpdateSpring calls, and so which of the tuning fields below
        /// are read.
        /// </summary>
        public enum ParameterMode
        {
            Exponential,
            OscillationByHalfLife,
            OscillationByDampingRatio,
        }

        public ParameterMode type;
	    
        /// <summary>
        /// Range attributes only limit the inspector sliders; values set from code are not clamped.
        /// </summary>
        [UnityEngine.Range(0, 5)] 
        public float halfLife = 0.1f;
	    
        [UnityEngine.Range(0, 100)] 
        public float frequency = 8.0f;
	    
        [UnityEngine.Range(0, 100)] 
        public float angularFrequency = 8.0f;
	    
        [UnityEngine.Range(0f, 1f)]
        public float ratio = 1;
        /// <summary>
        /// Advances the caller's spring one frame toward target using Time.deltaTime; if type holds
        /// a value outside the enum, target is returned unchanged and the spring is not touched.
        /// </summary>
        public float UpdateSpring(ref FloatSpring spring, float target)
        {
            float val = target;
            switch (this.type)
            {
                case ParameterMode.Exponential:
                    // Exponential reads only halfLife; the oscillating modes read frequency with
                    // halfLife, or angularFrequency with ratio.
                    val = spring.TrackExponential(target,
                        this.halfLife, Time.deltaTime);
                    break;
                case ParameterMode.OscillationByHalfLife:
                    val = spring.TrackHalfLife(target,
                        this.frequency, this.halfLife, Time.deltaTime);
                    break;
                case ParameterMode.OscillationByDampingRatio:
                    val = spring.TrackDampingRatio(target,
                        angularFrequency, this.ratio, Time.deltaTime);
                    break;
            }

            return val;
        }
        public Vector2 UpdateSpring(ref Vector2Spring spring, Vector2 target)
        {
            Vector2 val = target;
            switch (this.type)
            {
                case ParameterMode.Exponential:
                    val = spring.TrackExponential(target,
                        this.halfLife, Time.deltaTime);
                    break;
                case ParameterMode.OscillationByHalfLife:
                    val = spring.TrackHalfLife(target,
                        this.frequency, this.halfLife, Time.deltaTime);
                    break;
                case ParameterMode.OscillationByDampingRatio:
                    val = spring.TrackDampingRatio(target,
                        angularFrequency, this.ratio, Time.deltaTime);
                    break;
            }

            return val;
        }
        public Vector3 UpdateSpring(ref Vector3Spring spring,Vector3 target)
        {
            Vector3 val = target;
            switch (this.type)
            {
                case ParameterMode.Exponential:
                    val = spring.TrackExponential(target,
                        this.halfLife, Time.deltaTime);
                    break;
                case ParameterMode.OscillationByHalfLife:
                    val = spring.TrackHalfLife(target,
                        this.frequency, this.halfLife, Time.deltaTime);
                    break;
                case ParameterMode.OscillationByDampingRatio:
                    val = spring.TrackDampingRatio(target,
                        angularFrequency, this.ratio,Time.deltaTime);
                    break;
            }

            return val;
        }
        public Vector4 UpdateSpring(ref Vector4Spring spring, Vector4 target)
        {
            Vector4 val = target;
            switch (this.type)
            {
                case ParameterMode.Exponential:
                    val = spring.TrackExponential(target,
                        this.halfLife, Time.deltaTime);
                    break;
                case ParameterMode.OscillationByHalfLife:
                    val = spring.TrackHalfLife(target,
                        this.frequency, this.halfLife, Time.deltaTime);
                    break;
                case ParameterMode.OscillationByDampingRatio:
                    val = spring.TrackDampingRatio(target,
                        angularFrequency, this.ratio, Time.deltaTime);
                    break;
            }

            return val;
        }
        /// <summary>
        /// The Quaternion variant uses the same three modes and the same fields.
        /// </summary>
        public Quaternion UpdateSpring(ref QuaternionSpring spring, Quaternion target)
        {
            Quaternion val = target;
            switch (this.type)
            {
                case ParameterMode.Exponential:
                    val = spring.TrackExponential(target,
                        this.halfLife, Time.deltaTime);
                    break;
                case ParameterMode.OscillationByHalfLife:
                    val = spring.TrackHalfLife(target,
                        this.frequency, this.halfLife, Time.deltaTime);
                    break;
                case ParameterMode.OscillationByDampingRatio:
                    val = spring.TrackDampingRatio(target,
                        angularFrequency, this.ratio, Time.deltaTime);
                    break;
            }

            return val;
        }
    }
}
