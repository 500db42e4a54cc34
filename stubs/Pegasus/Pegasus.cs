// Stand-in for the Pegasus asset (camera flythroughs): a PegasusManager holds its POIs (GameObjects
// with PegasusPoi) and, during a flythrough, moves its target (the main camera by default) along
// them in Update at the POIs' speeds, looking at their look-at points; PegasusCapture records the
// target's poses into a PegasusPath (key P), which makes a manager from its points. The path runs
// in straight segments between POIs. The asset is not on this machine.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pegasus
{
    public static class PegasusConstants
    {
        public enum FlythroughType { SingleShot, Looped }
        public enum FlythroughEndAction { StopFlythrough, PlayNextPegasus }
        public enum FlythroughState { Stopped, Started }
        /// <summary>Default: the manager's speed (SetSpeed); Custom: the POI's own m_startSpeed.</summary>
        public enum SpeedType { Default, Custom }
        /// <summary>Path: look along the path; Target: look at the POI's m_lookatLocation.</summary>
        public enum LookatType { Path, Target }
        public enum HeightCheckType { None }
    }

    public class PegasusPoi : MonoBehaviour
    {
        public PegasusManager m_manager;
        public int m_segmentIndex;
        public PegasusPoi m_prevPoi, m_nextPoi;
        public PegasusConstants.SpeedType m_startSpeedType = PegasusConstants.SpeedType.Default;
        public float m_startSpeed = 8f;
        public PegasusConstants.LookatType m_lookatType = PegasusConstants.LookatType.Path;
        public Vector3 m_lookatLocation;
        public float m_lookAtAngle, m_lookAtDistance = 10f, m_lookAtHeight;
        /// <summary>Distance along the path where this POI lies, and the length of its segment to the next POI.</summary>
        public float m_startDistance, m_segmentDistance;
    }

    public class PegasusManager : MonoBehaviour
    {
        public List<PegasusPoi> m_poiList = new List<PegasusPoi>();
        public GameObject m_target;
        public bool m_autoStartAtRuntime = true;
        public PegasusConstants.FlythroughType m_flythroughType = PegasusConstants.FlythroughType.SingleShot;
        public PegasusConstants.FlythroughEndAction m_flythroughEndAction = PegasusConstants.FlythroughEndAction.StopFlythrough;
        public PegasusConstants.FlythroughState m_currentState = PegasusConstants.FlythroughState.Stopped;
        public PegasusManager m_nextPegasus;
        public PegasusConstants.HeightCheckType m_heightCheckType = PegasusConstants.HeightCheckType.None;
        public float m_minHeightAboveTerrain;
        /// <summary>
        /// The height check, auto-roll limits and damping values are stored but never read in this
        /// stub, so the target follows the path exactly, with no roll, smoothing or terrain
        /// clearance, unlike the Pegasus asset, which applies them.
        /// </summary>
        public float m_autoRollMaxSpeed = 8f, m_autoRollMaxAngle = 15f;
        public float m_rotationDamping, m_positionDamping;
        /// <summary>Speed (units per second) of the POIs whose speed type is Default.</summary>
        public float m_speed = 8f;
        public float m_totalDistance, m_totalDistanceTravelled;
        public PegasusPoi m_currentPoi;

        void Start()
        {
            if (m_autoStartAtRuntime) StartFlythrough(true);
        }

        internal static GameObject MainCamera() => Camera.main != null ? Camera.main.gameObject : null;
        public void SetDefaults()
        {
            if (m_target == null) m_target = MainCamera();
            m_flythroughType = PegasusConstants.FlythroughType.SingleShot;
            m_flythroughEndAction = PegasusConstants.FlythroughEndAction.StopFlythrough;
            m_speed = 8f;
        }
        public void SetSpeed(float speed) => m_speed = speed;

        /// <summary>Links the POIs in list order and measures the path.</summary>
        public void InitialiseFlythrough()
        {
            if (m_target == null) m_target = MainCamera();
            m_poiList.RemoveAll(p => p == null);
            m_totalDistance = 0f;
            for (int i = 0; i < m_poiList.Count; i++)
            {
                PegasusPoi p = m_poiList[i];
                p.m_manager = this;
                p.m_segmentIndex = i;
                p.m_prevPoi = i > 0 ? m_poiList[i - 1] : null;
                p.m_nextPoi = i < m_poiList.Count - 1 ? m_poiList[i + 1] : null;
                p.m_startDistance = m_totalDistance;
                p.m_segmentDistance = p.m_nextPoi != null ? Vector3.Distance(p.transform.position, p.m_nextPoi.transform.position) : 0f;
                m_totalDistance += p.m_segmentDistance;
            }
            m_totalDistanceTravelled = Mathf.Clamp(m_totalDistanceTravelled, 0f, m_totalDistance);
        }

        public void StartFlythrough(bool fromStart = false)
        {
            InitialiseFlythrough();
            if (m_poiList.Count == 0) return;
            if (fromStart || m_totalDistanceTravelled >= m_totalDistance) m_totalDistanceTravelled = 0f;
            m_currentState = PegasusConstants.FlythroughState.Started;
            MoveTargetToDistance(m_totalDistanceTravelled);
        }
        public void StopFlythrough() => m_currentState = PegasusConstants.FlythroughState.Stopped;

        void Update()
        {
            if (m_currentState != PegasusConstants.FlythroughState.Started || m_poiList.Count == 0) return;
            PegasusPoi poi = PoiAt(m_totalDistanceTravelled);
            float speed = poi.m_startSpeedType == PegasusConstants.SpeedType.Custom ? poi.m_startSpeed : m_speed;
            m_totalDistanceTravelled += Mathf.Max(speed, 0.01f) * Time.deltaTime;
            if (m_totalDistanceTravelled >= m_totalDistance)
            {
                if (m_flythroughType == PegasusConstants.FlythroughType.Looped && m_totalDistance > 0f)
                    m_totalDistanceTravelled %= m_totalDistance;
                else
                {
                    m_totalDistanceTravelled = m_totalDistance;
                    MoveTargetToDistance(m_totalDistance);
                    StopFlythrough();
                    if (m_flythroughEndAction == PegasusConstants.FlythroughEndAction.PlayNextPegasus && m_nextPegasus != null)
                        m_nextPegasus.StartFlythrough(true);
                    return;
                }
            }
            MoveTargetToDistance(m_totalDistanceTravelled);
        }

        public void SelectPoi(PegasusPoi poi) => m_currentPoi = poi;
        public PegasusPoi GetPrevPOI(PegasusPoi poi, bool wrap)
        {
            int i = m_poiList.IndexOf(poi);
            if (i > 0) return m_poiList[i - 1];
            return wrap && m_poiList.Count > 0 ? m_poiList[m_poiList.Count - 1] : null;
        }

        public void MoveTargetToPoi(PegasusPoi poi)
        {
            if (poi == null) return;
            InitialiseFlythrough();
            m_totalDistanceTravelled = poi.m_startDistance;
            MoveTargetToDistance(m_totalDistanceTravelled);
        }
        /// <summary>Moves the target to a fraction (0..1) of the path.</summary>
        public void MoveTargetTo(float percent)
        {
            InitialiseFlythrough();
            m_totalDistanceTravelled = Mathf.Clamp01(percent) * m_totalDistance;
            MoveTargetToDistance(m_totalDistanceTravelled);
        }
        public void StepTargetForward(float distance) { InitialiseFlythrough(); m_totalDistanceTravelled = Mathf.Min(m_totalDistanceTravelled + distance, m_totalDistance); MoveTargetToDistance(m_totalDistanceTravelled); }
        public void StepTargetBackward(float distance) { InitialiseFlythrough(); m_totalDistanceTravelled = Mathf.Max(m_totalDistanceTravelled - distance, 0f); MoveTargetToDistance(m_totalDistanceTravelled); }

        /// <summary>The pose at a fraction (0..1) of the path, without moving the target.</summary>
        public void MoveTipTo(ref Vector3 position, ref Quaternion rotation, float percent)
        {
            InitialiseFlythrough();
            if (m_poiList.Count == 0) return;
            PoseAt(Mathf.Clamp01(percent) * m_totalDistance, out position, out rotation);
        }

        void MoveTargetToDistance(float distance)
        {
            if (m_target == null || m_poiList.Count == 0) return;
            PoseAt(distance, out Vector3 p, out Quaternion r);
            m_target.transform.SetPositionAndRotation(p, r);
        }
        PegasusPoi PoiAt(float distance)
        {
            for (int i = m_poiList.Count - 1; i >= 0; i--) if (distance >= m_poiList[i].m_startDistance && m_poiList[i].m_segmentDistance > 0f) return m_poiList[i];
            return m_poiList[0];
        }
        /// <summary>
        /// Position is a straight linear blend between consecutive POIs here, with a corner at each
        /// POI, whereas the Pegasus asset moves the target along a smooth curve through them.
        /// </summary>
        void PoseAt(float distance, out Vector3 position, out Quaternion rotation)
        {
            PegasusPoi a = PoiAt(distance), b = a.m_nextPoi ?? a;
            float t = a.m_segmentDistance > 0f ? (distance - a.m_startDistance) / a.m_segmentDistance : 0f;
            position = Vector3.Lerp(a.transform.position, b.transform.position, t);
            Vector3 dir = b.transform.position - a.transform.position;
            if (a.m_lookatType == PegasusConstants.LookatType.Target)
            {
                Vector3 look = b.m_lookatType == PegasusConstants.LookatType.Target ? Vector3.Lerp(a.m_lookatLocation, b.m_lookatLocation, t) : a.m_lookatLocation;
                dir = look - position;
            }
            rotation = dir.sqrMagnitude > 1e-8f ? Quaternion.LookRotation(dir) : (m_target != null ? m_target.transform.rotation : Quaternion.identity);
        }
    }

    /// <summary>Poses recorded for a new flythrough.</summary>
    public class PegasusPath
    {
        [Serializable]
        public class PegasusPoint
        {
            public Vector3 m_location;
            public Vector3 m_rotationEuler;
            public PegasusPoint(Vector3 location, Vector3 rotationEuler) { m_location = location; m_rotationEuler = rotationEuler; }
        }

        public List<PegasusPoint> m_path = new List<PegasusPoint>();
        public static PegasusPath CreatePegasusPath() => new PegasusPath();
        public void AddPoint(Transform pose) => m_path.Add(new PegasusPoint(pose.position, pose.eulerAngles));
        public void ClearPath() => m_path.Clear();

        /// <summary>A manager with one POI per recorded point, looking where the pose looked; null without points.</summary>
        public PegasusManager CreatePegasusFromPath()
        {
            if (m_path.Count == 0) return null;
            var manager = new GameObject("Pegasus Manager").AddComponent<PegasusManager>();
            manager.SetDefaults();
            for (int i = 0; i < m_path.Count; i++)
            {
                var poi = new GameObject("POI " + i).AddComponent<PegasusPoi>();
                poi.transform.SetParent(manager.transform);
                poi.transform.position = m_path[i].m_location;
                poi.m_lookatType = PegasusConstants.LookatType.Target;
                poi.m_lookatLocation = m_path[i].m_location + Quaternion.Euler(m_path[i].m_rotationEuler) * Vector3.forward * poi.m_lookAtDistance;
                manager.m_poiList.Add(poi);
            }
            manager.InitialiseFlythrough();
            return manager;
        }
    }

    /// <summary>Records the target's pose (the main camera by default) into m_path on each press of the capture key.</summary>
    public class PegasusCapture : MonoBehaviour
    {
        public PegasusPath m_path = PegasusPath.CreatePegasusPath();
        public GameObject m_target;
        public KeyCode m_keyCodeCapture = KeyCode.P;

        void Update()
        {
            if (!Input.GetKeyDown(m_keyCodeCapture)) return;
            if (m_target == null) m_target = PegasusManager.MainCamera();
            if (m_target != null) m_path.AddPoint(m_target.transform);
        }
    }
}
