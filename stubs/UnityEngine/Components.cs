// Stand-in for Unity's engine: camera, and art and sound as blank placeholders; nothing is drawn
// or heard, but sizes, animation states and clip times follow game time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;

		// The loaded scene's first active camera.
		public static Camera main
		{
			get {
				foreach (GameObject go in Player.objects) {
					Camera camera = go.GetComponent<Camera>();
					if (camera != null && go.activeInHierarchy) {
						return camera;
					}
				}
				return null;
			}
		}

		// Screen pixels (origin bottom left) to world: the screen centre is the camera's position.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float height = orthographicSize * 2f;
			float width = height * Screen.width / Screen.height;
			Vector3 center = transform.position;
			return new Vector3(center.x + (position.x / Screen.width - 0.5f) * width,
				center.y + (position.y / Screen.height - 0.5f) * height, center.z + position.z);
		}
	}

	// A blank sprite: a name and a size in world units.
	public class Sprite : Object
	{
		public Sprite(string name, float width, float height)
		{
			this.name = name;
			bounds = new Bounds(new Vector3(), new Vector3(width, height, 0f));
		}

		public Bounds bounds { get; }
	}

	public class Material
	{
		public Color color = Color.white;
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;

		public Material material { get; private set; } = new Material();

		internal override void Cloned()
		{
			material = new Material { color = material.color };
		}
	}

	// Plays its named states in order from when it joins the scene, holding the last one.
	public class Animator : Behaviour
	{
		private List<KeyValuePair<string, float>> m_states = new List<KeyValuePair<string, float>>();
		private Dictionary<string, int> m_integers = new Dictionary<string, int>();
		private double m_start = Player.Now;

		public string lastTrigger { get; private set; }

		public IReadOnlyDictionary<string, int> integers { get { return m_integers; } }

		public void AddState(string name, float seconds)
		{
			m_states.Add(new KeyValuePair<string, float>(name, seconds));
		}

		public void SetTrigger(string name)
		{
			lastTrigger = name;
		}

		public void SetInteger(string name, int value)
		{
			m_integers[name] = value;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			double elapsed = Player.Now - m_start;
			string state = null;
			foreach (KeyValuePair<string, float> each in m_states) {
				state = each.Key;
				if (elapsed < each.Value) {
					break;
				}
				elapsed -= each.Value;
			}
			return new AnimatorStateInfo(state);
		}

		internal override void Cloned()
		{
			m_integers = new Dictionary<string, int>();
			m_start = Player.Now;
		}
	}

	public struct AnimatorStateInfo
	{
		private readonly string m_name;

		internal AnimatorStateInfo(string name)
		{
			m_name = name;
		}

		public bool IsName(string name)
		{
			return name == m_name;
		}
	}

	// A silent clip: a name and a length in seconds.
	public class AudioClip : Object
	{
		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		public float length { get; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;

		private bool m_playing;
		private double m_start;

		public void Play()
		{
			m_playing = !(clip is null);
			m_start = Player.Now;
			if (m_playing) {
				Console.WriteLine("play: " + clip.name);
			}
		}

		public void Stop()
		{
			m_playing = false;
		}

		// Until the clip's length has passed, or for ever while looping.
		public bool isPlaying
		{
			get { return m_playing && (loop || Player.Now - m_start < clip.length); }
		}

		// Seconds into the clip.
		public float time
		{
			get { return isPlaying ? (float)((Player.Now - m_start) % clip.length) : 0f; }
		}
	}
}
