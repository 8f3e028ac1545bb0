using UnityEngine;

public class MyMath
{
	/// <summary>
	/// The direction from (x1, y1) to (x2, y2) in degrees 0 to 360, measured from the +y axis
	/// toward +x, so 90 points along +x.
	/// </summary>
	public static float getAngle(float x1, float y1, float x2, float y2)
	{
		float angle = Mathf.Atan2(x2 - x1, y2 - y1) * Mathf.Rad2Deg;
		if (angle < 0)
			angle += 360;
		return angle;
	}
}
