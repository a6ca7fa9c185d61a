/*
 * Plays an edited stage and judges it against the stage's clear rule, building on the base
 * FieldController's game loop. ResetField loads a FieldData into the field, the rule and the rule
 * displays, then puts the game in READY. After each landing DoClearJudgement either ends in CLEAR
 * or lets play go on. DoClear and DoFail show a mark and then the menu after two timed Idling
 * steps. The menu offers a retry with the same FieldData or a return to the editor through
 * SwitchMode.
 */
using UnityEngine;
using Torrivik.Game.Unity;

namespace Torrivik.Game {
	public class StagePreviewController : FieldController {

		private FieldData fieldData;

		private Menu menu;

		private ClearRule clearRule;
		private RuleDisplayController ruleDisplay;
		private ChainModeDisplayController chainModeDisplay;

		private GameObject correctMark;
		private GameObject incorrectMark;

		protected override void DoStart() {
			base.DoStart();

			// GetComponentInChildren skips inactive objects by default, so the menu object is
			// switched on just long enough to find its Menu component.
			GameObject menuGo = transform.parent.Find("Menu").gameObject;
			menuGo.SetActive(true);
			menu = transform.parent.GetComponentInChildren<Menu>();
			menuGo.SetActive(false);
			menu.AddMenuItem(0.45f, 0.5f, "リトライ", () => {
				Terminate();
                ResetField(fieldData);
				menu.gameObject.SetActive(false);
			});
			menu.AddMenuItem(0.45f, 0.4f, "エディットへ", () => {
				Terminate();
				SendMessageUpwards("SwitchMode");
				state = STATE.READY;
				menu.gameObject.SetActive(false);
			});
			menu.gameObject.SetActive(false);
			menu.SetSe("move", "menu_move");
			menu.SetSe("select", "button_press");

			// Placeholder rule with index "0" until ResetField supplies the stage's rules.
			clearRule = new ClearRule(new string[] {"0"});
			ruleDisplay = transform.parent.FindChild("Rule").GetComponent<RuleDisplayController>();
			chainModeDisplay = transform.parent.FindChild("ChainMode").GetComponent<ChainModeDisplayController>();

			correctMark = transform.parent.FindChild("CorrectMark").gameObject;
			incorrectMark = transform.parent.FindChild("IncorrectMark").gameObject;
		}

		/// <summary>
		/// Clears the result marks, the drop and ground counters and the ghost piece, so a retry or
		/// return to the editor starts clean.
		/// </summary>
		private void Terminate() {
			correctMark.SetActive(false);
			incorrectMark.SetActive(false);
			dropTotal = 0;
			groundTotal = 0;

			if (ghostMino != null) {
				DestroyObject(ghostMino.gameObject);
				ghostMino = null;
			}
		}
		
		protected override void DoUpdate() {
			base.DoUpdate();
		}

		public void ResetField(FieldData data) {
			state = STATE.READY;
			isPauseEnabled = false;
			if (activeMino != null) {
				DestroyObject(activeMino.gameObject);
			}
			if (hold != null) {
				DestroyObject(hold.gameObject);
			}
			// Kept so the retry item can reload the same stage.
			fieldData = data;
			field.Reset(data);

			ResetRule(data);
			ClearFieldState();

			ruleDisplay.Reset(data.Rules);
			chainModeDisplay.Reset(data.IsChainMode);
		}

		private void ResetRule(FieldData data) {
			clearRule = new ClearRule(data.Rules);
		}

		protected override void DoClearJudgement() {
			// A rule that is not met ends the current chain and moves on to the next piece.
			if (clearRule.IsClear(fieldState)) {
				state = STATE.CLEAR;
			} else {
				fieldState.EndChain();
				state = STATE.WAIT_NEXT;
			}
		}

		protected override void DoWaitStart() {
			// The check makes menu.Reset run only when the menu first appears, not again on each
			// call while the game waits.
			if (! menu.gameObject.IsActive()) {
				menu.gameObject.SetActive(true);
				menu.Reset();
			}
		}

		protected override void BeginPause() {
			menu.gameObject.SetActive(true);
			menu.Reset();
		}

		protected override void EndPause() {
			menu.gameObject.SetActive(false);
		}

		/// <summary>
		/// State becomes IDLING at once. One second later the correct mark and sound appear, and
		/// two seconds after that the menu opens. Pausing is turned off so nothing interrupts this
		/// sequence.
		/// </summary>
		protected override void DoClear() {
			isPauseEnabled = false;
			StartCoroutine("Idling", new IdlingArguments(1f, () => {
				correctMark.SetActive(true);
				GameMediator.PlaySound("correct");
				StartCoroutine("Idling", new IdlingArguments(2f, () => {
					menu.gameObject.SetActive(true);
					menu.Reset();
				}));
			}));
			state = STATE.IDLING;
		}

		/// <summary>
		/// Same timing as DoClear but with the incorrect mark. IsGameOver is set, and the state
		/// returns to WAIT_START only once the menu is showing.
		/// </summary>
		protected override void DoFail() {
			isPauseEnabled = false;
			IsGameOver = true;
			StartCoroutine("Idling", new IdlingArguments(1f, () => {
				incorrectMark.SetActive(true);
				GameMediator.PlaySound("incorrect");
				StartCoroutine("Idling", new IdlingArguments(2f, () => {
					menu.gameObject.SetActive(true);
					menu.Reset();
					state = STATE.WAIT_START;
				}));
			}));
			state = STATE.IDLING;
		}
	}
}
