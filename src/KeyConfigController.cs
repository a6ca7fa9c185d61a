/*
 * Screen for rebinding the four GamePad0 buttons. Start builds a menu with one item per button
 * plus confirm and cancel, and edits a copy of the saved config. Choosing a button item enters a
 * wait state; after a short delay Update calls SetButtonConfig each frame until a key is pressed.
 * Confirm writes the copy back to GameData, reloads input, saves and returns to the title scene.
 */
using System;
using System.Collections.Generic;
using Torrivik.Game.Unity;
using UnityEngine;

namespace Torrivik.Game
{
public class KeyConfigController : MonoBehaviour {

	private Menu btnMenu;
	private GUIText hint;
	private UserInput input;
	private bool isWaitInput;
	private float delayTime;
	
	private XYButton4Config keyConfig;

	private KeyButton targetBtn;

	private Action SettingAction;
	
	/// <summary>
	/// Only these codes are stored as bindings, and GetButtonName expects one of them.
	/// </summary>
	private static readonly HashSet<KeyCode> VALID_KEYS = new HashSet<KeyCode> {
		KeyCode.Joystick1Button0, KeyCode.Joystick1Button1, KeyCode.Joystick1Button2, KeyCode.Joystick1Button3,
		KeyCode.Joystick1Button4, KeyCode.Joystick1Button5, KeyCode.Joystick1Button6, KeyCode.Joystick1Button7,
		KeyCode.Joystick1Button8, KeyCode.Joystick1Button9, KeyCode.Joystick1Button10,
		KeyCode.Joystick1Button11, KeyCode.Joystick1Button12, KeyCode.Joystick1Button13, KeyCode.Joystick1Button14,
		KeyCode.Joystick1Button15,KeyCode.Joystick1Button16,
	};

	/// <summary>
	/// Skipped while scanning: None and the any-joystick JoystickButtonN codes, so a press is
	/// picked up by its Joystick1ButtonN code.
	/// </summary>
	private static readonly HashSet<KeyCode> IGNORE_KEYS = new HashSet<KeyCode> {
		KeyCode.None,
			KeyCode.JoystickButton0, KeyCode.JoystickButton1,
			KeyCode.JoystickButton2, KeyCode.JoystickButton3,
			KeyCode.JoystickButton4, KeyCode.JoystickButton5,
			KeyCode.JoystickButton6, KeyCode.JoystickButton7,
			KeyCode.JoystickButton8, KeyCode.JoystickButton9,
			KeyCode.JoystickButton10, KeyCode.JoystickButton11,
			KeyCode.JoystickButton12, KeyCode.JoystickButton13,
			KeyCode.JoystickButton14, KeyCode.JoystickButton15,
			KeyCode.JoystickButton16
	};

	private GUIText button1Text;
	private GUIText button2Text;
	private GUIText button3Text;
	private GUIText button4Text;

	// Use this for initialization
	void Start () {

		input = FindObjectOfType<UserInputHolder>().Input;
		button1Text = transform.FindChild("Button1").guiText;
		button2Text = transform.FindChild("Button2").guiText;
		button3Text = transform.FindChild("Button3").guiText;
		button4Text = transform.FindChild("Button4").guiText;
		hint = transform.FindChild("Hint").GetComponent<GUIText> ();
		var btnObj = transform.FindChild ("Menu").gameObject;
		btnMenu = btnObj.GetComponent<Menu> ();

		float btnX = 0.1f;
		float btnY = 0.9f;


		// Items step down by 0.08 from 0.9, so the button items sit at 0.82, 0.74, 0.66 and 0.58,
		// each label at x 0.5 on its row.
		btnY -= 0.08f;
		btnMenu.AddMenuItem (btnX, btnY, "決定/右回転", () => {
			// keyConfig is read when the item is chosen, so assigning it later in Start is enough.
			PushMenu(keyConfig.Button1);
		});
		this.button1Text.transform.position = new Vector3 (0.5f, btnY);

		btnY -= 0.08f;
		btnMenu.AddMenuItem (btnX, btnY, "キャンセル/左回転", () => {
			PushMenu(keyConfig.Button2);
		});
		this.button2Text.transform.position = new Vector3 (0.5f, btnY);

		btnY -= 0.08f;
		btnMenu.AddMenuItem (btnX, btnY, "ホールド", () => {
			PushMenu(keyConfig.Button3);
		});
		this.button3Text.transform.position = new Vector3 (0.5f, btnY);

		btnY -= 0.08f;
		btnMenu.AddMenuItem (btnX, btnY, "ポーズ", () => {
			PushMenu(keyConfig.Button4);
		});
		this.button4Text.transform.position = new Vector3 (0.5f, btnY);

		// The double step leaves a gap before confirm (0.42) and cancel (0.34).
		btnY -= 0.16f;
		btnMenu.AddMenuItem (btnX, btnY, "確定", () => {
			GameData.KeyConfigs ["GamePad0"] = keyConfig;

			input.ResetConfig(GameData.KeyConfigs);

			GameData.SaveKeyConfig();

			Application.LoadLevel("title");
		});

		btnY -= 0.08f;
		btnMenu.AddMenuItem (btnX, btnY, "キャンセル", () => {
			Application.LoadLevel("title");
		});

		// Button arrays are cloned so edits stay off the saved config until confirm; direction
		// arrays are shared, as this screen does not change them.
		XYButton4Config saved = GameData.KeyConfigs ["GamePad0"];
		keyConfig = new XYButton4Config {
			AxisPlay = saved.AxisPlay,
			Up = saved.Up,
			Left = saved.Left,
			Down = saved.Down,
			Right = saved.Right,
			Button1 = (int[])saved.Button1.Clone (),
			Button2 = (int[])saved.Button2.Clone (),
			Button3 = (int[])saved.Button3.Clone (),
			Button4 = (int[])saved.Button4.Clone ()
		};

		btnMenu.SetSe ("move", "menu_move");
		btnMenu.SetSe ("select", "button_press");

	}

	private void PushMenu (int[] button)
	{
		isWaitInput = true;
		btnMenu.IsInputEnabled = false;
		hint.gameObject.SetActive (true);
		delayTime = 0.0f;

		// The captured array belongs to keyConfig, so SetButtonConfig writes into it in place.
		this.SettingAction = () => {
			SetButtonConfig (button);
		};
	}
	
	// Update is called once per frame
	void Update () {

		button1Text.text = GetButtonName (keyConfig.Button1 [0]);
		button2Text.text = GetButtonName (keyConfig.Button2 [0]);
		button3Text.text = GetButtonName (keyConfig.Button3 [0]);
		button4Text.text = GetButtonName (keyConfig.Button4 [0]);
		
		if (!isWaitInput) {
			return;
		}
		
		// Waits 0.1 seconds before polling, so the press that chose the menu item is not taken as
		// the new binding.
		if (delayTime < 0.1f) {
			delayTime  += Time.deltaTime;
			return;
		}

		SettingAction ();
		  
	}

	private string GetButtonName (int code)
	{
		// Strips the 15-character 'Joystick1Button' prefix and pads to two digits:
		// Joystick1Button3 gives '03'.
		string name = Enum.GetName (typeof(KeyCode), code).Substring (15);
		return string.Format ("{0:D2}", (int.Parse (name)));
	}

	private void SetButtonConfig (int[] button)
	{

		foreach (var name in Enum.GetNames(typeof(KeyCode))) {
			KeyCode keyCode = (KeyCode)Enum.Parse (typeof(KeyCode), name);
			if (IGNORE_KEYS.Contains (keyCode)) {
				continue;
			}
			if (!Input.GetKeyDown (keyCode)) {
				continue;
			}

			isWaitInput = false;
			btnMenu.IsInputEnabled = true;

			hint.gameObject.SetActive (false);

			// Any pressed key ends the wait, but only a joystick 1 button changes the binding.
			if (VALID_KEYS.Contains (keyCode)) {
				button [0] = (int)keyCode;
			}

			break;
		}
	}
}
}
