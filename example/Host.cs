// The host's commands: frames and seconds of play, taps, drags, the back key, scene loads and a
// listing of what the screen shows. Tests drive the game through the same calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Host
{
	public static string Run(string line)
	{
		string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (w[0])
			{
				case "frames": Frames(int.Parse(w[1])); return string.Empty;
				case "seconds": Seconds(F(w[1])); return string.Empty;
				case "tap":
					if (w.Length == 3) Tap(new Vector2(F(w[1]), F(w[2])));
					else if (w.Length == 2) return Tap(w[1]) ? string.Empty : w[1] + " is not on screen";
					else Tap(new Vector2(Screen.width / 2f, Screen.height / 2f));
					return string.Empty;
				case "drag": Drag(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[3]), F(w[4]))); return string.Empty;
				case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); return string.Empty;
				case "scene": Scene(w[1]); return string.Empty;
				case "show": return Show();
			}
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
		{
			return "bad command: " + line;
		}
		return "unknown command: " + line;
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	public static void Frames(int n)
	{
		for (int i = 0; i < n && !Engine.quitRequested; i++) Engine.Step();
	}

	public static void Seconds(float s) { Frames(Mathf.RoundToInt(s / Time.frameTime)); }

	// A finger down for one frame and up the next, at screen pixels (origin bottom left).
	public static void Tap(Vector2 p)
	{
		Input.SetTouch(p, TouchPhase.Began);
		Engine.Step();
		Input.SetTouch(p, TouchPhase.Ended);
		Engine.Step();
	}

	// A tap on the named object, when it is on screen: a finger can't touch anywhere else.
	public static bool Tap(string path)
	{
		GameObject go = Find(path);
		if (go == null) return false;
		Vector2 p = ScreenPoint(go);
		if (p.x < 0 || p.x > Screen.width || p.y < 0 || p.y > Screen.height) return false;
		Tap(p);
		return true;
	}

	public static void Drag(Vector2 from, Vector2 to)
	{
		const int steps = 8;
		Input.SetTouch(from, TouchPhase.Began);
		Engine.Step();
		for (int i = 1; i <= steps; i++)
		{
			Input.SetTouch(from + (to - from) * ((float)i / steps), TouchPhase.Moved);
			Engine.Step();
		}
		Input.SetTouch(to, TouchPhase.Ended);
		Engine.Step();
	}

	public static void Key(KeyCode key)
	{
		Input.PressKey(key);
		Engine.Step();
	}

	public static void Scene(string name)
	{
		Application.LoadLevel(name);
		Engine.Step();
	}

	// The object whose name, with its parents' names before it, ends with the path a/b/c; an
	// active one first.
	public static GameObject Find(string path)
	{
		string[] parts = path.Split('/');
		GameObject found = null;
		foreach (GameObject go in Engine.Objects())
		{
			Transform t = go.transform;
			int i = parts.Length - 1;
			while (i >= 0 && t != null && t.name == parts[i])
			{
				t = t.parent;
				i--;
			}
			if (i >= 0) continue;
			if (go.activeInHierarchy) return go;
			if (found == null) found = go;
		}
		return found;
	}

	// Where the object shows on screen: its collider's centre, through its button's camera or the
	// main camera.
	public static Vector2 ScreenPoint(GameObject go)
	{
		ezButton button = go.GetComponent<ezButton>();
		Camera cam = button != null && button.cam != null ? button.cam : Camera.main;
		Vector3 p = go.collider != null ? go.collider.bounds.center : go.transform.position;
		return cam.WorldToScreenPoint(p);
	}

	public static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }

	// The scene, then every text on screen: TextMesh, exSpriteFont, GUIText, exNumber, and the
	// GUI buttons drawn in the last frame.
	public static string Show()
	{
		List<string> lines = new List<string> { "scene " + Engine.sceneName };
		Camera[] cams = Engine.Objects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).Where(c => c != null && c.enabled).ToArray();
		foreach (GameObject go in Engine.Objects())
		{
			if (!go.activeInHierarchy || !cams.Any(c => OnScreen(c, go.transform.position))) continue;
			string text = Text(go);
			if (!string.IsNullOrEmpty(text)) lines.Add(Path(go.transform) + ": " + text.Replace("\n", " / "));
		}
		foreach (KeyValuePair<Rect, string> b in GUI.Buttons()) lines.Add("button " + b.Value + " " + b.Key);
		return string.Join("\n", lines);
	}

	static bool OnScreen(Camera cam, Vector3 p)
	{
		Vector3 s = cam.WorldToScreenPoint(p);
		return s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height;
	}

	static string Text(GameObject go)
	{
		TextMesh tm = go.GetComponent<TextMesh>();
		if (tm != null) return tm.text;
		exSpriteFont font = go.GetComponent<exSpriteFont>();
		if (font != null) return font.text;
		GUIText gt = go.GetComponent<GUIText>();
		if (gt != null) return gt.text;
		exNumber num = go.GetComponent<exNumber>();
		return num == null ? null : num.comma ? num.number.ToString("n0") : num.number.ToString();
	}
}
