using UnityEngine;

/// <summary>
/// The highlight ring on a tile. It shows the tile's trim state by the colour of its own
/// renderers; children added later, such as the queue icon, keep theirs.
/// </summary>
public class TileTrim : MonoBehaviour
{
	private Renderer[] _renderers;
	private HexTile.Trim _trim;
	private Color _color;

	void Awake()
	{
		_renderers = GetComponentsInChildren<Renderer>(true);
	}

	/// <summary>
	/// None hides the trim; the other states show it in their colour. The Over states are the
	/// hovered tile, so they are fully opaque.
	/// </summary>
	public HexTile.Trim trim
	{
		get { return _trim; }
		set
		{
			_trim = value;
			switch (_trim)
			{
			case HexTile.Trim.Edit:			color = Color.white; break;
			case HexTile.Trim.Valid:		color = new Color(0.3f, 1f, 0.3f, 0.5f); break;
			case HexTile.Trim.ValidOver:	color = new Color(0.3f, 1f, 0.3f, 1f); break;
			case HexTile.Trim.Conflict:		color = new Color(1f, 0.3f, 0.3f, 0.5f); break;
			case HexTile.Trim.ConflictOver:	color = new Color(1f, 0.3f, 0.3f, 1f); break;
			default:						color = Color.clear; break;
			}
			SetActive(_trim != HexTile.Trim.None);
		}
	}

	/// <summary>
	/// World rotation; the queue icon below turns with it.
	/// </summary>
	public Quaternion rotation
	{
		get { return transform.rotation; }
		set { transform.rotation = value; }
	}

	public Color color
	{
		get { return _color; }
		set
		{
			_color = value;
			foreach (Renderer r in _renderers)
			{
				if (r.material != null)
				{
					r.material.color = value;
				}
			}
		}
	}

	/// <summary>
	/// Shows or hides the trim's own renderers, leaving the object and its children active.
	/// </summary>
	public void SetActive(bool active)
	{
		foreach (Renderer r in _renderers)
		{
			r.enabled = active;
		}
	}
}
