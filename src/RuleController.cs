/*
 * Lets the stage editor pick a clear rule and its one parameter, show them, and store them in or
 * restore them from FieldData.Rules. Left and right step through the ClearRule.RuleEnum values and
 * ResetN gives n a range for the new rule. Decide switches to editing n with up and down. Update
 * redraws the rule text and arrow cursors every frame from that state. CreateRule writes the rule
 * as a string array of the rule index plus an optional parameter, and Reset reads the same layout
 * back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Torrivik.Game {

	public class RuleController : MonoBehaviour {

		private ToolController toolController;
		private ChainModeController chainModeController;
		/// <summary>
		/// True while up/down change the parameter n, false while left/right choose the rule.
		/// Decide toggles it and Cancel clears it.
		/// </summary>
		private bool isRuleSelected;

		/// <summary>
		/// Order in which n steps through colours for CLEAR_ALL_C. Files store the colour name
		/// rather than the index, and Reset looks the name up here again.
		/// </summary>
		private static List<Block.Color> COLOR_SET = new List<Block.Color> {
				Block.Color.BLUE, Block.Color.GREEN, Block.Color.ORANGE, Block.Color.PURPLE, Block.Color.RED, Block.Color.SKYBLUE, Block.Color.YELLOW, Block.Color.TRANSPARENT
		};

		private CyclicInt selectedIndex;
		/// <summary>
		/// Parameter of the chosen rule. ResetN and Reset give it a range per rule: 1 to 20 for
		/// chain and line counts, 1 to 7 for colour count, and 0 to COLOR_SET.Count - 1 for
		/// CLEAR_ALL_C. Other rules keep whatever n was before.
		/// </summary>
		private CyclicInt n;

		private GUIText ruleText;
		private Block colorBlock;

		private GameObject upCursor;
		private GameObject downCursor;
		private GameObject leftCursor;
		private GameObject rightCursor;

		public bool IsSelecting { get; set; }

		// Use this for initialization
		void Start() {
			toolController = transform.parent.GetComponentInChildren<ToolController>();
			chainModeController = transform.parent.GetComponentInChildren<ChainModeController>();

			ruleText = transform.FindChild("RuleText").GetComponent<GUIText>();
			colorBlock = transform.FindChild("Color").GetComponent<Block>();

			upCursor = transform.FindChild("TriangleUp").gameObject;
			downCursor = transform.FindChild("TriangleDown").gameObject;
			leftCursor = transform.FindChild("TriangleLeft").gameObject;
			rightCursor = transform.FindChild("TriangleRight").gameObject;

			// Wraps over every ClearRule.RuleEnum value, so the index casts straight to the enum.
			selectedIndex = new CyclicInt(0, Enum.GetValues(typeof(ClearRule.RuleEnum)).Length - 1, 0);
			// Placeholder until a left/right move or Reset gives n a range that fits the chosen
			// rule.
			n = new CyclicInt(0);
		}

		// Update is called once per frame
		void Update() {
			// FORBID_ALL_CLEAR has no parameter; the next three show n as a count, and CLEAR_ALL_C
			// shows the colour block in front of the text.
			if (selectedIndex == (int)ClearRule.RuleEnum.FORBID_ALL_CLEAR) {
				ruleText.text = "全消しすべし";
			} else if (selectedIndex == (int)ClearRule.RuleEnum.CHAIN_GE_N) {
				ruleText.text = n + "連鎖以上すべし";
			} else if (selectedIndex == (int)ClearRule.RuleEnum.CLEAR_LINE_GE_N_AT_ONE_TIME) {
				ruleText.text = n + "ライン以上一度に消すべし";
			} else if (selectedIndex == (int)ClearRule.RuleEnum.CLEAR_COLOR_GE_N_AT_ONE_TIME) {
				ruleText.text = n + "色以上一度に消すべし";
			} else if (selectedIndex == (int)ClearRule.RuleEnum.CLEAR_ALL_C) {
				ruleText.text = "　　を全て消すべし";
				colorBlock.BlockColor = COLOR_SET[n];
			}

			// Up/down arrows show while n is being edited. Left/right arrows show only while this
			// controller has the focus and the rule itself is being chosen.
			if (isRuleSelected) {
				upCursor.SetActive(true);
				downCursor.SetActive(true);
				leftCursor.SetActive(false);
				rightCursor.SetActive(false);
			} else {
				upCursor.SetActive(false);
				downCursor.SetActive(false);
				if (IsSelecting) {
					leftCursor.SetActive(true);
					rightCursor.SetActive(true);
				} else {
					leftCursor.SetActive(false);
					rightCursor.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Editor input routed here by StageEditController while IsSelecting is true. In
		/// rule-choosing mode, UP hands focus to the tool palette and DOWN hands it to the
		/// chain-mode controller.
		/// </summary>
		public void Move(Direction4 dir) {
			if (!isRuleSelected) {
				if (dir == Direction4.LEFT) {
					selectedIndex--;
					ResetN();
				} else if (dir == Direction4.RIGHT) {
					selectedIndex++;
					ResetN();
				} else if (dir == Direction4.UP) {
					toolController.Begin();
				} else if (dir == Direction4.DOWN) {
					chainModeController.Begin();
				} else {
					// Any other direction returns before the colour block is touched.
					return;
				}
				// Only CLEAR_ALL_C shows the colour block. The check also runs after UP or DOWN,
				// so the block matches the current rule when focus leaves.
				if (selectedIndex == (int)ClearRule.RuleEnum.CLEAR_ALL_C) {
					colorBlock.gameObject.SetActive(true);
				} else {
					colorBlock.gameObject.SetActive(false);
				}
			} else {
				// Left and right do nothing while n is being edited.
				if (dir == Direction4.UP) {
					n++;
				} else if (dir == Direction4.DOWN) {
					n--;
				}
			}
		}

		/// <summary>
		/// Runs after every rule change, so n restarts at the low end of the new range. For
		/// example, moving onto CLEAR_COLOR_GE_N_AT_ONE_TIME gives n = 1 within 1..7.
		/// </summary>
		private void ResetN() {
			ClearRule.RuleEnum ruleEnum = (ClearRule.RuleEnum)(int) selectedIndex;
			if (ruleEnum == ClearRule.RuleEnum.CHAIN_GE_N || ruleEnum == ClearRule.RuleEnum.CLEAR_LINE_GE_N_AT_ONE_TIME) {
				n = new CyclicInt(1, 20, 1);
			} else if (ruleEnum == ClearRule.RuleEnum.CLEAR_COLOR_GE_N_AT_ONE_TIME) {
				n = new CyclicInt(1, 7, 1);
			} else if (ruleEnum == ClearRule.RuleEnum.CLEAR_ALL_C) {
				n = new CyclicInt(0, COLOR_SET.Count - 1, 0);
			}
		}

		public void Decide() {
			isRuleSelected = ! isRuleSelected;
		}

		/// <summary>
		/// The first cancel only leaves parameter editing. A second cancel hands focus to the tool
		/// palette.
		/// </summary>
		public void Cancel() {
			if (isRuleSelected) {
				isRuleSelected = false;
			} else {
				toolController.Begin();
			}
		}

		public void Begin() {
			// StageEditController.Activate receives this and sets IsSelecting on this controller
			// only.
			SendMessageUpwards("Activate", this);
		}

		/// <summary>
		/// Entry 0 is the rule index. Count rules add n, so CHAIN_GE_N with n = 5 gives {index,
		/// "5"}. CLEAR_ALL_C adds the colour name, and FORBID_ALL_CLEAR adds nothing. The colour
		/// comes from colorBlock, which Update keeps equal to COLOR_SET[n].
		/// </summary>
		public void CreateRule(FieldData fieldData) {
			List<string> list = new List<string>();
			list.Add(selectedIndex.ToString());
			ClearRule.RuleEnum ruleEnum = (ClearRule.RuleEnum)(int) selectedIndex;
			if (ruleEnum == ClearRule.RuleEnum.CHAIN_GE_N || ruleEnum == ClearRule.RuleEnum.CLEAR_LINE_GE_N_AT_ONE_TIME || ruleEnum == ClearRule.RuleEnum.CLEAR_COLOR_GE_N_AT_ONE_TIME) {
				list.Add(n.ToString());
			} else if (ruleEnum == ClearRule.RuleEnum.CLEAR_ALL_C) {
                Debug.Log(BlockColorUtil.COLOR_TO_STR[colorBlock.BlockColor]);
                list.Add(BlockColorUtil.COLOR_TO_STR[colorBlock.BlockColor]);
			}

			fieldData.Rules = list.ToArray();
		}

		public void Reset(FieldData data) {
			string[] rules = data.Rules;
			// Entry 0 is the rule index written by CreateRule.
			selectedIndex = selectedIndex.ValueOf(int.Parse(rules[0]));
			ClearRule.RuleEnum ruleEnum = (ClearRule.RuleEnum)(int) selectedIndex;
			if (ruleEnum == ClearRule.RuleEnum.CHAIN_GE_N || ruleEnum == ClearRule.RuleEnum.CLEAR_LINE_GE_N_AT_ONE_TIME) {
				// Parameterised rules need rules[1]. The ranges match ResetN, so a loaded rule
				// edits the same way as one chosen by hand.
				n = new CyclicInt(1, 20, int.Parse(rules[1]));
			} else if (ruleEnum == ClearRule.RuleEnum.CLEAR_COLOR_GE_N_AT_ONE_TIME) {
				n = new CyclicInt(1, 7, int.Parse(rules[1]));
			} else if (ruleEnum == ClearRule.RuleEnum.CLEAR_ALL_C) {
				// The saved name is turned back into a colour and then into its COLOR_SET index,
				// so Update redraws the same colour.
				Block.Color color = BlockColorUtil.STR_TO_COLOR[rules[1]];
				n = new CyclicInt(0, COLOR_SET.Count - 1, COLOR_SET.IndexOf(color));
			}
 			colorBlock.gameObject.SetActive(ruleEnum == ClearRule.RuleEnum.CLEAR_ALL_C);
		}

	}

}
