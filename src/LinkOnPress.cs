/*
 * On pointer click, opens the LinkFactory link whose name matches the configured one.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class LinkOnPress : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private string _linkName = string.Empty;
    public void OnPointerClick (PointerEventData eventData)
    {
        LinkFactory.OpenLink(_linkName);
    }
}
