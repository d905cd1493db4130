/*
 * Keeps this RectTransform's width equal to a reference RectTransform's width minus padding on
 * each side. Enabling, disabling, animation and dimension changes resize it at once and mark the
 * layout for rebuild. Update also polls the reference width and resizes whenever it differs from
 * the last width used.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Sets the width of this RectTransform to the width of a reference RectTransform minus padding on both sides.
/// </summary>
[ExecuteInEditMode]
public class UIScaler : UIBehaviour, ILayoutSelfController, ILayoutController
{
    [SerializeField]
    RectTransform _referenceRect;
    [SerializeField]
    float _padding = 20;

    DrivenRectTransformTracker _tracker;

    float _lastWidth;

    RectTransform m_Rect;
    /// <summary>
    /// Fetches the RectTransform on first access and caches it.
    /// </summary>
    protected RectTransform rectTransform
    {
        get
        {
            if (m_Rect == null)
            {
                m_Rect = GetComponent<RectTransform>();
            }
            return m_Rect;
        }
    }

    #region Unity Overrides

    protected override void OnEnable()
    {
        base.OnEnable();
        SetDirty();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        SetDirty();
    }

    protected override void OnDidApplyAnimationProperties()
    {
        SetDirty();
    }

    protected override void OnRectTransformDimensionsChange()
    {
        SetDirty();
    }

    void UpdateLayout()
    {
        var size = rectTransform.sizeDelta;
        // With a reference width of 300 and padding 20, this width becomes 260; the height is
        // kept.
        size.x = _referenceRect.sizeDelta.x - _padding * 2;
        rectTransform.sizeDelta = size;

        // Stores the reference width, not the result, so Update compares like with like.
        _lastWidth = _referenceRect.sizeDelta.x;
    }

    void Update()
    {
        // NOTE: NASTY HACK.
        if (_lastWidth != _referenceRect.sizeDelta.x)
        {
            UpdateLayout();
        }
    }

    protected void SetDirty()
    {
        // Does nothing while inactive, so the call from OnDisable does no resize.
        if (!IsActive())
            return;

        UpdateLayout();
        LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
    }

    #endregion

    #region Interface
    // ILayoutSelfController , ILayoutController

    public void SetLayoutHorizontal() {}
    public void SetLayoutVertical() {}
    
    #endregion
}
