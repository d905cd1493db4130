/*
 * Makes a tile flip when it is touched; it registers with the scene's BBGesture while enabled. A
 * touch-down whose ray hits the tile's collider sets the animator's flip flag. While the tile is
 * actionable, the touch also opens a query whose confirm action opens a share page with localized
 * text. Flip, FlipBack and Laugh play positioned sounds, and Laugh also clears the flip flag once
 * its sound completes.
 */
using UnityEngine;


public class GinjahTile : MonoBehaviour
{
    [SerializeField]
    bool _actionable = true;

    public Animator     animator;
    public Collider     tileCollider;
    public Camera       gameCamera;

    BBGesture           gesture;

    /// <summary>
    /// Set in Awake, so the tile that awoke most recently is the one returned.
    /// </summary>
    public static GinjahTile Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void OnEnable()
    {
        if (gesture == null)
            gesture = FindObjectOfType<BBGesture>();

        gesture.AddCallback(OnClick);

        // A zero-length crossfade jumps straight to the face-up state.
        animator.CrossFade("Base Layer.hold face up", 0);
        // Each enable gives the tile a new random yaw between -10 and 10 degrees.
        transform.rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(-10f, 10f), Vector3.up);
    }

    void OnDisable()
    {
        if (gesture == null)
            gesture = FindObjectOfType<BBGesture>();

        if (gesture != null)
        {
            gesture.RemoveCallback(OnClick);
        }
    }

    void OnClick(BBGestureType type, BBGesture.BBGestureTouch gesture)
    {
        if (type == BBGestureType.Down)
        {
            Ray ray = gameCamera.ScreenPointToRay(gesture.downPosition);
            RaycastHit hit;
            // Only this tile's collider is tested, up to 50 units along the ray.
            if (tileCollider.Raycast(ray, out hit, 50.0f))
            {
                animator.SetBool("flip", true);
                if (_actionable)
                {
                    GameController.Query("FOUND_GINJAH", "TWEET_GINJAH", "CANCEL_GINJAH", TweetGinjah, null, null);
                }
            }
        }
    }

    void TweetGinjah()
    {
        UnityEngine.Application.OpenURL(string.Format("https://twitter.com/share?text=\"{0}\"", WWW.EscapeURL(GameLocalization.GetString("GINJAH_TWEET"))));
    }

    public void Flip()
    {
        SoundFactory.Prefetch("flip").SetPosition(transform.position, false).Play();
    }

    public void FlipBack()
    {
        SoundFactory.Prefetch("flipBack").SetPosition(transform.position, false).Play();
    }

    public void Laugh()
    {
        SoundFactory.Prefetch("laugh").SetPosition(transform.position, false).Play().OnComplete((o) =>
        {
            animator.SetBool("flip", false);
        });
    }
}
