/*
 * Moves its object along three animation curves placed in a frame aimed at a target. Init records
 * the start position and builds a matrix that turns one axis toward the target and scales by the
 * distance, so a curve value of 1 on that axis lands on the target. Play returns the object to the
 * start and replays from time zero. Update advances the time and, while playing, positions the
 * object until m_time is passed. GetValue samples the same mapping without moving anything. Init
 * must run before Play, since Play jumps to m_start.
 */
using UnityEngine;

namespace AlteZo
{
    [DisallowMultipleComponent]
    public class SimpleCurve : MonoBehaviour
    {
        /// <summary>
        /// Scratch vector shared by every instance; each use fills all three components before
        /// reading them.
        /// </summary>
        static Vector3 vec;

        public bool EnableX = true;
        public bool EnableY = true;
        public bool EnableZ = true;
        public AnimationCurve XCurve;
        public AnimationCurve YCurve;
        public AnimationCurve ZCurve;
        /// <summary>
        /// Duration in seconds; the last position set can lie up to one frame past it.
        /// </summary>
        public float m_time;
        public Vector3 m_target;

        /// <summary>
        /// Not serialized, so it stays all zeros until Init, and every point then maps to m_start.
        /// </summary>
        [System.NonSerialized]
        public Matrix4x4 matrix;
        Vector3 m_start;
        float totalTime;
        bool playing;


        void OnEnable()
        {
            playing = false;
        }

        void Update()
        {
            // Time keeps accumulating while idle; Init and Play zero it.
            totalTime += Time.deltaTime;
            _TweenFun();
        }

        void _TweenFun()
        {
            if (playing)
            {
                vec.x = EnableX ? XCurve.Evaluate(totalTime) : 0f;
                vec.y = EnableY ? YCurve.Evaluate(totalTime) : 0f;
                vec.z = EnableZ ? ZCurve.Evaluate(totalTime) : 0f;
                transform.position = matrix.MultiplyPoint3x4(vec) + m_start;
                if (totalTime > m_time)
                {
                    playing = false;
                }
            }
        }

        void OnDisable()
        {
            playing = false;
        }

        public void Play()
        {
            Reset();
            totalTime = 0f;
            playing = true;
        }

        public void Reset()
        {
            playing = false;
            // Clearing the trail stops the jump back to the start from drawing a streak.
            transform.position = m_start;
            TrailRenderer trail = GetComponent<TrailRenderer>();
            if (trail != null)
            {
                trail.Clear();
            }
        }

        public void Init(Vector3 target)
        {
            totalTime = 0f;
            m_target = target;
            m_start = transform.position;
            // The curve axis that points at the target is Y when Y is enabled, otherwise X when X
            // is enabled, otherwise Z. Example: start (0,0,0), target (0,0,10), Y enabled: up is
            // turned to forward and scaled by 10, so a Y value of 1 maps to (0,0,10). If the
            // target equals the start, the scale is 0 and every point maps to the start.
            if (!EnableY)
            {
                if (!EnableX)
                {
                    matrix = Matrix4x4.Rotate(Quaternion.FromToRotation(Vector3.forward, m_target - transform.position)) * Matrix4x4.Scale((m_target - transform.position).magnitude * Vector3.one);
                }
                else
                {
                    matrix = Matrix4x4.Rotate(Quaternion.FromToRotation(Vector3.right, m_target - transform.position)) * Matrix4x4.Scale((m_target - transform.position).magnitude * Vector3.one);
                }
            }
            else
            {
                matrix = Matrix4x4.Rotate(Quaternion.FromToRotation(Vector3.up, m_target - transform.position)) * Matrix4x4.Scale((m_target - transform.position).magnitude * Vector3.one);
            }
        }

        /// <summary>
        /// The position the curves give at time (seconds since Init or Play), as Play moves the object.
        /// </summary>
        public Vector3 GetValue(float time)
        {
            // Uses the same mapping as _TweenFun, but does not check playing or m_time, so any
            // time can be sampled.
            vec.x = EnableX ? XCurve.Evaluate(time) : 0f;
            vec.y = EnableY ? YCurve.Evaluate(time) : 0f;
            vec.z = EnableZ ? ZCurve.Evaluate(time) : 0f;
            return matrix.MultiplyPoint3x4(vec) + m_start;
        }

        /// <summary>
        /// The position at the current time.
        /// </summary>
        public Vector3 GetValue()
        {
            return GetValue(totalTime);
        }
    }
}
