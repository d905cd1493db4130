/*
 * Runs the help sign, registered as HexTile.helpTile while spawned. UpdateTile runs every frame:
 * it raycasts the pointer for hover, jiggles the sign every 4–5 s until it is viewed, and toggles
 * Viewing on pointer release. Viewing sends MessageShowHelpTile, hides or shows the other help and
 * locks or unlocks input. Whether the sign was seen is stored per level in the profile.
 */
using UnityEngine;
using UnityEngine.UI;

using BBUnity.Actions;

[AddComponentMenu("A Day in the Woods/Hex Help")]
public class HexHelp : HexTile
{
    public Transform target;
    public Transform cameraPosition;
    public GameObject sign;
    public ParticleSystem emitter;

    [InspectorNote("Instruction Area", "")]
    public Text text;
    public CanvasGroup group;
    public Renderer questionMark;
    public Renderer[] textRenderers;

    [InspectorNote("Sounds", "")]
    public string mouseOver = string.Empty;
    public string mouseDown = string.Empty;

    private bool viewing = false;

    public override void OnRecycle()
    {
        base.OnRecycle();
        // The slot is cleared only if it still points here, so a later help tile's registration
        // survives.
        if (HexTile.helpTile == this)
            HexTile.helpTile = null;
    }
	
	public override void OnSpawn()
    {
        base.OnSpawn();
        HexTile.helpTile = this;
    }

    private bool viewed
    {
        get
        {
            if (Arena.Instance != null)
                return ProfileController<Profiles, Profile>.CurrentProfile.seenHelpSigns.MetricGet(Arena.Instance.CurrentLevel.ToString(), 0) == 1;
            return false;
        }

        set
        {
            if (value)
            {
                ProfileController<Profiles, Profile>.CurrentProfile.seenHelpSigns.MetricSet(Arena.Instance.CurrentLevel.ToString(), 1);
                sign.transform.rotation = Quaternion.identity;
            }
        }
    }

    private Collider _collider;
    public Collider collider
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

    public bool Viewing
    {
        get { return viewing; }
        set
        {
            // Same-value sets return early, so InputLock and InputUnlock stay paired and the
            // message is not repeated.
            if (viewing == value)
                return;

            viewing = value;

            if (viewing)
            {
                MessageShowHelpTile.Send(this);
                HelpManager.HideAll();
                GameController.InputLock();
            }
            else
            {
                MessageShowHelpTile.Send(this);
                HelpManager.ShowAll();
                GameController.InputUnlock();
            }

            sign.transform.rotation = Quaternion.identity;
        }
    }

    private bool over;

    public override void StartTile()
    {
        base.StartTile();
        if (Arena.Instance != null && Arena.Instance.CurrentLevelData != null)
        {
            text.text = Arena.Instance.CurrentLevelData.helpString;
        }

        UpdateHelpVisibility(0);
        // The first idle jiggle comes 4–5 s after the tile starts.
        _jiggleTime = Time.time + UnityEngine.Random.Range(4f, 5f);

        SelneVio.NextThink(1, () =>
        {
            sign.transform.rotation = Quaternion.identity;
        });
    }

    float _jiggleTime;
    void Jiggle()
    {
        iTween.PunchRotation(sign, Vector3.one * 10, 0.25f);
        SoundFactory.Prefetch(mouseOver).SetPosition(transform.position, false).Play();
        _jiggleTime = Time.time + UnityEngine.Random.Range(4f, 5f);
    }

    public override void UpdateTile()
    {
        // While something else holds the input lock the sign does nothing. While viewing it keeps
        // running so a release can close it.
        if (!viewing && GameController.InputLocked)
        {
            return;
        }

        if (Arena.Instance != null)
        {
            ParticleSystem.EmissionModule emission = emitter.emission;
            // Particles show only while unseen, in game and before game over.
            emission.enabled = !viewed && !Arena.Instance.GameOver && GameController.IsInGame;

            if (Arena.Instance.GameOver || !GameController.IsInGame)
                return;
        }

        RaycastHit hit;
        bool inside = collider.Raycast(Camera.main.ScreenPointToRay(UserInput.Position()), out hit, Mathf.Infinity);

        if (!viewed && _jiggleTime < Time.time)
        {
            Jiggle();
        }

        // `over` tracks hover edges, so the hover jiggle fires only on entering the collider.
        if (inside && over == false)
        {
            over = true;
            if (!viewing && !GameController.InputLocked)
            {
                sign.transform.rotation = Quaternion.identity;
                Jiggle();
            }
        }
        else if (!inside && over == true)
        {
            over = false;
        }

        // A release anywhere closes the help. Opening needs a release inside the collider, and it
        // also marks the sign seen.
        if (UserInput.Up())
        {
            if (!viewing)
            {
                if (inside)
                {
                    Viewing = true;
                    viewed = true;
                    SoundFactory.Prefetch(mouseDown).SetPosition(transform.position, false).Play();
                }
            }
            else
                Viewing = false;
        }
    }

    public void UpdateHelpVisibility(float alpha)
    {
        group.alpha = alpha;
        if (questionMark != null)
        {
            if (questionBlock == null)
                questionBlock = new MaterialPropertyBlock();

            // The existing block is read first so its other properties are kept.
            questionMark.GetPropertyBlock(questionBlock);

            Color col1 = questionMark.material.color;
            // alpha 0 shows an opaque question mark with hidden text, and alpha 1 does the
            // reverse. The clamp covers values outside 0..1.
            col1.a = Mathf.Clamp01(1 - alpha);
            questionBlock.SetColor("_Color", col1);

            questionMark.SetPropertyBlock(questionBlock);
        }
    }

    private MaterialPropertyBlock questionBlock;
}

/// <summary>
/// The constructor dispatches at once, so creating the message sends it; Send only wraps the
/// constructor.
/// </summary>
public class MessageShowHelpTile : Message
{
    public HexHelp tile;

    public MessageShowHelpTile(HexHelp tile)
    {
        this.tile = tile;
        SendMessage();
    }

    public static MessageShowHelpTile Send(HexHelp tile)
    {
        return new MessageShowHelpTile(tile);
    }
}
