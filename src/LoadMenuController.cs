/*
 * Lists ten save slots from data/1.txt to data/10.txt with their last-write times. Choosing an
 * existing slot sends LoadEditData with its path upward and closes the menu. Button2 closes the
 * menu too. OpenMenu must run before CloseMenu, since it creates the menu object.
 */
namespace Torrivik.Game {
using UnityEngine;
using System;
using System.IO;
using Torrivik.Game.Unity;

public class LoadMenuController : MonoBehaviour {

    private UserInputHolder inputHolder;
    private Menu menu;
    public GameObject menuPf;

    private void Awake() {
        inputHolder = FindObjectOfType<UserInputHolder>();
    }
    
    /// <summary>
    /// Runs only while the GameObject is active, that is, between OpenMenu and CloseMenu.
    /// </summary>
    private void Update() {
        XYButton4 btnInput = inputHolder.Input.GetState();
        bool isCancelled = btnInput.Button2.IsDown;
        if (isCancelled) {
            CloseMenu();
        }
    }

    public bool IsMenuOpened() {
        return gameObject.IsActive();
    }

    public bool OpenMenu() {
        gameObject.SetActive(true);

        menu = ((GameObject)Instantiate (menuPf)).GetComponent<Menu>();
        menu.transform.parent = transform;
        menu.name = "Menu";
        menu.transform.localPosition = Vector3.zero;
        menu.inputHolder = inputHolder;

        // データの格納場所
        string dir = ApplicationUtil.applicationPath + "data/";
        // Slot labels are zero-padded; for example, slot 3 reads "03 : " followed by the date, or
        // by dashes when there is no file.
        for(int i = 1; i <= 10; i++){
            string itemName = string.Format("{0:D2}", i) + " : ";
            string path = dir + i + ".txt";
            bool isFileExists = File.Exists(path);
            if (isFileExists) {
                DateTime dt = File.GetLastWriteTime(path);
                itemName += dt.ToString("yyyy/MM/dd HH:mm");
            } else {
                itemName += "----------";
            }

            // Each lambda captures its own path and isFileExists, so every item loads its own
            // file, and items for missing files do nothing. Rows step down 0.05 from y 0.75 to
            // 0.3.
            menu.AddMenuItem(0.1f, 0.8f -(i * 0.05f), itemName, () => {
                if (isFileExists) {
                    SendMessageUpwards("LoadEditData", path);
                    CloseMenu();
                }
            });
        }
        menu.SetSe("move", "menu_move");
        menu.SetSe("select", "button_press");
        return true;
    }

    public void CloseMenu() {
        GameMediator.PlaySound("cancel");
        DestroyObject(menu.gameObject);
        gameObject.SetActive(false);
        menu = null;
    }
}
}
