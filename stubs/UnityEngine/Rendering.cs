// Stand-in for the Unity engine (UnityEngine Camera, renderers, Sprite, Texture2D, Animator, AudioSource, Physics): plain implementation for running the game's scripts here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Orthographic camera; screen 1080x1920; 100 px per world unit at orthographicSize 9.6; screen centre = camera x/y.
	public class Camera : Behaviour
	{
		internal static Camera defaultCamera;

		public float orthographicSize = 9.6f;

		// The first active, enabled Camera tagged "MainCamera"; else a default one ("Main Camera" at (0,0,-10),
		// DontDestroyOnLoad) made on demand.
		public static Camera main
		{
			get
			{
				Camera fallback = null;
				foreach (Camera c in Engine.SceneComponents<Camera>())
				{
					if (!c.enabledField || !c.go.activeInHierarchy || !c.go.CompareTag("MainCamera"))
						continue;
					if (c != defaultCamera)
						return c;
					fallback = c;
				}
				if (fallback != null)
					return fallback;
				// Unity returns null when no enabled camera on an active object is tagged
				// MainCamera; this stub creates one instead.
				GameObject go = new GameObject("Main Camera");
				go.tag = "MainCamera";
				go.dontDestroyOnLoad = true;
				go.transform.position = new Vector3(0f, 0f, -10f);
				defaultCamera = go.AddComponent<Camera>();
				return defaultCamera;
			}
		}

		float PixelsPerUnit => Screen.height / 2f / orthographicSize;

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 cam = transform.position;
			float ppu = PixelsPerUnit;
			return new Vector3(cam.x + (position.x - Screen.width / 2f) / ppu, cam.y + (position.y - Screen.height / 2f) / ppu, cam.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 cam = transform.position;
			float ppu = PixelsPerUnit;
			return new Vector3((position.x - cam.x) * ppu + Screen.width / 2f, (position.y - cam.y) * ppu + Screen.height / 2f, position.z - cam.z);
		}

		public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), Vector3.forward);
	}

	public struct Ray
	{
		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Transform transform => collider != null ? collider.transform : null;
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center = Vector3.zero;

		/// <summary>
		/// Hides Collider.bounds rather than overriding it, so read through a Collider reference a
		/// BoxCollider gives a zero-size box, unlike Unity.
		/// </summary>
		public new Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				// center is added unscaled and rotation is ignored, whereas Unity transforms
				// center and size into world space and takes the rotated box's extent.
				return new Bounds(transform.position + center, new Vector3(size.x * s.x, size.y * s.y, size.z * s.z));
			}
		}
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity);

		// Hits the active, enabled BoxCollider whose x/y box holds the ray origin; the one with the smallest z wins,
		// ties go to the latest created.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			BoxCollider best = null;
			float bestZ = 0f;
			foreach (BoxCollider b in Engine.SceneComponents<BoxCollider>())
			{
				if (!b.enabled || !b.go.activeInHierarchy)
					continue;
				Bounds bb = b.bounds;
				Vector3 lo = bb.min, hi = bb.max;
				// Only the origin's x/y is tested and the ray direction is ignored, unlike Unity,
				// which casts along the direction.
				if (ray.origin.x < lo.x || ray.origin.x > hi.x || ray.origin.y < lo.y || ray.origin.y > hi.y)
					continue;
				float z = bb.center.z;
				if (Math.Abs(z - ray.origin.z) > maxDistance)
					continue;
				if (best == null || z <= bestZ)
				{
					best = b;
					bestZ = z;
				}
			}
			if (best == null)
				return false;
			hitInfo = new RaycastHit
			{
				collider = best,
				point = new Vector3(ray.origin.x, ray.origin.y, bestZ),
				distance = Math.Abs(bestZ - ray.origin.z)
			};
			return true;
		}
	}

	// ---- renderers ----

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;

		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	/// <summary>
	/// Its bounds are a zero-size box at the transform position, unlike Unity, where they come from
	/// the mesh.
	/// </summary>
	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		Sprite spriteValue;
		Vector2 sizeValue;
		bool sizeSet;

		public Color color = Color.white;

		public Sprite sprite
		{
			get => spriteValue;
			set => spriteValue = value;
		}

		// Follows the sprite's world size until set.
		public Vector2 size
		{
			get => sizeSet || spriteValue == null ? sizeValue : new Vector2(spriteValue.rect.width / spriteValue.pixelsPerUnit, spriteValue.rect.height / spriteValue.pixelsPerUnit);
			set
			{
				sizeValue = value;
				sizeSet = true;
			}
		}

		// Sprite world size (rect / pixelsPerUnit) times the lossy scale, around the transform position.
		public override Bounds bounds
		{
			get
			{
				if (spriteValue == null)
					return new Bounds(transform.position, Vector3.zero);
				Vector3 s = transform.lossyScale;
				Bounds sb = spriteValue.bounds;
				Vector3 c = new Vector3(sb.center.x * s.x, sb.center.y * s.y, 0f);
				// Rotation is ignored, while Unity's bounds enclose the rotated sprite.
				return new Bounds(transform.position + c, new Vector3(Math.Abs(sb.size.x * s.x), Math.Abs(sb.size.y * s.y), 0f));
			}
		}
	}

	// ---- textures and sprites ----

	public enum TextureFormat
	{
		RGBA32 = 4,
		ARGB32 = 5
	}

	public class Texture : Object
	{
		internal int w;
		internal int h;
		public virtual int width => w;
		public virtual int height => h;
	}

	public class Texture2D : Texture
	{
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

		public Texture2D(int width, int height) { w = width; h = height; }

		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			w = width;
			h = height;
			this.format = format;
		}

		// Takes the image size from a PNG (or JPEG) header; false for other data.
		public bool LoadImage(byte[] data)
		{
			if (data == null)
				return false;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
			{
				w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				return true;
			}
			if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < data.Length)
				{
					if (data[i] != 0xFF)
					{
						i++;
						continue;
					}
					byte marker = data[i + 1];
					int len = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = (data[i + 5] << 8) | data[i + 6];
						w = (data[i + 7] << 8) | data[i + 8];
						return true;
					}
					i += 2 + len;
				}
			}
			return false;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Vector2 pivot { get; private set; }

		Sprite() { }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

		// pivot is normalised (0..1) like Unity's Sprite.Create.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite
			{
				texture = texture,
				rect = rect,
				pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
				pixelsPerUnit = pixelsPerUnit,
				name = texture != null ? texture.name : ""
			};
		}

		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
				Vector3 center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}
	}

	// ---- animation and audio: plain state holders ----

	public enum AnimatorControllerParameterType
	{
		Float = 1,
		Int = 3,
		Bool = 4,
		Trigger = 9
	}

	public class AnimatorControllerParameter
	{
		public string name { get; set; }
		public AnimatorControllerParameterType type { get; set; }
	}

	public struct AnimatorStateInfo
	{
		internal string state;
		public bool IsName(string name) => state != null && state == name;
	}

	// parameters: those declared (Engine.AddAnimatorParameters) or ever set. The current state is the last
	// trigger set, or bool set to true.
	public class Animator : Behaviour
	{
		readonly List<AnimatorControllerParameter> declared = new List<AnimatorControllerParameter>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		string lastState;

		public float speed = 1f;

		internal void Declare(string n, AnimatorControllerParameterType type)
		{
			if (declared.Exists(p => p.name == n))
				return;
			declared.Add(new AnimatorControllerParameter { name = n, type = type });
		}

		public AnimatorControllerParameter[] parameters => declared.ToArray();

		public void SetBool(string n, bool value)
		{
			Declare(n, AnimatorControllerParameterType.Bool);
			bools[n] = value;
			if (value)
				lastState = n;
		}

		public bool GetBool(string n) => bools.TryGetValue(n, out bool v) && v;

		public void SetTrigger(string n)
		{
			Declare(n, AnimatorControllerParameterType.Trigger);
			lastState = n;
		}

		/// <summary>
		/// layerIndex is ignored, so every layer reports the same last-set name.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = lastState };
	}

	public class AudioClip : Object
	{
		AudioClip() { }

		/// <summary>
		/// Only the name is kept; unlike Unity, the clip has no samples, channels or frequency.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name };
	}

	// playCount counts Play() calls; isPlaying is true from Play() until Stop().
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public int playCount;
		bool playing;

		/// <summary>
		/// Stays true after a non-looping clip would have ended, until Stop is called, unlike
		/// Unity.
		/// </summary>
		public bool isPlaying => playing;

		public void Play()
		{
			playCount++;
			playing = true;
		}

		public void Stop() => playing = false;
	}
}
