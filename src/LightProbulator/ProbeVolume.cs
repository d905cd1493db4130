using System.Collections.Generic;
using UnityEngine;

namespace LightProbulator {
    /// <summary>
    /// Base of the shapes that place light probes: each lays out its probe positions (world space)
    /// and says which probes fall inside it.
    /// </summary>
    public abstract class ProbeVolume : MonoBehaviour {

        [Tooltip("Weight of this volume's probes when relaxing")]
        [SerializeField]
        float _importance = 1f;

        public float Importance { get { return _importance; } }

        /// <summary>
        /// True when the probe lies inside this volume.
        /// </summary>
        protected abstract bool RemoveProbe(ProbePointData point);

        public abstract List<ProbePointData> UpdateProbePositions();

        /// <summary>
        /// Moves each probe toward the importance-weighted mean of its neighbours (those within 1.5
        /// times its nearest distance) by amount, only along the volume's unmasked axes. A regular grid stays
        /// as it is; scattered probes even out.
        /// </summary>
        protected List<ProbePointData> Relax(List<ProbePointData> points, float amount, int iterations) {
            for (int n = 0; n < iterations; n++) {
                var relaxed = new List<ProbePointData>(points.Count);

                for (int i = 0; i < points.Count; i++) {
                    float nearest = float.MaxValue;
                    for (int j = 0; j < points.Count; j++) {
                        if (j != i)
                            nearest = Mathf.Min(nearest, (points[j].position - points[i].position).sqrMagnitude);
                    }

                    Vector3 sum = Vector3.zero;
                    float weight = 0;
                    for (int j = 0; j < points.Count; j++) {
                        if (j != i && (points[j].position - points[i].position).sqrMagnitude <= nearest * 2.25f) {
                            sum += points[j].position * points[j].importance;
                            weight += points[j].importance;
                        }
                    }

                    ProbePointData p = points[i];
                    // The mask is on the volume's own axes.
                    if (weight > 0)
                        p.position += transform.TransformDirection(Vector3.Scale(transform.InverseTransformDirection((sum / weight - p.position) * amount), p.axisMask));
                    relaxed.Add(p);
                }

                points = relaxed;
            }

            return points;
        }
    }
}
