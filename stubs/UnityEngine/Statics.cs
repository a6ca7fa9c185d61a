// A stand-in for the Unity engine (UnityEngine): the static services the scripts call.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {

	/// <summary>
	/// Scene loads take effect at the end of the frame. The data paths are folders that the host or
	/// a test points where it likes; both start at the working folder.
	/// </summary>
	public static class Application {

		public static string dataPath = Directory.GetCurrentDirectory();

		public static string persistentDataPath = Directory.GetCurrentDirectory();

		public static int loadedLevel {
			get { return PlayerLoop.loadedLevel; }
		}

		public static void LoadLevel(string name) {
			PlayerLoop.LoadLevel(name);
		}

		public static void LoadLevel(int index) {
			PlayerLoop.LoadLevel(PlayerLoop.SceneNames[index]);
		}

		public static void Quit() {
			PlayerLoop.QuitRequested = true;
		}
	}

	/// <summary>
	/// Reads the game's Resources folder beside the program: PATH.txt as a TextAsset, PATH.wav as
	/// an AudioClip named after the file.
	/// </summary>
	public static class Resources {

		public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static T Load<T>(string path) where T : Object {
			string file = Path.Combine(Root, path);
			if (typeof(T) == typeof(TextAsset) && File.Exists(file + ".txt")) {
				return (T)(Object)new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + ".txt") };
			}
			if (typeof(T) == typeof(AudioClip) && File.Exists(file + ".wav")) {
				return (T)(Object)new AudioClip { name = Path.GetFileName(path) };
			}
			return null;
		}
	}

	public static class Time {

		public static float deltaTime {
			get { return PlayerLoop.DeltaTime; }
		}
	}

	/// <summary>
	/// The keys and axes that the host (or a test) holds this frame. With no pad, axes are 0.
	/// </summary>
	public static class Input {

		private static HashSet<KeyCode> held = new HashSet<KeyCode>();
		private static HashSet<KeyCode> previous = new HashSet<KeyCode>();
		private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static bool GetKey(KeyCode key) {
			return held.Contains(key);
		}

		/// <summary>
		/// Held now, and not in the previous frame.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) {
			return held.Contains(key) && !previous.Contains(key);
		}

		public static float GetAxis(string axisName) {
			float value;
			return axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static void SetKeys(IEnumerable<KeyCode> keys) {
			held = new HashSet<KeyCode>(keys);
		}

		public static void SetAxis(string axisName, float value) {
			axes[axisName] = value;
		}

		internal static void EndFrame() {
			previous = new HashSet<KeyCode>(held);
		}
	}

	/// <summary>
	/// Unity's own numbers for the names used; the key config file stores them.
	/// </summary>
	public enum KeyCode {
		None = 0,
		Space = 32,
		C = 99,
		X = 120,
		Z = 122,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		JoystickButton0 = 330,
		JoystickButton1 = 331,
		JoystickButton2 = 332,
		JoystickButton3 = 333,
		JoystickButton4 = 334,
		JoystickButton5 = 335,
		JoystickButton6 = 336,
		JoystickButton7 = 337,
		JoystickButton8 = 338,
		JoystickButton9 = 339,
		JoystickButton10 = 340,
		JoystickButton11 = 341,
		JoystickButton12 = 342,
		JoystickButton13 = 343,
		JoystickButton14 = 344,
		JoystickButton15 = 345,
		JoystickButton16 = 346,
		Joystick1Button0 = 350,
		Joystick1Button1 = 351,
		Joystick1Button2 = 352,
		Joystick1Button3 = 353,
		Joystick1Button4 = 354,
		Joystick1Button5 = 355,
		Joystick1Button6 = 356,
		Joystick1Button7 = 357,
		Joystick1Button8 = 358,
		Joystick1Button9 = 359,
		Joystick1Button10 = 360,
		Joystick1Button11 = 361,
		Joystick1Button12 = 362,
		Joystick1Button13 = 363,
		Joystick1Button14 = 364,
		Joystick1Button15 = 365,
		Joystick1Button16 = 366
	}

	public static class Debug {

		public static void Log(object message) {
			PlayerLoop.Output(message == null ? "Null" : message.ToString());
		}

		public static void LogException(Exception exception) {
			PlayerLoop.Report(exception);
		}
	}

	public static class Mathf {

		public static int Max(int a, int b) {
			return Math.Max(a, b);
		}

		public static float Max(float a, float b) {
			return Math.Max(a, b);
		}

		public static int Min(int a, int b) {
			return Math.Min(a, b);
		}

		public static float Ceil(float f) {
			return (float)Math.Ceiling(f);
		}

		/// <summary>
		/// t is clamped to 0..1.
		/// </summary>
		public static float Lerp(float a, float b, float t) {
			t = Math.Max(0f, Math.Min(1f, t));
			return a + (b - a) * t;
		}
	}

	public static class LayerMask {

		private static readonly string[] LAYERS = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "BG", "Front" };

		public static int NameToLayer(string layerName) {
			return Array.IndexOf(LAYERS, layerName);
		}
	}

	/// <summary>
	/// Yielded by a coroutine to wait that many seconds of game time.
	/// </summary>
	public class WaitForSeconds {

		internal readonly float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}
}
