// Stand-in for the Unity 4 components and assets the game uses: Camera (orthographic),
// colliders, renderers, meshes, audio, animation, particles, texts and textures. Nothing is
// drawn or heard; each keeps the state that the game and the host read back.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public Rect rect = new Rect(0, 0, 1, 1);

		// The camera named "Main Camera", as the tagged main camera of the game's scenes.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.Objects())
				{
					if (go.name != "Main Camera" || !go.activeInHierarchy) continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
		public float aspect { get { return pixelRect.width / pixelRect.height; } }

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Rect r = pixelRect;
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(r.x + (v.x / (orthographicSize * aspect) + 1f) * r.width / 2f,
				r.y + (v.y / orthographicSize + 1f) * r.height / 2f, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Rect r = pixelRect;
			Vector3 v = new Vector3(((p.x - r.x) / r.width * 2f - 1f) * orthographicSize * aspect,
				((p.y - r.y) / r.height * 2f - 1f) * orthographicSize, p.z);
			return transform.position + transform.rotation * v;
		}
	}

	public class Collider : Component
	{
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public sealed class SphereCollider : Collider
	{
		public float radius = 0.5f;
		public Vector3 center;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
				return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
			}
		}
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)));
			}
		}
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Color color = Color.white;
		[SerializeField] Dictionary<string, float> floats = new Dictionary<string, float>();

		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
			color = source.color;
			floats = new Dictionary<string, float>(source.floats);
		}

		public void SetFloat(string property, float value) { floats[property] = value; }
	}

	public class Renderer : Component
	{
		public Material sharedMaterial = new Material();
		bool ownMaterial;

		// As in Unity, the first use gives this renderer its own copy of the material.
		public Material material
		{
			get
			{
				if (!ownMaterial)
				{
					sharedMaterial = new Material(sharedMaterial);
					ownMaterial = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; ownMaterial = true; }
		}
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		Color[] cols = new Color[0];
		int[] tris = new int[0];

		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])cols.Clone(); } set { cols = (Color[])value.Clone(); } }
		public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); } }

		/// <summary>
		/// Empty here, so no normals are computed, whereas Unity derives them from the vertices and
		/// triangles.
		/// </summary>
		public void RecalculateNormals() { }
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh;
		bool ownMesh;

		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null) sharedMesh = new Mesh();
				else if (!ownMesh)
				{
					Mesh copy = new Mesh { name = sharedMesh.name, vertices = sharedMesh.vertices, uv = sharedMesh.uv, colors = sharedMesh.colors, triangles = sharedMesh.triangles };
					sharedMesh = copy;
				}
				ownMesh = true;
				return sharedMesh;
			}
			set { sharedMesh = value; ownMesh = true; }
		}
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public sealed class Texture2D : Texture
	{
		/// <summary>
		/// Only the size is kept and there is no pixel data behind it, unlike a Unity texture.
		/// </summary>
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public sealed class AudioClip : Object { }

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public bool isPlaying { get; private set; }

		/// <summary>
		/// isPlaying stays true until Stop, even for a clip that does not loop, whereas Unity
		/// clears it when the clip ends.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip sound) { }
	}

	public sealed class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Always returns true and reports playing, even with no clip, whereas Unity's
		/// Animation.Play returns false when there is no default clip to play.
		/// </summary>
		public bool Play() { isPlaying = true; return true; }
		public void Stop() { isPlaying = false; }
	}

	public sealed class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Pause() { }
		public void Clear() { }
	}

	public sealed class TextMesh : Component
	{
		public string text = string.Empty;
	}

	public sealed class GUIText : Behaviour
	{
		public string text = string.Empty;
	}
}
