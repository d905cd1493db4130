/*
 * Defines a light probe volume shaped as a cylinder or, with the cone option, a solid whose radius
 * varies along its height. UpdateProbePositions builds rings of probes in local space, stacks them
 * along the Y axis and can nest them inward. It then moves them to world space through the center
 * offset and the transform. RemoveProbe maps a world point back into that local frame and reports
 * whether it lies inside the same shape, using the same radii and curve so both methods agree on
 * the profile.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LightProbulator
{
    public class ProbeCylinder : ProbeVolume
    {
        public const int MAX_COUNT = 20;

        [Tooltip("When enabled the cylinder won't have a constant radius")]
        [SerializeField]
        private bool _isCone;

        [Tooltip("Add probes beneath the surface of the cylinder")]
        [SerializeField]
        private bool _addVolumeProbes;

        [Tooltip("Use a single density for the entire cylinder")]
        [SerializeField]
        private bool _uniformDensity;

        [Tooltip("Add probe to the center of the cylinder")]
        [SerializeField]
        private bool _addCenterProbe;

        [Tooltip("Main radius of the cylinder")]
        [SerializeField]
        private float _radius1 = 1f;

        [Tooltip("When Is Cone is enabled, this controls the other radius")]
        [SerializeField]
        private float _radius2 = 1f;

        [Tooltip("When Is Cone is enabled, this curve will control the profile of the cylinder")]
        [SerializeField]
        private AnimationCurve _coneCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        [Tooltip("Height of cylinder")]
        [SerializeField]
        private float _height = 2f;

        [Tooltip("Offset sphere from transform center")]
        [SerializeField]
        private Vector3 _center = Vector3.zero;

        [Tooltip("Minimum distance between probes on surface")]
        [SerializeField]
        private float _densitySurface = 1f;

        [Tooltip("Minimum distance between probes along cylinder axis")]
        [SerializeField]
        private float _densityHeight = 1f;

        [Tooltip("Minimum distance between probes beneath surface")]
        [SerializeField]
        private float _densityDepth = 1f;

        public float radius1 { get => _radius1; set => _radius1 = value; }
        public bool isCone { get => _isCone; set => _isCone = value; }
        public float radius2 { get => _radius2; set => _radius2 = value; }
        public AnimationCurve coneCurve { get => _coneCurve; set => _coneCurve = value; }
        public float height { get => _height; set => _height = value; }

        protected override bool RemoveProbe(ProbePointData point)
        {
            Vector3 point_world = (Vector3)point;
            Vector3 point_local = transform.InverseTransformPoint(point_world) - _center;

            Vector3 p1 = Vector3.up * height * 0.5f;
            Vector3 p0 = Vector3.down * height * 0.5f;
            // Both plane normals point inward, so GetSide is true only between the top cap at p1
            // and the bottom cap at p0.
            Plane plane1 = new Plane((p0 - p1).normalized, p1);
            Plane plane2 = new Plane((p1 - p0).normalized, p0);
            // For points between the caps, t is 0 at the top and 1 at the bottom.
            float t = LinePointIntersectionAlphaClamped(p1, p0, point_local);
            if (plane1.GetSide(point_local) == false || plane2.GetSide(point_local) == false)
            {
                return false;
            }

            Vector3 p = Vector3.Lerp(p1, p0, t);
            float r = _radius1;
            if (_isCone == true)
            {
                // Using 1 - t turns the top-to-bottom fraction into the bottom-to-top input the
                // curve gets in UpdateProbePositions.
                r = Lerp(_radius2, _radius1, _coneCurve.Evaluate(1f - t));
            }

            // True means the point is within the local radius of the axis, that is, inside the
            // shape.
            return (p - point_local).magnitude <= r;
        }

        public static float LinePointIntersectionAlphaClamped(Vector3 p1, Vector3 p2, Vector3 testPoint)
        {
            float len = Vector3.Distance(p1, p2);
            // Projection of testPoint onto the line as a fraction of p1 to p2: 0 at p1, 1 at p2,
            // and below 0 or above 1 beyond either end.
            return Vector3.Dot(testPoint - p1, p2 - p1) / (len * len);
        }

        public static float Lerp(float value1, float value2, float time)
        {
            // Not clamped, so a time outside 0 to 1 extrapolates past either value.
            return value1 + (value2 - value1) * time;
        }

        public override List<ProbePointData> UpdateProbePositions()
        {
            List<ProbePointData> positions = new List<ProbePointData>();
            int count;
            float r;
            float d1 = _densitySurface;
            float d2 = _uniformDensity == true ? _densitySurface : _densityDepth;
            float d3 = _uniformDensity == true ? _densitySurface : _densityHeight;
            int numRings_1 = Mathf.Clamp(Mathf.CeilToInt(_radius1 / d2), 1, 16);
            // There are at least two height rings, so the step below never divides by zero. For
            // example, height 2 and density 1 give two rings, one at the bottom and one at the
            // top.
            int numRings = Mathf.Clamp(Mathf.CeilToInt(_height / d3), 2, 16);
            float alpha;

            float linear1;
            float linear = 1f / (numRings - 1);
            if (_addCenterProbe == true)
            {
                // These axis points are in local space and only get Importance and the center
                // offset in the final loop.
                positions.Add((ProbePointData)(Vector3.up * _height * 0.5f));
                positions.Add((ProbePointData)(Vector3.down * _height * 0.5f));
            }

            for (int i = 0; i <= numRings - 1; i++)
            {
                if (_isCone == true)
                {
                    linear1 = Lerp(_radius2, this._radius1, _coneCurve.Evaluate(i * linear));
                }
                else
                {
                    linear1 = _radius1;
                }

                // A ring whose radius is zero or negative adds no probes.
                if (linear1 <= 0f) continue;

                if (_addVolumeProbes == false)
                {
                    numRings_1 = 1;
                }
                else
                {
                    numRings_1 = Mathf.Clamp(Mathf.CeilToInt(linear1 / d2), 1, 16);
                }

                for (int j = 0; j <= numRings_1 - 1; j++)
                {
                    // Nested rings shrink from the full radius toward the axis without reaching
                    // it. For example, radius 2 with depth density 1 gives rings of radius 2 and
                    // 1.
                    r = linear1 * Mathf.Clamp01(1f - j / (float)numRings_1);
                    // Radius 2 with surface density 1 gives ceil(12.57) = 13 probes, spaced 2π/13
                    // radians apart. Every ring holds 3 to 16 probes.
                    count = Mathf.Clamp(Mathf.CeilToInt(r * 2f * Mathf.PI / d1), 3, 16);
                    alpha = 2f * Mathf.PI / count;
                    for (int k = 0; k <= count - 1; k++)
                    {
                        // Ring i = 0 sits at the bottom cap, -height/2, and the last ring at the
                        // top, +height/2.
                        positions.Add(new ProbePointData(
                            Mathf.Sin(alpha * k) * r,
                            ((linear * i) - 0.5f) * _height,
                            Mathf.Cos(alpha * k) * r,
                            Importance
                        ));
                    }
                }
            }

            // World conversion comes last, so all the local math above can ignore the transform.
            for (int i = 0; i < positions.Count; i++)
            {
                // Transform local position to world position
                positions[i] = new ProbePointData(transform.TransformPoint(positions[i] + _center), Importance);
            }

            return positions;
        }
    }
}
