// Stand-in for the Unity engine's sound, particle, renderer and mesh components (UnityEngine): they hold
// what the game sets; a sound that plays prints the object's name.
using System.Linq;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public bool mute, loop;
		public float volume = 1, pitch = 1;

		public void Play () { Debug.Log ("audio: " + name + (mute ? " (muted)" : "")); }
	}

	public class ParticleSystem : Component
	{
		public float emissionRate, startSpeed;

		public void Play () { }
	}

	public class Shader
	{
		public string name;

		public static Shader Find (string name) { return new Shader { name = name }; }
	}

	public class Material
	{
		public Shader shader = Shader.Find ("Diffuse");
		public Color color;
	}

	// Its bounds are those of a unit cube on its transform.
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] materials = { new Material () };

		public Material material { get { return materials [0]; } set { materials [0] = value; } }
		public Bounds bounds { get { return Bounds.Of (transform, Vector3.zero, new Vector3 (1, 1, 1)); } }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh = new Mesh ();
	}

	// vertices and uv are copied in and out.
	public class Mesh
	{
		Vector3[] v = new Vector3[0];
		Vector2[] u = new Vector2[0];

		public Vector3[] vertices { get { return v.ToArray (); } set { v = value.ToArray (); } }
		public Vector2[] uv { get { return u.ToArray (); } set { u = value.ToArray (); } }
		public void RecalculateBounds () { }
	}
}
