using System;
using System.Collections.Generic;
using UnityEngine;

namespace Torrivik.Game.Unity {
	/// <summary>
	/// A list of GUIText items. Up and Down move the cursor, repeating while held; Button1 runs the
	/// chosen item and Button2 the cancel action. The chosen item shows in red.
	/// </summary>
	public class Menu : MonoBehaviour {

		private class MenuItem {
			public GUIText text;
			public Action action;
		}

		/// <summary>
		/// Found with FindObjectOfType on the first Update when nobody hands it in.
		/// </summary>
		public UserInputHolder inputHolder;

		/// <summary>
		/// Made with the object, not in Awake, so items can be added before the menu wakes, even
		/// while it is inactive.
		/// </summary>
		private List<MenuItem> items = new List<MenuItem>();

		private int selected;
		private Action cancelAction;
		private string moveSe;
		private string selectSe;

		private bool isInputEnabled = true;
		public bool IsInputEnabled {
			get {
				return isInputEnabled;
			}
			set {
				isInputEnabled = value;
			}
		}

		/// <summary>
		/// Puts a child object named after the text at (x, y), with a GUIText showing the text.
		/// </summary>
		public void AddMenuItem(float x, float y, string text, Action action) {
			GameObject go = new GameObject(text);
			go.transform.parent = transform;
			go.transform.position = new Vector3(x, y, 0);
			GUIText guiText = go.AddComponent<GUIText>();
			guiText.text = text;
			items.Add(new MenuItem { text = guiText, action = action });
			ShowSelection();
		}

		public void SetCancelAction(Action action) {
			cancelAction = action;
		}

		/// <summary>
		/// kind is "move" for the cursor sound or "select" for the choice sound.
		/// </summary>
		public void SetSe(string kind, string sound) {
			if (kind == "move") {
				moveSe = sound;
			} else if (kind == "select") {
				selectSe = sound;
			}
		}

		/// <summary>
		/// Goes back to the first item.
		/// </summary>
		public void Reset() {
			selected = 0;
			ShowSelection();
		}

		void Update() {
			if (inputHolder == null) {
				inputHolder = FindObjectOfType<UserInputHolder>();
			}
			if (!IsInputEnabled || items.Count == 0) {
				return;
			}

			XYButton4 state = inputHolder.Input.GetState();
			if (state.Up.IsIntervalDown) {
				selected = (selected + items.Count - 1) % items.Count;
				GameMediator.PlaySound(moveSe);
			} else if (state.Down.IsIntervalDown) {
				selected = (selected + 1) % items.Count;
				GameMediator.PlaySound(moveSe);
			}
			ShowSelection();

			if (state.Button1.IsDown) {
				GameMediator.PlaySound(selectSe);
				items[selected].action();
			} else if (state.Button2.IsDown && cancelAction != null) {
				cancelAction();
			}
		}

		private void ShowSelection() {
			for (int i = 0; i < items.Count; i++) {
				items[i].text.color = i == selected ? Color.red : Color.white;
			}
		}
	}
}
