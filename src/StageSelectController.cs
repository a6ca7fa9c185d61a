/*
 * Draws the stage select grid and moves a highlight through it. Start works out how many stages
 * are open from the saved cleared flags, creates one numbered button per open stage in rows of
 * colNum, and shows the selected stage's title and description. Update cycles the background
 * particle colour and starts the selected stage or returns to the title on the two buttons.
 * Otherwise it moves the selection with the direction inputs, skipping cells beyond the open
 * stages.
 */
using UnityEngine;
using System;
using Torrivik.Game;
using System.Linq;
using Torrivik.Game.Unity;

namespace Torrivik.Game {
public class StageSelectController : MonoBehaviour {

    private static readonly Color[] effectColors = new Color[] {
        Color.blue, Color.red, Color.green
    };

    private UserInput input;

    public GameObject stageBtnPf;
    public int stageNum = 50;
	public int colNum = 10;
	
	private int selected;

    private GameObject[] stageBtns;
	private ParticleSystem bgEffect;
	private GUIText stageTitle;
	private GUIText stageDescription;
    /// <summary>
    /// Index into effectColors of the colour the background effect is fading from.
    /// </summary>
    private CyclicInt colorCycle = new CyclicInt(0, effectColors.Length - 1);

	private FieldDataReader reader = new FieldDataReader();
    
    private int selectableStageNum;
    private float effectTime = 0f;

	// Use this for initialization
	void Start () {
		input = FindObjectOfType<UserInputHolder> ().Input;
		
		stageBtns = new GameObject [stageNum];
        // selected is zero-based, while GameData.selectedStageNumber is one-based.
        selected = GameData.selectedStageNumber - 1;
		
		Camera cam = Camera.main;

	    // Open stages are the cleared count plus 7, capped at stageNum, and capped at stageNum - 1
	    // until at least stageNum - 1 are cleared. With 50 stages, 0 cleared gives 7, 45 cleared
	    // gives 49, and 49 cleared gives 50.
	    int clearedNum = GameData.SaveData.StageCleared.Count(cleared => cleared);
        selectableStageNum = Mathf.Min(stageNum, clearedNum + 7);
	    if (clearedNum <= stageNum - 2) {
	        selectableStageNum = Mathf.Min(selectableStageNum, stageNum - 1);
            Debug.Log(clearedNum);
            Debug.Log(selectableStageNum);
	    }

		for(int i = 0; i < selectableStageNum; i++) {
			GameObject go = Instantiate(stageBtnPf) as GameObject;
			go.transform.parent = transform;
            // Buttons sit 1.05 units apart, with rows going downward; index 13 with 10 columns is
            // column 3, row 1, at (3.15, -1.05).
            int col = i % colNum;
		    int row = i / colNum;
			Vector3 pos = Vector3.zero;
			pos.x = col * 1.05f;
			pos.y = -row * 1.05f;
			go.transform.position = pos;
			// Cleared stages get a different texture offset and scale on the button's second
			// material.
			if (GameData.SaveData.StageCleared [i]) {
				go.renderer.materials [1].SetTextureOffset ("_MainTex", new Vector2 (0.5f, 0));
				go.renderer.materials [1].SetTextureScale ("_MainTex", new Vector2 (-0.5f, -1));
			}

			GameObject text = new GameObject ();
			GUIText guiText = text.AddComponent<GUIText> ();
			text.name = "Text";
			guiText.fontStyle = FontStyle.Bold;
			text.transform.parent = go.transform;
			// Shows a two-digit stage number (index 4 shows 05), placed in viewport space over the
			// button's world position with a small nudge left and up.
			guiText.text = string.Format("{0:D2}", i + 1);
			Vector3 gpos = cam.WorldToViewportPoint (pos);
			gpos.x -= 0.01f;
			gpos.y += 0.0125f;
			guiText.transform.position = gpos;

			
			stageBtns[i] = go;
		}

		bgEffect = transform.parent.FindChild ("BGEffect").GetComponent<ParticleSystem> ();
		stageTitle = transform.parent.FindChild ("StageTitle").GetComponent<GUIText> ();
		stageDescription = transform.parent.FindChild ("StageDescription").GetComponent<GUIText> ();
		GameMediator.PlayMusic ("title", 0.8f, PlayMusicOptions.Loop);

		ShowTitleAndDescription ();
    }
	
	private void ShowTitleAndDescription() {
		string resPath = "Stage/" + (selected + 1);
		FieldData data;
		
		// If the stage resource cannot be read, the previous title and description stay on screen.
		if (!reader.ReadFieldDataFromResource(resPath, out data)) {
			return;
		}

		Debug.Log (data.Title);
		Debug.Log (string.Join ("\n", data.Description.ToArray()));
		stageTitle.text = data.Title ?? string.Empty;
		stageDescription.text = string.Join ("\n", data.Description.ToArray());
	}
	
	// Update is called once per frame
	void Update () {
		// The particle start colour blends from one entry of effectColors to the next over 10
		// seconds; then colorCycle advances and the blend restarts.
		if (effectTime < 10f) {
			bgEffect.startColor = Color.Lerp(effectColors[colorCycle], effectColors[colorCycle + 1], effectTime / 10f);
			effectTime += Time.deltaTime;
		} else {
			colorCycle++;
			effectTime = 0;
		}

		XYButton4 state = input.GetState ();
		if (state.Button1.IsDown) {
			GameMediator.StopAllMusic();
			GameMediator.PlaySound ("button_press");
			// Stores the one-based number for the stage scene to load.
			GameData.selectedStageNumber = selected + 1;
			Application.LoadLevel ("stage");
			return;
		} else if (state.Button2.IsDown) {
			Application.LoadLevel("title");
			return;
		}
		
		// The old label is reset to white before moving, and the final selection is painted red at
		// the end of the frame.
		stageBtns [selected].transform.Find ("Text").guiText.color = Color.white;
		
		int col = selected % colNum;
		int row = selected / colNum;
		// Cursors are rebuilt each frame from selected; rows span stageNum / colNum, which gives
		// five rows for 50 stages and 10 columns.
		CyclicInt colCursor = new CyclicInt (0, colNum - 1, col);
		CyclicInt rowCursor = new CyclicInt (0, stageNum / colNum - 1, row);
		bool changedStage = false;

		if (state.Up.IsIntervalDown) {
			rowCursor--;
			// Each step keeps moving the same way while the cell index lies past the open stages.
			// With 18 open, moving down from 15 reaches 25 and keeps stepping rows until the index
			// falls below 18.
			while(CalcStageNum(colCursor, rowCursor) >= selectableStageNum) {
				rowCursor--;
			}
			changedStage = true;
		}
		
		if (state.Down.IsIntervalDown) {
			rowCursor++;
			while(CalcStageNum(colCursor, rowCursor) >= selectableStageNum) {
				rowCursor++;
			}
			changedStage = true;
		}
		
		if (state.Left.IsIntervalDown) {
			colCursor--;
			while(CalcStageNum(colCursor, rowCursor) >= selectableStageNum) {
				colCursor--;
			}
			changedStage = true;
		}
		
		if (state.Right.IsIntervalDown) {
			colCursor++;
			while(CalcStageNum(colCursor, rowCursor) >= selectableStageNum) {
				colCursor++;
			}
			changedStage = true;
		}
		
		// Several directions pressed in one frame all apply before the new index is taken.
		selected = CalcStageNum (colCursor, rowCursor);
		if (changedStage) {
			GameMediator.PlaySound("menu_move");
			ShowTitleAndDescription();
			
		}
		stageBtns [selected].transform.Find ("Text").guiText.color = Color.red;
	}
	
	/// <summary>
	/// Converts a column and row to a zero-based stage index; column 3, row 1 with 10 columns gives
	/// 13.
	/// </summary>
	private int CalcStageNum(int x, int y) {
		return y * colNum + x;
	}
}
}
