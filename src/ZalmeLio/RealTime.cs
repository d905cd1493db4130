/*
 * Tracks frame timing based on real time, unaffected by Time.timeScale. The static accessors call
 * Validate, which creates a persistent GameObject with this component when no instance exists;
 * OnEnable then registers it and marks the starting frame. Update computes the last per-frame
 * interval and a running average since startup.
 */
using UnityEngine;

namespace ZalmeLio
{
    public class RealTime : MonoBehaviour
    {
        private static RealTime instance;
        private int lastFrame;
        private float lastTime;

        private float _deltaTime;
        private float _smoothDeltaTime;

        public static float time { get { return Time.realtimeSinceStartup; } }
        /// <summary>
        /// Reads 0 until Update has run on a later frame.
        /// </summary>
        public static float deltaTime { get { Validate(); return instance._deltaTime; } }
        public static float smoothDeltaTime { get { Validate(); return instance._smoothDeltaTime; } }

        public static void Validate()
        {
            if (instance == null)
            {
                // Add an instance automatically
                DontDestroyOnLoad(new GameObject("RealTime", typeof(RealTime)));
            }
        }

        void OnEnable()
        {
            instance = this;
            lastTime = Time.realtimeSinceStartup;
            lastFrame = Time.frameCount;
        }

        void Update()
        {
            // OnEnable records the current frame, so an Update in that same frame is skipped
            // rather than dividing by zero.
            if (lastFrame != Time.frameCount)
            {
                // Averages over any skipped frames: 0.1 s across 3 frames gives about 0.033.
                _deltaTime = (Time.realtimeSinceStartup - lastTime) / (Time.frameCount - lastFrame);
                lastFrame = Time.frameCount;
                lastTime = Time.realtimeSinceStartup;
            }
            // Seconds per frame averaged since startup: 600 frames over 20 s gives about 0.033.
            _smoothDeltaTime = Time.realtimeSinceStartup / Time.frameCount;
        }
    }
}
