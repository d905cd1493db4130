using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A swatch of the customize menu. It shows GameController.colors[index] and reports index when
/// clicked.
/// </summary>
public class PaintButton : MonoBehaviour, IPointerClickHandler
{
	public int index;

	public Action<int> onChangePaint;

	private void Start()
	{
		GetComponent<Graphic>().color = GameController.Instance.colors[index];
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (onChangePaint != null)
		{
			onChangePaint(index);
		}
	}
}
