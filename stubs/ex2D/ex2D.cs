// Replacement for the ex2D sprite library, written from the game's calls: atlases of named
// elements, sprites (a four-vertex quad whose UVs come from the element), sprite fonts, borders,
// clipping areas and sprite animations. Sizes are in pixels, as ex2D's are.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Planes give a pixel size and derive a local rectangle placed by the anchor; a sprite rebuilds
/// its quad from its atlas element on Awake and SetSprite.
/// </summary>
public class exPlane : MonoBehaviour
{
	public enum Anchor { TopLeft, TopCenter, TopRight, MidLeft, MidCenter, MidRight, BotLeft, BotCenter, BotRight }

	public Anchor anchor = Anchor.MidCenter;

	protected virtual Vector2 Size() { return Vector2.zero; }

	// The plane's rectangle in local space, placed by the anchor.
	public Rect boundingRect
	{
		get
		{
			Vector2 s = Size();
			int col = (int)anchor % 3, row = (int)anchor / 3;
			return new Rect(-s.x * col / 2f, -s.y * (2 - row) / 2f, s.x, s.y);
		}
	}
}

public class exAtlas : UnityEngine.Object
{
	[Serializable]
	public class Element
	{
		public string name;
		public Rect coords;
		public int originalWidth, originalHeight;
	}

	public Element[] elements = new Element[0];

	public int GetIndexByName(string name)
	{
		for (int i = 0; i < elements.Length; i++)
		{
			if (elements[i].name == name) return i;
		}
		return -1;
	}
}

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class exSprite : exPlane
{
	public exAtlas atlas;
	public int index = -1;
	public Color color = Color.white;

	void Awake() { UpdateMesh(); }

	public exAtlas.Element GetCurrentElement()
	{
		return atlas != null && index >= 0 && index < atlas.elements.Length ? atlas.elements[index] : null;
	}

	public void SetSprite(exAtlas atlas, int index, bool useTextureOffset = true)
	{
		this.atlas = atlas;
		this.index = index;
		UpdateMesh();
	}

	protected override Vector2 Size()
	{
		exAtlas.Element el = GetCurrentElement();
		return el == null ? Vector2.zero : new Vector2(el.originalWidth, el.originalHeight);
	}

	void UpdateMesh()
	{
		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter == null) return;
		Rect r = boundingRect;
		exAtlas.Element el = GetCurrentElement();
		Rect c = el == null ? new Rect(0, 0, 0, 0) : el.coords;
		Mesh mesh = filter.mesh;
		mesh.vertices = new[] { new Vector3(r.xMin, r.yMax, 0), new Vector3(r.xMax, r.yMax, 0), new Vector3(r.xMin, r.yMin, 0), new Vector3(r.xMax, r.yMin, 0) };
		mesh.uv = new[] { new Vector2(c.xMin, c.yMax), new Vector2(c.xMax, c.yMax), new Vector2(c.xMin, c.yMin), new Vector2(c.xMax, c.yMin) };
		mesh.triangles = new[] { 0, 1, 2, 1, 3, 2 };
	}
}

public class exSpriteFont : exPlane
{
	const float CharWidth = 20f, LineHeight = 32f;

	public string text = string.Empty;

	protected override Vector2 Size()
	{
		string[] lines = text.Split('\n');
		int longest = 0;
		foreach (string line in lines) longest = Math.Max(longest, line.Length);
		return new Vector2(longest * CharWidth, lines.Length * LineHeight);
	}
}

public class exGUIBorder : UnityEngine.Object { }

public class exSpriteBorder : exPlane
{
	public exGUIBorder guiBorder;
	public exAtlas atlas;
	public int index = -1;
	public float width = 100f, height = 100f;

	public void SetBorder(exGUIBorder border, exAtlas atlas, int index)
	{
		guiBorder = border;
		this.atlas = atlas;
		this.index = index;
	}

	protected override Vector2 Size() { return new Vector2(width, height); }
}

public class exClipping : exPlane
{
	public float width = 100f, height = 100f;

	protected override Vector2 Size() { return new Vector2(width, height); }
}

public class exSpriteAnimClip : UnityEngine.Object { }

public class exSpriteAnimation : MonoBehaviour
{
	public List<exSpriteAnimClip> animations = new List<exSpriteAnimClip>();

	// The clip playing now, if any, and whether it is held.
	public string playing { get; private set; }
	public bool paused { get; private set; }

	/// <summary>
	/// Only checks the name and records it, and nothing changes on any sprite, unlike ex2D, where
	/// Play animates the sprite through the clip's frames.
	/// </summary>
	public void Play(string name)
	{
		if (!animations.Exists(c => c.name == name))
		{
			Debug.LogError("exSpriteAnimation: no clip named " + name);
			return;
		}
		playing = name;
		paused = false;
	}

	public void Pause() { paused = true; }

	public void Resume() { paused = false; }
}
