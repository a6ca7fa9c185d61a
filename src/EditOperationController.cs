/*
 * Drives the row of operation buttons (Preview, Next, Save, Load, Back). Start links the buttons
 * into a left-right ring. Move follows those links, and leaving the row up or down hands control
 * to NextModeController or ToolController. Decide acts on the selected button's GameObject name.
 * Begin must run before Move or Decide, since it sets selected.
 */
namespace Torrivik.Game {
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EditOperationController : MonoBehaviour {

    /// <summary>
    /// Base for a button that knows its four neighbours. SetNeighbors must run before GetNeighbor,
    /// and any key other than the four directions, such as NONE, makes the dictionary lookup throw.
    /// </summary>
    public abstract class OperationBtnObject : MonoBehaviour {
    
        protected IDictionary<Direction4, OperationBtnObject> neighbors;
        public abstract bool Selected {
            set;
            get;
        }

        public void SetNeighbors(OperationBtnObject up, OperationBtnObject left, OperationBtnObject down, OperationBtnObject right) {
            neighbors = new Dictionary<Direction4, OperationBtnObject>();  
            neighbors.Add(Direction4.UP, up);
            neighbors.Add(Direction4.LEFT, left);
            neighbors.Add(Direction4.DOWN, down);
            neighbors.Add(Direction4.RIGHT, right);
        }

        public OperationBtnObject GetNeighbor(Direction4 dir) {
            return neighbors[dir];
        }
    }

    private ToolController toolController;
    private EditNextController nextController;
    private OperationBtnObject selected;
    private NextModeController nextModeController;

    public bool IsSelecting { 
        get;
        set;
    }

    void Start() {
        toolController = transform.parent.GetComponentInChildren<ToolController>();
        nextController = transform.parent.GetComponentInChildren<EditNextController>();
        nextModeController = transform.parent.GetComponentInChildren<NextModeController>();

        OperationBtnObject previewBtn = transform.Find("Item/Preview").GetComponent<OperationBtnObject>();
        OperationBtnObject nextBtn = transform.Find("Item/Next").GetComponent<OperationBtnObject>();
        OperationBtnObject saveBtn = transform.Find("Item/Save").GetComponent<OperationBtnObject>();
        OperationBtnObject loadBtn = transform.Find("Item/Load").GetComponent<OperationBtnObject>();
        OperationBtnObject returnTitleBtn = transform.Find("Item/Back").GetComponent<OperationBtnObject>();

        // Forms a ring: LEFT from Preview goes to Back, and RIGHT from Back goes to Preview. Up
        // and down are null, so Move leaves the row.
        previewBtn.SetNeighbors(null, returnTitleBtn, null, nextBtn);
        nextBtn.SetNeighbors(null, previewBtn, null, saveBtn);
        saveBtn.SetNeighbors(null, nextBtn, null, loadBtn);
        loadBtn.SetNeighbors(null, saveBtn, null, returnTitleBtn);
        returnTitleBtn.SetNeighbors(null, loadBtn, null, previewBtn);
    }

	void Update () {
	
	}

    public void Decide() {
        // Matches on GameObject names, so the scene objects must carry exactly these names.
        if (selected.name == "Preview") {
            SendMessageUpwards("SwitchMode");
        } else if (selected.name == "Next") {
            nextController.Begin();
            SetBtnsOnOff();
        } else if (selected.name == "Save") {
            SendMessageUpwards("OpenSaveMenu");
        } else if (selected.name == "Load") {
            SendMessageUpwards("OpenLoadMenu");
        } else if (selected.name == "Back") {
            GameMediator.StopAllMusic();
            Application.LoadLevel("title");
        }
    }

    public void Cancel() {
        toolController.Begin();
        SetBtnsOnOff();
    }

    public void Begin() {
        SendMessageUpwards("Activate", this);
        if (selected == null) {
            selected = transform.Find("Item/Preview").GetComponent<OperationBtnObject>();
        }
        SetBtnsOnOff();
    }

    public void Move(Direction4 dir) {
        OperationBtnObject neighbor = selected.GetNeighbor(dir);
        if (neighbor != null) {
            selected = neighbor;
        } else {
            if (dir == Direction4.UP) {
                nextModeController.Begin();
            } else if (dir == Direction4.DOWN) {
                toolController.Begin();
            }
        }
        SetBtnsOnOff();
    }

    /// <summary>
    /// Highlights only the selected button, and only while IsSelecting is true; otherwise every
    /// button is shown unselected.
    /// </summary>
    private void SetBtnsOnOff() {
        OperationBtn[] btns = GetComponentsInChildren<OperationBtn>();
        foreach(OperationBtn btn in btns) {
            if (btn == selected && IsSelecting) {
                btn.Selected = true;
            } else {
                btn.Selected = false;
            }
        }
    }
}
}
