using UnityEngine;

namespace LightProbulator {
    /// <summary>
    /// One probe position with its weight when relaxing, and the axes it may move along (0 pins an
    /// axis, e.g. for a probe on a box face).
    /// </summary>
    public struct ProbePointData {
        public Vector3 position;
        public float importance;
        public Vector3 axisMask;

        public ProbePointData(Vector3 position, float importance) {
            this.position = position;
            this.importance = importance;
            axisMask = Vector3.one;
        }

        public ProbePointData(float x, float y, float z, float importance) : this(new Vector3(x, y, z), importance) {
        }

        public static implicit operator Vector3(ProbePointData point) {
            return point.position;
        }

        public static implicit operator ProbePointData(Vector3 position) {
            return new ProbePointData(position, 1f);
        }
    }
}
