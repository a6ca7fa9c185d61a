/*
 * Shows ten save slots as a menu and passes the chosen file path up the hierarchy to be written.
 * OpenMenu activates this object, builds the menu from a prefab, and labels each slot file
 * data/N.txt with its last write time or dashes. Choosing a slot sends SaveEditData upwards and
 * closes the menu. Button2 also closes it. StageEditController ignores editor input while
 * IsMenuOpened returns true.
 */
using UnityEngine;
using Torrivik.Game.Unity;
using System.IO;
using System;

namespace Torrivik.Game {

    public class SaveMenuController : MonoBehaviour {

        private UserInputHolder inputHolder;
        private Menu menu;

        public GameObject menuPf;

        void Awake() {
            inputHolder = UnityEngine.Object.FindObjectOfType<UserInputHolder>();
        }

		void Update() {
			XYButton4 state = inputHolder.Input.GetState();
            // Update runs only while this object is active, so Button2 closes the menu only when
            // it is open.
            if (state.Button2.IsDown) {
                CloseMenu();
            }
		}

        public bool IsMenuOpened() {
            return gameObject.IsActive();
        }

        public bool OpenMenu() {
            gameObject.SetActive(true);

            menu = ((GameObject) Instantiate(menuPf)).GetComponent<Menu>();
            menu.transform.parent = transform;
            menu.name = "Menu";
            menu.transform.localPosition = Vector3.zero;
            menu.inputHolder = inputHolder;

            string saveDataPath = ApplicationUtil.applicationPath + "data/";
            // For i = 3 the label starts "03 : " and the file is data/3.txt. Items go down the
            // screen from y 0.75 (i = 1) to 0.3 (i = 10).
            for (int i = 1; i <= 10; i++) {
                string text = string.Format("{0:D2}", i) + " : ";
                // Declared inside the loop, so each item's lambda captures its own path.
                string dataPath = saveDataPath + i + ".txt";
                bool exists = File.Exists(dataPath);
                if (exists) {
                    DateTime updatedAt = File.GetLastWriteTime(dataPath);
                    text += updatedAt.ToString("yyyy/MM/dd HH:mm");
                } else {
                    text += "----------";
                }
                menu.AddMenuItem(0.1f, 0.8f - i * 0.05f, text, () =>  {
                    SendMessageUpwards("SaveEditData", dataPath);
                    CloseMenu();
                });
            }

            menu.SetSe("move", "menu_move");
            menu.SetSe("select", "button_press");

            return true;
        }

        /// <summary>
        /// Destroys the instantiated menu and deactivates this object, which makes IsMenuOpened
        /// return false again.
        /// </summary>
        public void CloseMenu() {
            GameMediator.PlaySound("cancel");
            DestroyObject(menu.gameObject);
            gameObject.SetActive(false);
            menu = null;
        }
    }
}
