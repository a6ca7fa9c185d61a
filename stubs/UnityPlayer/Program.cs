// The console player: a stand-in for the Unity player, the host program that runs the game. It
// builds the scenes (Scenes.cs), runs frames at 1/60 s, takes the keyboard from standard input and
// prints the screen as text. Tests drive the same calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Torrivik.Game;
using UnityEngine;

namespace UnityPlayer {

	/// <summary>
	/// Runs the game. Each input line is `KEYS [FRAMES]`: KEYS is `-` for nothing held, or KeyCode
	/// names and axis values (`Vertical=-1`) joined by `+`, held for FRAMES frames (default 1).
	/// </summary>
	public class Player {

		private static readonly Dictionary<Block.Color, char> LETTERS = new Dictionary<Block.Color, char> {
			{ Block.Color.BLUE, 'B' }, { Block.Color.GREEN, 'G' }, { Block.Color.ORANGE, 'O' }, { Block.Color.PURPLE, 'P' },
			{ Block.Color.RED, 'R' }, { Block.Color.SKYBLUE, 'S' }, { Block.Color.YELLOW, 'Y' }, { Block.Color.TRANSPARENT, '#' },
			{ Block.Color.GHOST, '+' }, { Block.Color.NULL, 'x' },
		};

		/// <summary>
		/// The pad's stick, read by the game's AxisHButton and AxisVButton.
		/// </summary>
		private static readonly string[] AXES = { "Horizontal", "Vertical" };

		public Player() {
			Scenes.MakePrefabs();
			PlayerLoop.SceneNames = Scenes.NAMES;
			PlayerLoop.SceneBuilder = Scenes.Build;
		}

		/// <summary>
		/// Loads the first scene, whose GameController loads the title.
		/// </summary>
		public void Boot() {
			PlayerLoop.LoadLevelNow("boot");
		}

		/// <summary>
		/// Holds the keys and axes for that many frames; stops early when the game quits. An axis
		/// that keys leaves out is 0.
		/// </summary>
		public void Step(string keys, int frames = 1) {
			string[] tokens = keys == "-" ? new string[0] : keys.Split('+');
			KeyCode[] held = tokens.Where(k => !k.Contains("=")).Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray();
			float[] values = new float[AXES.Length];
			foreach (string[] axis in tokens.Where(k => k.Contains("=")).Select(k => k.Split('='))) {
				values[Array.FindIndex(AXES, a => a.Equals(axis[0], StringComparison.OrdinalIgnoreCase))] = float.Parse(axis[1], CultureInfo.InvariantCulture);
			}
			for (int i = 0; i < frames && !PlayerLoop.QuitRequested; i++) {
				Input.SetKeys(held);
				for (int a = 0; a < AXES.Length; a++) {
					Input.SetAxis(AXES[a], values[a]);
				}
				PlayerLoop.Frame();
			}
		}

		/// <summary>
		/// A KeyCode name, or an axis set to a number: Vertical=-1.
		/// </summary>
		private static bool IsToken(string token) {
			float value;
			string[] axis = token.Split('=');
			return axis.Length == 2 ? AXES.Contains(axis[0], StringComparer.OrdinalIgnoreCase)
				&& float.TryParse(axis[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value)
				: Enum.GetNames(typeof(KeyCode)).Contains(token, StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Runs one input line; false when it can't be read.
		/// </summary>
		public bool Run(string line) {
			string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			int frames = 1;
			if (parts.Length == 0 || parts.Length > 2 || parts.Length == 2 && (!int.TryParse(parts[1], out frames) || frames < 1)) {
				return false;
			}
			if (parts[0] != "-" && !parts[0].Split('+').All(IsToken)) {
				return false;
			}
			Step(parts[0], frames);
			return true;
		}

		/// <summary>
		/// The texts of the active GUITexts, top to bottom, with the colour of those not white, then
		/// the active blocks as a grid, a letter a colour.
		/// </summary>
		public string Screen() {
			StringBuilder sb = new StringBuilder();
			List<GameObject> live = PlayerLoop.LiveObjects.Where(go => go.activeInHierarchy).ToList();
			var texts = live.Select(go => go.guiText).Where(t => t != null && t.text != string.Empty)
				.GroupBy(t => Math.Round(t.transform.position.y, 2)).OrderByDescending(g => g.Key);
			foreach (var row in texts) {
				sb.AppendLine(string.Join("  ", row.OrderBy(t => t.transform.position.x).Select(Label)));
			}
			var buttons = live.Select(go => go.GetComponent<OperationBtn>()).Where(b => b != null);
			if (buttons.Any()) {
				sb.AppendLine(string.Join("  ", buttons.Select(b => b.Selected ? "[" + b.name + "]" : b.name)));
			}
			Dictionary<(int, int), char> cells = new Dictionary<(int, int), char>();
			// Far to near, so the nearer block wins a shared cell: the piece over its ghost.
			foreach (GameObject go in live.OrderByDescending(go => go.transform.position.z)) {
				(int, int) at = Cell(go);
				Block block = go.GetComponent<Block>();
				ToolBlock tool = go.GetComponent<ToolBlock>();
				Field field = go.GetComponent<Field>();
				if (block != null && go.name != "Color" && block.BlockColor != Block.Color.NULL) {
					cells[at] = LETTERS[block.BlockColor];
				} else if (tool != null) {
					cells[at] = LETTERS[tool.color];
				} else if (field != null) {
					for (int y = 0; y <= 20; y++) {
						cells[(at.Item1, at.Item2 + y)] = y == 0 ? '+' : '|';
						cells[(at.Item1 + 11, at.Item2 + y)] = y == 0 ? '+' : '|';
					}
					for (int x = 1; x <= 10; x++) {
						cells[(at.Item1 + x, at.Item2)] = '-';
					}
				}
			}
			foreach (GameObject go in live) {
				(int, int) at = Cell(go);
				char under;
				if (go.GetComponent<FieldCursor>() != null || go.GetComponent<ToolCursor>() != null) {
					cells[at] = cells.TryGetValue(at, out under) && char.IsUpper(under) ? char.ToLower(under) : '@';
				} else if (go.GetComponent<DirectionCursor>() != null && go.transform.parent.GetComponent<EditNextController>() != null) {
					cells[at] = go.name == "TriangleUp" ? '^' : 'v';
				} else if (go.name == "Cursor" && go.transform.parent.GetComponent<EditNextController>() != null) {
					cells[at] = '>';
				}
			}
			if (cells.Count > 0) {
				int minX = cells.Keys.Min(c => c.Item1), maxX = cells.Keys.Max(c => c.Item1);
				for (int y = cells.Keys.Max(c => c.Item2); y >= cells.Keys.Min(c => c.Item2); y--) {
					char[] line = new char[maxX - minX + 1];
					for (int x = minX; x <= maxX; x++) {
						char c;
						line[x - minX] = cells.TryGetValue((x, y), out c) ? c : ' ';
					}
					sb.AppendLine(new string(line).TrimEnd());
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// The grid cell of an object's world position; a piece in the next queue sits half a row off.
		/// </summary>
		private static (int, int) Cell(GameObject go) {
			Vector3 p = go.transform.position;
			return ((int)Math.Floor(p.x + 0.5f), (int)Math.Floor(p.y + 0.5f));
		}

		/// <summary>
		/// A text with what stands beside it: the arrows and the colour block of an editor panel, the
		/// mark of a cleared stage button, and its colour when not white.
		/// </summary>
		private static string Label(GUIText text) {
			Transform parent = text.transform.parent;
			Func<string, bool> shown = name => parent != null && parent.GetComponent<EditNextController>() == null
				&& parent.Find(name) != null && parent.Find(name).gameObject.activeSelf;
			string label = text.text.Replace("\n", " / ");
			if (shown("Color") && parent.Find("Color").GetComponent<Block>().BlockColor != Block.Color.NULL) {
				label = "[" + parent.Find("Color").GetComponent<Block>().BlockColor + "]" + label;
			}
			label = (shown("TriangleLeft") ? "< " : "") + label + (shown("TriangleRight") ? " >" : "") + (shown("TriangleUp") ? " ^" : "") + (shown("TriangleDown") ? " v" : "");
			Renderer button = parent == null ? null : parent.GetComponent<Renderer>();
			if (button != null && button.materials.Length > 1 && button.materials[1].GetTextureScale("_MainTex").x < 0) {
				label += "*";
			}
			return text.color == UnityEngine.Color.white ? label : label + "(" + ColorName(text.color) + ")";
		}

		private static string ColorName(UnityEngine.Color c) {
			if (c == UnityEngine.Color.red) {
				return "red";
			}
			return string.Format("{0:0.##},{1:0.##},{2:0.##}", c.r, c.g, c.b);
		}

		/// <summary>
		/// Boots and shows the title, then runs standard input line by line, printing the screen whenever
		/// it changed.
		/// </summary>
		public static int Main(string[] args) {
			Console.OutputEncoding = Encoding.UTF8;
			Player player = new Player();
			player.Boot();
			player.Step("-", 2);
			string last = player.Screen();
			Console.WriteLine("----");
			Console.Write(last);
			string line;
			while (!PlayerLoop.QuitRequested && (line = Console.ReadLine()) != null) {
				line = line.Trim();
				if (line == string.Empty || line.StartsWith("#")) {
					continue;
				}
				if (!player.Run(line)) {
					Console.WriteLine("? " + line + "  (KEYS [FRAMES], e.g. X, DownArrow+X 10, Vertical=-1, - 60)");
					continue;
				}
				string screen = player.Screen();
				if (screen != last && screen != string.Empty) {
					Console.WriteLine("----");
					Console.Write(screen);
					last = screen;
				}
			}
			return 0;
		}
	}
}
