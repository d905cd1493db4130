/*
 * Builds a grid of light probe positions filling an axis-aligned box that sits in the transform's
 * local space, with a per-axis sample count derived from size and density. Points can be limited
 * to the box shell, jittered inside their cells with a repeatable seed, and then passed through
 * the base class Relax step. RemoveProbe uses the same local box to test world points.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LightProbulator {
    public class ProbeBox : ProbeVolume {

        [Tooltip("Use a single density for the entire box")]
        [SerializeField]
        bool _uniformDensity;

        [Tooltip("Randomize samples in their cells")]
        [SerializeField]
        bool _randomizeSamples;
        [Tooltip("Box Dimensions")]
        [SerializeField]
        Vector3 _size = Vector3.one;

        [Tooltip("Offset from the transform position")]
        [SerializeField]
        Vector3 _center = Vector3.zero;

        [Tooltip("Density X")]
        [Delayed]
        [SerializeField]
        float _densityX = 4;

        [Tooltip("Density Y")]
        [Delayed]
        [SerializeField]
        float _densityY = 4;

        [Tooltip("Density Z")]
        [Delayed]
        [SerializeField]
        float _densityZ = 4;

        [Tooltip("Randomize seed")]
        [SerializeField]
        int _randomizeSeed = 12345;

        [Tooltip("Distance to spread the random samples (multiple of density)")]
        [SerializeField]
        float _randomizeSpread = 1.0f;

        [Tooltip("Smooth the resulting points by this amount")]
        [SerializeField, Range(0.0f, 1.0f)]
        float _relaxAmount = 0.5f;

        [Tooltip("Repeat the smoothing this amount of times")]
        [SerializeField, Range(0, 5)]
        int _relaxIterations = 2;

        [Tooltip("Add probes beneath the surface of the sphere")]
        [SerializeField]
        bool _addVolumeProbes = true;

        /// <summary>
        /// Converts the world point into local space so the box, centered at _center with _size, is
        /// tested without the transform's rotation or scale.
        /// </summary>
        protected override bool RemoveProbe(ProbePointData point) {
            var b = new Bounds(_center, _size);
            return b.Contains(transform.InverseTransformPoint(point));
        }

        public override List<ProbePointData> UpdateProbePositions() {
            // Density acts as a target spacing: a size of 10 with density 4 gives ceil(2.5) = 3
            // samples. The minimum of 2 keeps rx - 1 non-zero in the spacing division.
            int rx = Mathf.Clamp(Mathf.CeilToInt(_size.x / _densityX), 2, 16);
            // With _uniformDensity, _densityX drives all three axes.
            int ry = Mathf.Clamp(Mathf.CeilToInt(_size.y / (_uniformDensity ? _densityX : _densityY)), 2, 16);
            int rz = Mathf.Clamp(Mathf.CeilToInt(_size.z / (_uniformDensity ? _densityX : _densityZ)), 2, 16);

            var points = new List<ProbePointData>(rx * ry * rz);

            // Dividing by count - 1 puts the first and last samples on opposite faces: 10 / (3 -
            // 1) = 5.
            Vector3 spacing = new Vector3(_size.x / (rx - 1), _size.y / (ry - 1), _size.z / (rz - 1));
            // Minimum corner of the box in local space.
            Vector3 center = new Vector3(-_size.x * 0.5f + _center.x, -_size.y * 0.5f + _center.y, -_size.z * 0.5f + _center.z);
            Vector3 rng = Vector3.zero;
            Vector3 mask = Vector3.one;

            // Per-cell seeding below changes the global Unity Random state, so it is saved here
            // and restored after the loop.
            Random.State s = Random.state;

            for (int z = 0; z < rz; z++) {
                for (int y = 0; y < ry; y++) {
                    for (int x = 0; x < rx; x++) {
                        // Without volume probes, only points with at least one index on a face are
                        // kept, leaving a hollow shell.
                        if (!_addVolumeProbes && x != 0 && x < rx - 1 &&
                            y != 0 && y < ry - 1 &&
                            z != 0 && z < rz - 1) continue;

                        // An axis gets 0 in the mask when the point lies on a face perpendicular
                        // to it. The mask is stored as axisMask.
                        mask = Vector3.one;
                        if (x == 0 || x == rx - 1) mask.x = 0;
                        if (y == 0 || y == ry - 1) mask.y = 0;
                        if (z == 0 || z == rz - 1) mask.z = 0;

                        if (mask.magnitude < 0) Debug.Log(mask);

                        if (_randomizeSamples) {
                            // The seed comes from the cell index, so a cell's jitter stays the
                            // same between runs with the same seed and grid.
                            Random.InitState(_randomizeSeed + x + y * rx + z * rx * ry);

                            rng = Vector3.zero;
                            // Only interior indices are jittered on each axis, within ±spacing ×
                            // spread, so face points stay on their faces.
                            if (x != 0 && x < rx - 1)
                                rng.x = Random.Range(-spacing.x * _randomizeSpread, spacing.x * _randomizeSpread);
                            if (y != 0 && y < ry - 1)
                                rng.y = Random.Range(-spacing.y * _randomizeSpread, spacing.y * _randomizeSpread);
                            if (z != 0 && z < rz - 1)
                                rng.z = Random.Range(-spacing.z * _randomizeSpread, spacing.z * _randomizeSpread);
                        }

                        // The local position is the minimum corner, plus index × spacing, plus
                        // jitter, then mapped to world space.
                        var p = new ProbePointData(transform.TransformPoint(center + rng + new Vector3(x * spacing.x, y * spacing.y, z * spacing.z)), Importance);

                        p.axisMask = mask;

                        points.Add(p);
                    }
                }
            }

            Random.state = s;

            if (_relaxIterations > 0)
                points = Relax(points, _relaxAmount, _relaxIterations);

            return points;
        }
    }
}
