/*
 * Serializable value types that only hold data and do no checks of their own: Range is a min/max
 * pair, PlaneArea is a center transform with a width and length, and AlignTarget is a center, an
 * angle pair and a distance, each with its own Range.
 */
using UnityEngine;

    [System.Serializable]
    public struct Range {
        public float min;
        public float max;
        public Range(float min, float max) {
            this.min = min;
            this.max = max;
       }
    }

    [System.Serializable]
    public struct PlaneArea {
        public Transform center;
        public float width;
        public float length;
        public PlaneArea(Transform center, float width, float length){
            this.center = center;
            this.width = width;
            this.length = length;
        }

    }

    [System.Serializable]
    public struct AlignTarget {
        public Transform center;
        public Vector2 angles;
        public float distance;
        /// <summary>
        /// Nothing here forces min &lt;= max, or keeps angles and distance inside these ranges; the
        /// constructors copy every argument as given.
        /// </summary>
        public Range angleRange;
        public Range distanceRange;
        public AlignTarget(Transform center, Vector2 angles, float distance, Range angleRange, Range distanceRange) {
            this.center = center;
            this.angles = angles;
            this.distance = distance;
            this.angleRange = angleRange;
            this.distanceRange = distanceRange;
        }
    }
