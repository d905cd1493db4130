/*
 * Draws lens-flare quads from a camera after it renders, using immediate-mode GL, for every blob
 * registered in bbFlare's static per-material lists. Materials are drawn in render-queue order,
 * one GL.QUADS batch each. For each blob the code projects the parent into the viewport and gets
 * an occlusion value, which it caches per parent for the frame. It then computes size, aspect,
 * rotation and color, using curves over distance from the screen center, before emitting four
 * vertices.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode, DisallowMultipleComponent]
public class bbFlareLayer : MonoBehaviour {

    public Material[] materials;

    /// <summary>
    /// Base screen-space size that scales every quad.
    /// </summary>
    float size = 0.13f;

    void OnEnable() {
    }

    void OnPostRender() {
        if (!Application.isPlaying) {
            // In edit mode, any other bbFlareLayer on this object is destroyed, leaving this one.
            var l = GetComponents<bbFlareLayer>();

            foreach (bbFlareLayer a in l) {
                if (a == this) continue;
                DestroyImmediate(a);
            }
        }

        if (!enabled) {
            return;
        }

        if (bbFlare.flares == null) {
            Debug.Log("No flares");
            return;
        }

        Camera c = GetComponent<Camera>();

        GL.PushMatrix();
        // The orthographic 0..1 space matches viewport coordinates, so WorldToViewportPoint
        // results are used directly as vertex positions.
        GL.LoadOrtho();

        Vector3 up = Vector3.up;
        Vector3 right = Vector3.right;
        Vector3 forward = Vector3.forward;
        Vector3 scale = Vector3.one;

        // Dividing x by the aspect keeps quads square: at 16:9 (aspect ≈ 1.78), widths shrink to
        // about 0.56.
        scale.x /= c.aspect;

        Vector3 topright, vright, screenpos, flarepos, topRightFlarePos;
        Vector3 center = new Vector3(0.5f, 0.5f, 0.0f);

        Vector3 camUp = c.transform.up;

        float flareSize = size;
        Quaternion rot;
        float angle = 0.0f;
        float brightness;
        // Caches occlusion per parent, so Occlude runs once per parent per render even when a
        // parent has several blobs.
        Dictionary<bbFlare, float> occlusions = new Dictionary<bbFlare, float>();

        // Sorting by renderQueue makes batches draw in queue order, and the sorted list is copied
        // into the public materials array.
        bbFlare.materials.Sort(delegate(Material a, Material b) {
            return a.renderQueue.CompareTo(b.renderQueue);
        });
        materials = bbFlare.materials.ToArray();
        foreach (Material mat in bbFlare.materials) {
            // Destroyed blobs are pruned from the list, and a material left with no blobs is
            // logged and skipped.
            bbFlare.flares[mat].RemoveAll(f => f == null);
            if (bbFlare.flares[mat].Count == 0) {
                Debug.Log(mat);
                continue;
            }

            // SetPass must come before GL.Begin, so that every quad in this batch uses the
            // material's first pass.
            mat.SetPass(0);

            GL.Begin(GL.QUADS);
            foreach (bbFlare.FlareBlob f in bbFlare.flares[mat]) {
                if (!f.enabled
                    || f.parent == null
                    || !f.parent.enabled
                    || !f.parent.gameObject.activeInHierarchy) continue;

                flarepos = c.WorldToViewportPoint(f.parent.transform.position);
                // A depth of zero or less means the parent is behind the camera.
                if (flarepos.z <= 0.0f) continue;

                float occlusion = 1.0f;
                // An occlusion test from the camera position runs only when the camera renders a
                // layer in the parent's blockLayer. Otherwise the parent is told it is not
                // occluded and occlusion stays at 1.
                if ((c.cullingMask & f.parent.blockLayer.value) > 0) {
                    if (!occlusions.ContainsKey(f.parent)) {
                        f.parent.Occlude(this, transform.position);
                        occlusions.Add(f.parent, f.parent.Occlusion(this));
                    }

                    occlusion = occlusions[f.parent];
                } else if (!occlusions.ContainsKey(f.parent)) {
                    f.parent.Occlude(this, false);
                    occlusion = 1.0f;
                }

                // Projecting a point offset along the camera's up vector by the world size gives
                // that extent's height in viewport units. This becomes vright.y below.
                if (f.useWorldSize)
                    topRightFlarePos = c.WorldToViewportPoint(f.parent.transform.position + camUp * f.parent.worldSize * f.worldSize);
                else
                    topRightFlarePos = c.WorldToViewportPoint(f.parent.transform.position + camUp * f.worldSize);

                //Eliminate world-space component
                flarepos.z = 0.0f;

                // Scaled so the screen center gives 0 and the middle of an edge gives 1. For
                // example, a flare at (1, 0.5) gives 0.5 × 2 = 1, and a corner gives about 1.41.
                float distance = (center - flarepos).magnitude * 2.0f;

                if (f.useScreenSizeCurve) {
                    flareSize = f.screenSizeCurve.Evaluate(distance) * f.screenSize;
                } else {
                    flareSize = f.screenSize;
                }

                vright = (topRightFlarePos - flarepos);
                // Occlusion shrinks only the screen-based part. The world-size height is added
                // unscaled, then the total is multiplied by the parent's size.
                flareSize = (this.size * flareSize * occlusion + vright.y) * f.parent.size;

                if (f.useLossyScale) flareSize *= f.parent.transform.lossyScale.x;

                topright = up * flareSize;
                vright = right * flareSize;

                if (f.useAspectCurve) {
                    vright *= f.aspectCurve.Evaluate(distance) * f.aspect;
                } else {
                    vright *= f.aspect;
                }

                if (f.useRotation) {
                    // Vector3.Angle gives 0..180 degrees, so the right half is mirrored to 360 -
                    // angle for a full turn around the center. A flare straight to the right goes
                    // from 90 to 270.
                    angle = Vector3.Angle(flarepos - center, Vector3.up);

                    if (flarepos.x > center.x) {
                        angle = 360.0f - angle;
                    }
                } else {
                    angle = 0.0f;
                }

                rot = Quaternion.AngleAxis(f.angle + angle, forward);

                if (f.useBrightnessCurve) {
                    brightness = f.brightnessCurve.Evaluate(distance) * f.brightness;
                } else {
                    brightness = f.brightness;
                }

                if (f.useColor) {
                    // Occlusion also dims the color, so a blocked flare both fades and shrinks.
                    GL.Color(f.color * f.parent.color * brightness * f.parent.brightness * occlusion);
                } else {
                    GL.Color(f.color * brightness * f.parent.brightness * occlusion);
                }

                // Shifts the quad along the line from the center: 0 keeps it on the source, -1
                // places it at the center, and -2 mirrors it across the center.
                screenpos = (flarepos - center) * f.screenPosition;

                // The corners run top-left, top-right, bottom-right, bottom-left, with matching
                // UVs. Each corner is rotated, then aspect-scaled.
                GL.TexCoord(Vector2.up);
                GL.Vertex(flarepos + screenpos + Vector3.Scale(scale, rot * (topright - vright)));

                GL.TexCoord(Vector2.one);
                GL.Vertex(flarepos + screenpos + Vector3.Scale(scale, rot * (topright + vright)));

                GL.TexCoord(Vector2.right);
                GL.Vertex(flarepos + screenpos + Vector3.Scale(scale, rot * (-topright + vright)));

                GL.TexCoord(Vector2.zero);
                GL.Vertex(flarepos + screenpos + Vector3.Scale(scale, rot * (-topright - vright)));
            }
            GL.End();
        }
        GL.PopMatrix();
    }
}
