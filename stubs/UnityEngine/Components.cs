// Stand-in for Unity's built-in components and assets: renderers, audio, animation, particles,
// 2D/3D physics bodies and colliders (fields only, no physics step), the camera, and the asset
// types that Resources hands out as blank placeholders.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Sprite : Object { }
	public class Texture : Object { }
	public class Texture2D : Texture
	{
		internal byte[] bytes;
	}
	public class AudioClip : Object { }
	public class TextAsset : Object
	{
		internal string content;
		public string text { get { return content; } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	/// <summary>Records what the game asks of it: the clip, loop and volume, each Play/Stop and one-shot.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		[System.NonSerialized] public bool isPlaying;
		[System.NonSerialized] public int playCount;
		[System.NonSerialized] public List<AudioClip> oneShots = new List<AudioClip>();
		public void Play() { playCount++; isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { oneShots.Add(clip); }
	}

	/// <summary>Records the state last played; speed is kept.</summary>
	public class Animator : Behaviour
	{
		public float speed = 1f;
		[System.NonSerialized] public string state = "";
		public void Play(string stateName) { state = stateName; }
		public void Play(string stateName, int layer) { state = stateName; }
	}

	public class Animation : Behaviour
	{
		[System.NonSerialized] public bool isPlaying;
		public bool Play() { isPlaying = true; return true; }
		public void Stop() { isPlaying = false; }
	}

	public class ParticleSystem : Component
	{
		[System.NonSerialized] public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float gravityScale = 1f;
		public bool isKinematic;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class Collider2D : Behaviour { }

	/// <summary>What the physics engine would pass to OnCollisionEnter/Stay/Exit: the other collider.</summary>
	public class Collision
	{
		public Collision(Collider collider) { this.collider = collider; }
		public Collider collider { get; private set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	/// <summary>An orthographic camera: orthographicSize is half the view's height, aspect its width over height.</summary>
	public class Camera : Behaviour
	{
		internal float orthographicSize = 1f;
		internal float aspect = 720f / 1280f;
		public static Camera main {
			get {
				var go = GameObject.FindWithTag("MainCamera");
				return go != null ? go.GetComponent<Camera>() : null;
			}
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f, (p.y - c.y) / (2 * orthographicSize) + 0.5f, p.z - c.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 c = transform.position;
			return new Vector3((v.x - 0.5f) * 2 * orthographicSize * aspect + c.x, (v.y - 0.5f) * 2 * orthographicSize + c.y, v.z + c.z);
		}
	}
}
