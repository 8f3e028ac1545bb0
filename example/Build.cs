// Helpers for the scene builders: objects, cameras, texts, sprites, buttons and blank placeholder
// art, placed and filled in as the scenes' inspector values would be.
using System;
using UnityEngine;

public static class Build
{
	public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	// An orthographic camera looking down +z from z -500.
	public static Camera Camera(string name, float size, float x = 0, float y = 0)
	{
		Camera cam = Obj(name, null, x, y, -500).AddComponent<Camera>();
		cam.orthographicSize = size;
		return cam;
	}

	public static TextMesh Text(string name, Transform parent, float x, float y, string text = "")
	{
		TextMesh t = Obj(name, parent, x, y, -1).AddComponent<TextMesh>();
		t.text = text;
		return t;
	}

	public static exSpriteFont Font(string name, Transform parent, float x, float y, string text = "")
	{
		exSpriteFont f = Obj(name, parent, x, y, -1).AddComponent<exSpriteFont>();
		f.text = text;
		return f;
	}

	public static exSprite Sprite(string name, Transform parent, exAtlas atlas, string element, float x = 0, float y = 0)
	{
		int index = atlas.GetIndexByName(element);
		if (index < 0) throw new ArgumentException("atlas has no element " + element);
		exSprite s = Obj(name, parent, x, y).AddComponent<exSprite>();
		s.SetSprite(atlas, index);
		return s;
	}

	// A button of w x h world units whose touch invokes method on target.
	public static ezButton Button(string name, Transform parent, float x, float y, MonoBehaviour target, string method, float w = 120, float h = 60)
	{
		GameObject go = Obj(name, parent, x, y, -2);
		go.AddComponent<BoxCollider>().size = new Vector3(w, h, 1);
		ezButton b = go.AddComponent<ezButton>();
		b.scriptWithMethodToInvoke = target;
		b.methodToInvoke = method;
		return b;
	}

	public static exNumber Number(string name, Transform parent, float x, float y, exAtlas digits, string imgName, bool comma = false, exPlane.Anchor align = exPlane.Anchor.BotLeft)
	{
		exNumber n = Obj(name, parent, x, y, -1).AddComponent<exNumber>();
		n.numAtlas = digits;
		n.imgName = imgName;
		n.comma = comma;
		n.align = align;
		return n;
	}

	// Blank placeholder art: the named elements of w x h pixels, tiled over an empty texture.
	public static exAtlas Atlas(string name, int w, int h, params string[] elements)
	{
		exAtlas atlas = new exAtlas { name = name, elements = new exAtlas.Element[elements.Length] };
		for (int i = 0; i < elements.Length; i++)
		{
			atlas.elements[i] = new exAtlas.Element
			{
				name = elements[i],
				coords = new Rect(i % 16 / 16f, i / 16 / 16f, 1 / 16f, 1 / 16f),
				originalWidth = w,
				originalHeight = h,
			};
		}
		return atlas;
	}

	// Digits imgName0..9 and the comma imgName10.
	public static exAtlas Digits(string imgName, int w, int h)
	{
		string[] names = new string[11];
		for (int i = 0; i < 11; i++) names[i] = imgName + i;
		return Atlas(imgName + "digits", w, h, names);
	}

	public static Texture2D Blank(string name)
	{
		return new Texture2D(64, 64) { name = name };
	}

	public static exSpriteAnimation Animation(GameObject go, params string[] clips)
	{
		exSpriteAnimation anim = go.AddComponent<exSpriteAnimation>();
		foreach (string clip in clips) anim.animations.Add(new exSpriteAnimClip { name = clip });
		return anim;
	}

	// A prefab: built outside the scene, its scripts start only in its instances.
	public static GameObject Prefab(string name, Action<GameObject> fill)
	{
		return Engine.Asset(() =>
		{
			GameObject go = new GameObject(name);
			fill(go);
			return go;
		});
	}
}
