// Stand-in for the Unity engine's built-in components and assets (renderers, colliders, rigid bodies,
// animator, audio, textures, fonts, text assets), written from the game's calls: plain data, nothing is
// drawn or heard. 2D bodies, colliders and the animator's events are stepped by Simulation.cs.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat
	{
		ARGB32 = 5
	}

	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		private byte[] m_vEncoded = Array.Empty<byte>();

		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		/// <summary>Keeps the image bytes; takes the size from a PNG header when there is one.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			m_vEncoded = data;
			if (data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			}
			return true;
		}

		/// <summary>The bytes last loaded into the texture (nothing is drawn, so nothing else is there).</summary>
		public byte[] EncodeToPNG() => m_vEncoded;
	}

	public class Font : Object
	{
	}

	public class Material : Object
	{
		private readonly Dictionary<string, Vector2> m_vOffsets = new Dictionary<string, Vector2>();

		public Texture mainTexture { get; set; }
		public Vector2 mainTextureScale { get; set; } = Vector2.one;
		public Vector2 GetTextureOffset(string propertyName) => m_vOffsets.TryGetValue(propertyName, out Vector2 v) ? v : Vector2.zero;
		public void SetTextureOffset(string propertyName, Vector2 offset) => m_vOffsets[propertyName] = offset;
	}

	public class TextAsset : Object
	{
		internal byte[] m_vBytes = Array.Empty<byte>();

		public TextAsset() { }
		internal TextAsset(string sName, byte[] vBytes) { name = sName; m_vBytes = vBytes; }

		public byte[] bytes => m_vBytes;
		public string text => Encoding.UTF8.GetString(m_vBytes);
		public override string ToString() => text;
	}

	public class AudioClip : Object
	{
		private float[] m_vData = Array.Empty<float>();

		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public bool isReadyToPlay => true;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, m_vData = new float[lengthSamples * channels] };

		public bool GetData(float[] data, int offsetSamples)
		{
			Array.Copy(m_vData, offsetSamples * channels, data, 0, Math.Min(data.Length, m_vData.Length - offsetSamples * channels));
			return true;
		}

		public bool SetData(float[] data, int offsetSamples)
		{
			Array.Copy(data, 0, m_vData, offsetSamples * channels, Math.Min(data.Length, m_vData.Length - offsetSamples * channels));
			return true;
		}
	}

	public class Renderer : Component
	{
		private Material m_pMaterial;

		public Bounds bounds { get; set; }
		public Material material { get => m_pMaterial ??= new Material(); set => m_pMaterial = value; }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Camera : Behaviour
	{
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
	}

	public class Animator : Behaviour
	{
		private readonly Dictionary<string, bool> m_vBools = new Dictionary<string, bool>();
		/// <summary>Seconds played of each clip that plays while its bool is true (Simulation.cs).</summary>
		internal readonly Dictionary<string, float> m_vClipTimes = new Dictionary<string, float>();

		public float speed { get; set; } = 1f;
		public bool GetBool(string name) => m_vBools.TryGetValue(name, out bool b) && b;
		public void SetBool(string name, bool value) => m_vBools[name] = value;
	}

	/// <summary>Playback state only: nothing is heard.</summary>
	public class AudioSource : Behaviour
	{
		public float time { get; set; }
		public float volume { get; set; } = 1f;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; time = 0; }
		public void Pause() => isPlaying = false;
		public void UnPause() => isPlaying = true;
		public void Stop() { isPlaying = false; time = 0; }
	}

	public class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
	}

	public class ParticleSystem : Component
	{
		public void Clear(bool withChildren = true) { }
	}

	public class Collider : Component
	{
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
	}

	public class Collision2D
	{
	}

	/// <summary>A 2D body of unit mass, moved each frame by Simulation.cs (angular velocity is kept, nothing turns).</summary>
	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public float gravityScale { get; set; } = 1f;
		public bool isKinematic { get; set; }

		/// <summary>A force acts for one fixed step (0.02 s, the engine's default): the velocity changes by force * 0.02.</summary>
		public void AddForce(Vector2 force) => velocity += force * 0.02f;
	}
}
