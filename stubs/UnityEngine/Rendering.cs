// Stand-in for the engine: textures, materials, shaders, renderers, cameras, lights, render
// settings, particles and gizmos. They keep their values; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; } = 64;
		public virtual int height { get; set; } = 64;
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	/// <summary>A movie whose playing state is kept; its audio is a separate clip.</summary>
	public sealed class MovieTexture : Texture
	{
		public AudioClip audioClip;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
	}

	public sealed class Sprite : Object { }

	/// <summary>
	/// Find never gives null in this stub: any name yields a new shader. Unity's Shader.Find gives
	/// null for a shader it cannot find.
	/// </summary>
	public sealed class Shader : Object
	{
		/// <summary>Compiles nothing: gives a shader of the name asked.</summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	/// <summary>Named colour, texture and float properties; color is "_Color", mainTexture "_MainTex".</summary>
	public class Material : Object
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		public Shader shader;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader == null ? "" : shader.name;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			properties = new Dictionary<string, object>(source.properties);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 GetTextureScale(string name) { return properties.TryGetValue(name + "_Scale", out object v) ? (Vector2)v : new Vector2(1f, 1f); }
		public void SetTextureScale(string name, Vector2 value) { properties[name + "_Scale"] = value; }
		public Vector2 GetTextureOffset(string name) { return properties.TryGetValue(name + "_Offset", out object v) ? (Vector2)v : new Vector2(0f, 0f); }
		public void SetTextureOffset(string name, Vector2 value) { properties[name + "_Offset"] = value; }

		public bool HasProperty(string name) { return properties.ContainsKey(name); }
		public Color GetColor(string name) { return properties.TryGetValue(name, out object v) ? (Color)v : Color.white; }
		public void SetColor(string name, Color value) { properties[name] = value; }
		public Texture GetTexture(string name) { return properties.TryGetValue(name, out object v) ? (Texture)v : null; }
		public void SetTexture(string name, Texture value) { properties[name] = value; }
		public float GetFloat(string name) { return properties.TryGetValue(name, out object v) ? (float)v : 0f; }
		public void SetFloat(string name, float value) { properties[name] = value; }
	}

	/// <summary>material and materials copy the shared materials on first use, then give the same copies.</summary>
	public class Renderer : Component
	{
		public Material[] sharedMaterials = new Material[0];
		[System.NonSerialized] bool instanced;

		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					for (int i = 0; i < sharedMaterials.Length; i++)
						if (sharedMaterials[i] != null) sharedMaterials[i] = new Material(sharedMaterials[i]) { name = sharedMaterials[i].name + " (Instance)" };
					instanced = true;
				}
				return (Material[])sharedMaterials.Clone();
			}
			set
			{
				sharedMaterials = (Material[])value.Clone();
				instanced = true;
			}
		}

		public Material material
		{
			get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
			set
			{
				Material[] m = materials;
				if (m.Length == 0) m = new Material[1];
				m[0] = value;
				materials = m;
			}
		}
	}

	public sealed class MeshRenderer : Renderer { }
	public sealed class SkinnedMeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	/// <summary>The main camera is the first enabled camera tagged MainCamera on an active object.</summary>
	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float aspect = 4f / 3f;

		public static Camera main
		{
			get
			{
				foreach (Camera c in (Camera[])FindObjectsOfType(typeof(Camera)))
					if (c.enabled && c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}

		/// <summary>Perspective projection: x and y from 0 to 1 across the view, z the depth (negative behind).</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float depth = local.z == 0f ? 1E-06f : local.z;
			return new Vector3(0.5f + local.x / (depth * halfHeight * aspect) * 0.5f, 0.5f + local.y / (depth * halfHeight) * 0.5f, local.z);
		}
	}

	public sealed class Light : Behaviour
	{
		public float intensity = 1f;
	}

	public enum FogMode { Linear = 1, Exponential, ExponentialSquared }

	public static class RenderSettings
	{
		public static Color ambientLight;
		public static bool fog;
		public static Color fogColor;
		public static float fogDensity;
		public static float fogStartDistance;
		public static float fogEndDistance;
		public static FogMode fogMode = FogMode.ExponentialSquared;
		public static Material skybox;
	}

	public sealed class ParticleSystem : Component
	{
		/// <summary>
		/// isPlaying stays false until Play is called, because this stub has no play on awake. A
		/// Unity particle system starts playing on its own by default.
		/// </summary>
		[System.NonSerialized] bool playing;
		bool looping = true;

		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }

		public MainModule main { get { return new MainModule(this); } }

		/// <summary>A view of the system: what is written goes through to it.</summary>
		public struct MainModule
		{
			readonly ParticleSystem system;
			internal MainModule(ParticleSystem system) { this.system = system; }
			public bool loop
			{
				get { return system.looping; }
				set { system.looping = value; }
			}
		}
	}

	/// <summary>Draws nothing.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
