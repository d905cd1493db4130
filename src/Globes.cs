/*
 * Animates a field of bulbs. Start sorts the renderers by x and mixes them locally. It then fades
 * the epic set in first with shrinking gaps and the rest just after, each at its own delay. When a
 * fade ends, a flicker closure for that renderer joins the shared update delegate, which Update
 * runs every frame. While the pointer is held on this object's collider, renderers from either
 * list near the touch point are faded in again.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class Globes : MonoBehaviour
{
    public Camera                   uiCamera;
    public List<MeshRenderer>       renderers;
    public List<MeshRenderer>       epic;

    /// <summary>
    /// Gathers one closure per finished fade. Closures are never removed, so each re-triggered fade
    /// adds another.
    /// </summary>
    Action                          update;

    public float        strobeSpeed = 10f;
    public float        variance = 0.03f;

    public int          spread = 80;
    public int          randomSteps = 80;

    public float        touchRadius = 1f;

    Collider            _collider;
    public Collider     collider
    {
        get
        {
            if (_collider == null)
            {
                _collider = GetComponent<Collider>();
            }

            return _collider;
        }
    }

    void Reset()
    {
        renderers = new List<MeshRenderer>(GetComponentsInChildren<MeshRenderer>());
    }

    void SwapRenderers(int x, int y)
    {
        MeshRenderer swap = renderers[x];
        renderers[x] = renderers[y];
        renderers[y] = swap;
    }

    void SwapEpics(int x, int y)
    {
        MeshRenderer swap = epic[x];
        epic[x] = epic[y];
        epic[y] = swap;
    }
    
    // Use this for initialization
    void Start()
    {
        // Comparing on the x difference this way sorts by descending x.
        renderers.Sort((MeshRenderer x, MeshRenderer y) => { return (int)Mathf.Sign(y.transform.position.x - x.transform.position.x); });

        int r;
        for(int i = 0; i < randomSteps; i++)
        {
            r = UnityEngine.Random.Range(0, renderers.Count);
            // Each swap partner is at most spread places away and is clamped to the list, so the x
            // order is loosened only locally.
            SwapRenderers(r, Mathf.Clamp(UnityEngine.Random.Range(r - spread, r + spread), 0, renderers.Count - 1));
        }

        for (int i = 0; i < randomSteps; i++)
        {
            r = UnityEngine.Random.Range(0, epic.Count);
            SwapEpics(r, Mathf.Clamp(UnityEngine.Random.Range(r - spread, r + spread), 0, epic.Count - 1));
        }
        
        float   delay = 1f;
        float   delayStep = 1f;
        
        // Traced epic delays: 1, 2, 2.4, 2.56, 2.624 and so on. Each gap is 0.4 of the last, so
        // the delays converge towards about 2.667.
        foreach(MeshRenderer renderer in epic)
        {
            StartGlobe(renderer, delay, 1.3f, "globe", Color.black);
            delay += delayStep;
            delayStep *= 0.4f;
        }

        // Ordinary bulbs start half a second before the next epic one would, then 0.02 seconds
        // apart. With three epic bulbs the delay ends at 2.56, so they begin at 2.06.
        delay -= 0.5f;
        foreach (MeshRenderer renderer in renderers)
        {
            StartGlobe(renderer, delay, 1.0f, "globesmooth", Color.black);
            delay += 0.02f;
        }
    }

    void StartGlobe(MeshRenderer renderer, float delay, float time, string tween, Color startColor)
    {
        SelneVio.Juice(renderer.gameObject, (float t) =>
        {
            renderer.material.color = RetroMath.Lerp(startColor, Color.white, t);
        }, time, SelneVio.Options.TweenAnimationCurve(tween).Delay(delay).Single("On").CallbackEnd((go) =>
        {
            float sinOffset = UnityEngine.Random.value;
            float frequency = UnityEngine.Random.Range(0.8f, 1.2f);
            update += () =>
            {
                // Brightness is sin * variance + (1 - variance). With variance 0.03 it swings
                // between 0.94 and 1.
                renderer.material.color = RetroMath.Lerp(Color.black, Color.white, Mathf.Sin((Time.time + sinOffset) * strobeSpeed * frequency) * variance + (1 - variance));
            };
        }));

        return;
    }

    // Update is called once per frame
    void Update()
    {
        if (update != null)
            update();

		if (uiCamera != null && UserInput.Stay())
        {
            Ray     ray = uiCamera.ScreenPointToRay(UserInput.Position());
            RaycastHit  hit;
            if(collider.Raycast(ray, out hit, 1000.0f))
            {
                // Any collider within touchRadius of the hit point counts. A renderer in both
                // lists is faded twice.
                var overlapping = Physics.OverlapSphere(hit.point, touchRadius);
                foreach (Collider other in overlapping)
                {
                    MeshRenderer renderer = other.GetComponent<Renderer>() as MeshRenderer;
                    if (renderers.Contains(renderer))
                    {
                        StartGlobe(renderer, 0.2f * UnityEngine.Random.value, 0.5f + UnityEngine.Random.value, "globebright", Color.black);
                    }

                    if (epic.Contains(renderer))
                    {
                        StartGlobe(renderer, 0.2f * UnityEngine.Random.value, 0.5f + UnityEngine.Random.value, "globebright", Color.black);
                    }
                }
            }
        }
    }
    
}
