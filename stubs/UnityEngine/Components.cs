// A stand-in for the Unity engine (UnityEngine): the built-in components the scripts use. They
// render and play nothing; the audio source tells the host what plays.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	/// <summary>
	/// A text on the screen; its transform's position is in viewport units.
	/// </summary>
	public class GUIText : Component {

		public string text { get; set; }

		public int fontSize { get; set; }

		public Color color { get; set; }

		public FontStyle fontStyle { get; set; }

		public GUIText() {
			text = string.Empty;
			color = Color.white;
		}

		internal override void CopyFrom(Component original, Func<object, object> remap) {
			GUIText o = (GUIText)original;
			text = o.text;
			fontSize = o.fontSize;
			color = o.color;
			fontStyle = o.fontStyle;
		}
	}

	public class Material {

		private readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		private readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

		public Color color { get; set; }

		public Material() {
			color = Color.white;
		}

		public Material(Material source) {
			color = source.color;
			offsets = new Dictionary<string, Vector2>(source.offsets);
			scales = new Dictionary<string, Vector2>(source.scales);
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) {
			offsets[propertyName] = offset;
		}

		public void SetTextureScale(string propertyName, Vector2 scale) {
			scales[propertyName] = scale;
		}

		public Vector2 GetTextureScale(string propertyName) {
			Vector2 scale;
			return scales.TryGetValue(propertyName, out scale) ? scale : new Vector2(1f, 1f);
		}
	}

	/// <summary>
	/// Holds materials; one unless the host gives it more.
	/// </summary>
	public class Renderer : Component {

		public Material[] materials { get; set; }

		public Renderer() {
			materials = new Material[] { new Material() };
		}

		public Material material {
			get { return materials[0]; }
			set { materials[0] = value; }
		}

		internal override void CopyFrom(Component original, Func<object, object> remap) {
			Renderer o = (Renderer)original;
			materials = Array.ConvertAll(o.materials, m => new Material(m));
		}
	}

	public class Mesh : Object {

		public Vector3[] vertices { get; set; }

		public Vector2[] uv { get; set; }

		public int[] triangles { get; set; }

		public void Clear() {
			vertices = new Vector3[0];
			uv = new Vector2[0];
			triangles = new int[0];
		}

		public void RecalculateNormals() {
		}

		public void RecalculateBounds() {
		}
	}

	public class MeshFilter : Component {

		public Mesh sharedMesh { get; set; }

		internal override void CopyFrom(Component original, Func<object, object> remap) {
			sharedMesh = ((MeshFilter)original).sharedMesh;
		}
	}

	public class ParticleSystem : Component {

		public Color startColor { get; set; }

		internal override void CopyFrom(Component original, Func<object, object> remap) {
			startColor = ((ParticleSystem)original).startColor;
		}
	}

	public class Camera : Component {

		/// <summary>
		/// The first active camera.
		/// </summary>
		public static Camera main {
			get { return (Camera)FindObjectOfType(typeof(Camera)); }
		}

		/// <summary>
		/// A plain linear map from world units to the viewport, with the world origin near the top left.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 position) {
			return new Vector3(0.05f + position.x * 0.09f, 0.85f + position.y * 0.09f, position.z);
		}
	}

	/// <summary>
	/// A sound, named after its file.
	/// </summary>
	public class AudioClip : Object {
	}

	public class TextAsset : Object {

		public string text { get; internal set; }
	}

	/// <summary>
	/// Plays nothing: it tells the host "sound: NAME" for a one-shot and "music: NAME" for Play.
	/// </summary>
	public class AudioSource : Component {

		public AudioClip clip { get; set; }

		public float volume { get; set; }

		public bool loop { get; set; }

		public bool isPlaying { get; private set; }

		public AudioSource() {
			volume = 1f;
		}

		public void Play() {
			isPlaying = true;
			PlayerLoop.Output("music: " + (clip == null ? "(none)" : clip.name));
		}

		public void Stop() {
			isPlaying = false;
		}

		public void PlayOneShot(AudioClip clip) {
			if (clip == null) {
				Debug.Log("PlayOneShot was called with a null AudioClip.");
				return;
			}
			PlayerLoop.Output("sound: " + clip.name);
		}

		internal override void CopyFrom(Component original, Func<object, object> remap) {
			AudioSource o = (AudioSource)original;
			clip = o.clip;
			volume = o.volume;
			loop = o.loop;
		}
	}
}
