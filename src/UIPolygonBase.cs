/*
 * Base for components shaped by a serialized list of points whose positions are scaled by the
 * RectTransform's size. Each SetPosition overload edits one point and then calls OnPolygonUpdated
 * so the subclass can rebuild, and ResultantPoints converts the points into rect units.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class UIPolygonBase : MonoBehaviour
{
	[SerializeField]
	private List<UIPolygonPoint> _points;

	private RectTransform _rect;

	public List<UIPolygonPoint> Points
	{
		get
		{
			return _points;
		}
	}

	public RectTransform rect
	{
		get
		{
			return CacheRect();
		}
	}

	private RectTransform CacheRect()
	{
		if (_rect == null)
		{
			_rect = GetComponent<RectTransform>();
		}
		return _rect;
	}

	public void SetPosition(int index, Vector2 position)
	{
		UIPolygonPoint value = _points[index];
		value.position = position;
		_points[index] = value;
		OnPolygonUpdated();
	}

	public void SetPosition(int index, Vector2 position, Vector2 offset)
	{
		UIPolygonPoint value = _points[index];
		value.position = position;
		value.offset = offset;
		_points[index] = value;
		OnPolygonUpdated();
	}

	/// <summary>
	/// Appends to the caller's list without clearing it. Example: a 200×100 rect, position (0.5,
	/// 0.25) and offset (3, 0) give (103, 25).
	/// </summary>
	public void ResultantPoints(List<UIPolygonPoint> points)
	{
		foreach (UIPolygonPoint point in _points)
		{
			UIPolygonPoint item = point;
			item.position = (Vector2)Scale(point.position) + point.offset;
			points.Add(item);
		}
	}

	public Vector3 Scale(Vector2 vector)
	{
		return new Vector3(vector.x * rect.rect.width, vector.y * rect.rect.height);
	}

	public Vector3 InverseScale(Vector3 vector)
	{
		return new Vector3(vector.x / rect.rect.width, vector.y / rect.rect.height);
	}

	protected abstract void OnPolygonUpdated();
}
