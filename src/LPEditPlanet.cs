using UnityEngine;

/// <summary>
/// One planet of a level as the level data gives it, in pixels with y growing downward.
/// </summary>
public class LPEditPlanet
{
	public Vector2 position;
	public int size;
	public float speed;
	public int theme;
	public float starAngle;
	public int starCount;
	public int starGap;
	public int starOffset;
	public bool hasBox;
	public int itemType;

	/// <summary>
	/// Size 1 is 50 px across and each step adds 5 px, matching the collider MainGame gives it.
	/// </summary>
	public float GetPixelRadius()
	{
		return (50f + (size - 1) * 5) / 2;
	}

	public bool Contains(Vector2 pos, float margin)
	{
		return (pos - position).magnitude < GetPixelRadius() + margin;
	}
}
