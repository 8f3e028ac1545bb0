using UnityEngine;

/// <summary>
/// A magnet (type true) or an obstacle placed in a level, in the level data's pixels.
/// </summary>
public class LPEditOptionItem
{
	public bool type;
	public Vector2 position;
}
