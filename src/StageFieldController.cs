/*
 * Runs one puzzle stage on top of FieldController by filling in its hooks. DoStart builds the
 * game-over/pause menu and the clear menu and finds the rule and chain-mode displays. DoInit loads
 * the selected stage's FieldData and sets up the clear rule, displays and cameras.
 * DoClearJudgement tests the ClearRule against fieldState. DoClear and DoFail each show a mark and
 * play a sound after a delay before offering menus, holding state at IDLING meanwhile. Clears are
 * saved through GameData.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using Torrivik.Game.Unity;

namespace Torrivik.Game {
    public class StageFieldController : FieldController {

        private Menu menu;
        private Menu clearMenu;
        private ClearRule clearRule;
        private RuleDisplayController ruleDisplay;
        private ChainModeDisplayController chainModeDisplay;

        private GameObject correctMark;
        private GameObject incorrectMark;

        protected override void DoStart () {
            base.DoStart ();
            CreateDeadMenu ();
            CreateClearMenu ();
            ruleDisplay = transform.parent.FindChild ("Rule").GetComponent<RuleDisplayController> ();
            chainModeDisplay = transform.parent.FindChild ("ChainMode").GetComponent<ChainModeDisplayController> ();

            GameMediator.LoadMusic("loop_86", "stage");
            GameMediator.PlayMusic("stage", 0.5f, PlayMusicOptions.Loop);

            correctMark = transform.parent.FindChild ("CorrectMark").gameObject;
            incorrectMark = transform.parent.FindChild ("IncorrectMark").gameObject;
        }

        /// <summary>
        /// This menu serves both as the game-over menu and as the pause menu toggled by BeginPause
        /// and EndPause.
        /// </summary>
        private void CreateDeadMenu() {
            GameObject menuObj = transform.parent.FindChild ("DeadMenu").gameObject;
            menu = menuObj.GetComponent<Menu> ();

            menu.AddMenuItem (0.45f, 0.5f, "リトライ", delegate {
                // Retry reloads the current scene, which reads the same selectedStageNumber again.
                Application.LoadLevel(Application.loadedLevel);
                menu.gameObject.SetActive(false);
            });

            menu.AddMenuItem (0.45f, 0.4f, "ステージ選択へ", delegate {
                GameMediator.StopAllMusic();
                Application.LoadLevel("stage_select");
                menu.gameObject.SetActive(false);
            });

            menu.SetSe("move", "menu_move");
            menu.SetSe("select", "button_press");
        }

        private void CreateClearMenu() {
            GameObject menuObj = transform.parent.FindChild ("ClearMenu").gameObject;
            clearMenu = menuObj.GetComponent<Menu> ();

            // Counts stages already cleared in the save data, plus the current one if it is not
            // yet cleared, since this menu appears only after a clear that DoClear saves later.
            // This matches the stage select unlock rule: 10 cleared plus this one gives 11, so
            // min(50, 18) = 18 stages are open. Stage 50 stays closed until 49 are cleared.
            int clearedNum = GameData.SaveData.StageCleared.Count (cleared => cleared);

            if (!GameData.SaveData.StageCleared[GameData.selectedStageNumber - 1]) {
                clearedNum++;
            }

            int selectableStageNum = Mathf.Min(50, clearedNum + 7);
            if (clearedNum <= 48) {
                selectableStageNum = Mathf.Min(selectableStageNum, 49);
            }

            // The next-stage item is added only when the following stage number is open; on stage
            // 18 with 18 open, only retry and stage select appear.
            if (GameData.selectedStageNumber + 1 <= selectableStageNum) {
                clearMenu.AddMenuItem (0.45f, 0.6f, "次のステージへ", delegate {
                    // Incrementing before reloading makes DoInit load the next stage's resource.
                    GameData.selectedStageNumber++;
                    Application.LoadLevel(Application.loadedLevel);
                    clearMenu.gameObject.SetActive(false);
                });
            }

            clearMenu.AddMenuItem (0.45f, 0.5f, "リトライ", delegate {
                Application.LoadLevel(Application.loadedLevel);
                clearMenu.gameObject.SetActive(false);
            });
            
            clearMenu.AddMenuItem (0.45f, 0.4f, "ステージ選択へ", delegate {
                GameMediator.StopAllMusic();
                Application.LoadLevel("stage_select");
                clearMenu.gameObject.SetActive(false);
            });

            clearMenu.SetSe("move", "menu_move");
            clearMenu.SetSe("select", "button_press");
        }

        /// <summary>
        /// Stage resources are named by number under Stage/; stage 7 reads Stage/7. If the field
        /// cannot be made, control returns to stage select and state is left unchanged.
        /// </summary>
        protected override void DoInit() {
            FieldMaker fm = (FieldMaker)FindObjectOfType(typeof(FieldMaker));
            string resPath = "Stage/" + GameData.selectedStageNumber;
            FieldData data;

            if (!fm.MakeFieldFromResource(resPath, out data)) {
                Application.LoadLevel("stage_select");
                return;
            }

            clearRule = new ClearRule (data.Rules);
            ruleDisplay.Reset (data.Rules);
            chainModeDisplay.Reset (data.IsChainMode);


            // The three cameras are switched on only after the field has loaded.
            transform.parent.Find ("BG Camera").gameObject.SetActive (true);
            transform.parent.Find ("Camera").gameObject.SetActive (true);
            transform.parent.Find ("Front Camera").gameObject.SetActive (true);

            // READY is set last, after the rule, displays and cameras are in place.
            state = STATE.READY;
        }
		
		protected override void BeginPause () {
            menu.gameObject.SetActive (true);
			menu.Reset();
		}
		
		protected override void EndPause () {
            menu.gameObject.SetActive (false);
		}
		
		protected override void DoWaitStart () {
            // The IsActive check keeps menu.Reset from running again on every call while the menu
            // is already up.
            if (!menu.gameObject.IsActive ()) {
                menu.gameObject.SetActive (true);
                menu.Reset ();
            }
		}
		
		protected override void DoClearJudgement () {
			if(clearRule.IsClear(fieldState)) {
				state = STATE.CLEAR;
			} else {
				fieldState.EndChain();
				state = STATE.WAIT_NEXT;
			}
		}
		
		protected override void DoClear () {
			// Pause is disabled and the clear is saved at once, before the one-second delay, so
			// the progress is kept even if the player leaves during the effects.
			isPauseEnabled = false;
			GameData.SaveData.StageCleared[GameData.selectedStageNumber - 1] = true;
			GameData.SaveSaveData ();
			// Two nested Idling delays run here. After 1 s the correct mark and sound appear.
			// After 2 s more, stage 50 fades the music and the screen and loads the clear scene,
			// while other stages show the clear menu. state becomes IDLING right after the
			// coroutine starts.
			StartCoroutine ("Idling", new IdlingArguments(1f, delegate {
                correctMark.SetActive(true);
                GameMediator.PlaySound("correct");
				StartCoroutine ("Idling", new IdlingArguments(2f, delegate {
				    if (GameData.selectedStageNumber == 50) {
				        StartCoroutine("FadeOutMusic");
				        CameraFade.StartAlphaFade(Color.black, false, 10f, 0f, () => {
				            GameMediator.StopAllMusic();
				            Application.LoadLevel("clear");
				        });
				    } else {
                        clearMenu.gameObject.SetActive(true);
				        clearMenu.Reset();
				    }
				}));
			}));
			state = STATE.IDLING;
		}

	    /// <summary>
	    /// Lowers the stage music from 0.5 toward 0 in 0.5 s steps over 3 s, setting volumes 0.5,
	    /// 0.417, 0.333, 0.25, 0.167 and 0.083 before the loop ends.
	    /// </summary>
	    private IEnumerator FadeOutMusic() {
	        var time = 0f;
	        while (time < 3f) {
	            var volume = Mathf.Lerp(0.5f, 0f, time / 3f);
                GameMediator.SetMusicVolume("stage", volume);
	            yield return new WaitForSeconds(0.5f);
	            time += 0.5f;
            }
	    }
		
        protected override void DoFail () {
            // Pause is disabled and IsGameOver set at once. After 1 s the incorrect mark and sound
            // play, and after 2 s more the menu appears and state becomes WAIT_START.
            isPauseEnabled = false;
			IsGameOver = true;
            StartCoroutine ("Idling", new IdlingArguments(1f, delegate {
                incorrectMark.SetActive(true);
                GameMediator.PlaySound("incorrect");
                StartCoroutine ("Idling", new IdlingArguments(2f, delegate {
                    menu.gameObject.SetActive(true);
                    menu.Reset();
                    state = STATE.WAIT_START;
                }));
            }));
            state = STATE.IDLING;
        }
    }
}
