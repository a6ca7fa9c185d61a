/*
 * Holds game-wide static state: selected stage, chain mode flag, key configurations and save data.
 * Start seeds a keyboard and a GamePad0 config, then loads GamePad0 and the save data from files
 * in the application data folder, writing the current values first when a file is missing. Only
 * GamePad0 is stored on disk; the keyboard config is built in code.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System.IO;
using Torrivik.Game;
using Torrivik.Game.Unity;

namespace Torrivik.Game
{
	public class GameData : MonoBehaviour
	{
		public GameData ()
		{
		}

		public static int selectedStageNumber = 1;

		public static bool isChainMode;

		public static Dictionary<string, XYButton4Config> KeyConfigs { get; set; }

		// Use this for initialization
		void Start ()
		{
			DontDestroyOnLoad (this);
			SaveData = new SaveData ();
			KeyConfigs = new Dictionary<string, XYButton4Config> ();

			KeyConfigs.Add ("KeyBoard", new XYButton4Config {
				AxisPlay = 0.2f,
				Up = new int[]{(int)KeyCode.UpArrow},
				Left = new int[]{(int)KeyCode.LeftArrow},
				Down = new int[]{(int)KeyCode.DownArrow},
				Right = new int[]{(int)KeyCode.RightArrow},
				Button1 = new int[]{(int)KeyCode.X},
				Button2 = new int[]{(int)KeyCode.Z},
				Button3 = new int[]{(int)KeyCode.C},
				Button4 = new int[]{(int)KeyCode.Space}
			});

			// GamePad0 sets only axis play and buttons; its direction arrays are left unset here.
			KeyConfigs.Add ("GamePad0", new XYButton4Config {
				AxisPlay = 0.2f,
			Button1 = new int[]{(int)KeyCode.Joystick1Button0},
				Button2 = new int[]{(int)KeyCode.Joystick1Button1},
				Button3 = new int[]{(int)KeyCode.Joystick1Button2},
				Button4 = new int[]{(int)KeyCode.Joystick1Button3}
			});

			// Order matters: each loader may first save KeyConfigs["GamePad0"] or SaveData, so
			// both must already exist.
			LoadKeyConfig ();
			LoadSaveData ();
		}

		private void LoadKeyConfig ()
		{
			// The file name is appended to applicationDataPath with no separator added.
			string path = ApplicationUtil.applicationDataPath + "keyConfig.dat";
			if (!File.Exists (path)) {
				SaveKeyConfig ();
			}
			XYButton4Config config = JsonSerializer.Deserialize<XYButton4Config> (path);
			KeyConfigs ["GamePad0"] = config;
		}

		public static void SaveKeyConfig ()
		{
			string path = ApplicationUtil.applicationDataPath + "keyConfig.dat";
			XYButton4Config config = KeyConfigs ["GamePad0"];
			JsonSerializer.Serialize<XYButton4Config> (path, config);
		}

		public static SaveData SaveData { get; set; }

		private void LoadSaveData ()
		{
			string path = ApplicationUtil.applicationDataPath + "saveData.dat";
			if (!File.Exists (path)) {
				SaveSaveData ();
			}
			SaveData data = JsonSerializer.Deserialize <SaveData> (path);
			SaveData = data;
		}
	
		public static void SaveSaveData ()
		{
			string path = ApplicationUtil.applicationDataPath + "saveData.dat";
			JsonSerializer.Serialize <SaveData> (path, SaveData);
		}
	}
}
