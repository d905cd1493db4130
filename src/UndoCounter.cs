/*
 * Shows how many undos are left. On enable, after each undo and after each level build, it sets
 * the indicator's fill and shows the disabled button image when undo is unavailable.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UndoCounter : MonoBehaviour
{
    [SerializeField]
    Image _undoIndicator;
    [SerializeField]
    Image _undoButton;
    [SerializeField]
    Image _undoButtonDisable;

    void OnEnable()
    {
        Arena.onUndo.AddListener(HandleUndo);
        Arena.onBuildLevel.AddListener(HandleUndo);
        HandleUndo();
    }

    void OnDisable()
    {
        Arena.onUndo.RemoveListener(HandleUndo);
        Arena.onBuildLevel.RemoveListener(HandleUndo);
    }

    void HandleUndo()
    {
        // With 1 of 4 undos used, the fill is 0.75.
        _undoIndicator.fillAmount = 1 - Mathf.Clamp01(Arena.CurrentUndoCount / (float)Arena.MaxUndos);
        _undoButtonDisable.enabled = !Arena.CanUndo;
    }
}
