using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A planet the prince stands on. It turns clockwise by Speed degrees a second unless Stop is set,
/// and keeps the jellies laid on the arc that leaves it.
/// </summary>
public class Planet : MonoBehaviour
{
	public class STATE { public const int CLOUD = 0, empty = 1, normal = 2, rainbowOk = 3, rainbowChangeOk = 4; }

	public const float DEG2RAD = Mathf.PI / 180f;

	public float Size;
	public int Index;
	public float Speed;
	public bool Stop;
	public int state = STATE.normal;

	// Downward acceleration of a dropping planet, in units a second squared.
	public float dropGravity = 20f;

	List<Star> starList = new List<Star>();
	bool isDropping;
	float dropSpeed;

	void Update()
	{
		if (Stop)
			return;

		transform.Rotate(Vector3.forward, -Speed * Time.deltaTime);

		if (isDropping)
		{
			dropSpeed += dropGravity * Time.deltaTime;
			transform.position += new Vector3(0, -dropSpeed * Time.deltaTime, 0);
		}
	}

	public void AddStar(Star star)
	{
		starList.Add(star);
	}

	public void RemoveStar(Star star)
	{
		starList.Remove(star);
	}

	public List<Star> GetStarList()
	{
		return starList;
	}

	public int GetStarCount()
	{
		return starList.Count;
	}

	/// <summary>
	/// The rectangle around the planet's circle, in world units.
	/// </summary>
	public Rect GetBound()
	{
		float r = (collider as SphereCollider).radius;
		Vector3 pos = transform.position;
		return new Rect(pos.x - r, pos.y - r, r * 2, r * 2);
	}

	/// <summary>
	/// The rectangle around the planet's jellies, or around the planet when it has none.
	/// </summary>
	public Rect StarBounce()
	{
		if (starList.Count == 0)
			return GetBound();

		Vector3 first = starList[0].transform.position;
		float xMin = first.x, xMax = first.x, yMin = first.y, yMax = first.y;
		foreach (Star star in starList)
		{
			Vector3 pos = star.transform.position;
			xMin = Mathf.Min(xMin, pos.x);
			xMax = Mathf.Max(xMax, pos.x);
			yMin = Mathf.Min(yMin, pos.y);
			yMax = Mathf.Max(yMax, pos.y);
		}
		return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
	}

	/// <summary>
	/// Marks a cloud planet: it gives way once the prince lands on it.
	/// </summary>
	public void SetDropping()
	{
		state = STATE.empty;
	}

	public void StartDropping()
	{
		isDropping = true;
		dropSpeed = 0f;
	}
}
