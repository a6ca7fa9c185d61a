/*
 * Shows a stage's clear rule as text plus, for the colour rule, a coloured block. Reset parses a
 * string array whose first entry is the rule's enum index and whose second is its parameter,
 * storing the rule in selectedIndex and the parameter in n. Update turns those into the label
 * every frame, and OnDisable empties the label and hides the block.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Torrivik.Game {
    public class RuleDisplayController : MonoBehaviour {

        /// <summary>
        /// Order matters: for the colour rule, n indexes this list, which ends with TRANSPARENT.
        /// </summary>
        private static readonly List<Block.Color> COLOR_SET = new List<Block.Color>{
            Block.Color.BLUE, Block.Color.GREEN, Block.Color.ORANGE, Block.Color.PURPLE, Block.Color.RED, Block.Color.SKYBLUE, Block.Color.YELLOW, Block.Color.TRANSPARENT
        };

        private bool isRuleSelected = false;
        private CyclicInt selectedIndex;

        private CyclicInt n;

        private GUIText ruleText;
        private Block colorBlock;

        private GameObject upCursor;
        private GameObject downCursor;
        private GameObject leftCursor;
        private GameObject rightCursor;

        // Use this for initialization
        void Awake() {
        
            // Child lookups happen in Awake, which runs before any Start, so Reset and OnDisable
            // can use them early.
            ruleText = transform.FindChild ("RuleText").GetComponent<GUIText> ();
            colorBlock = transform.FindChild ("Color").GetComponent<Block> ();

            // The selection spans every value of ClearRule.RuleEnum, from 0 to its count minus
            // one.
            selectedIndex = new CyclicInt (0, System.Enum.GetValues (typeof(ClearRule.RuleEnum)).Length - 1, 0);
            n = new CyclicInt (0);
        }

        void Start () {
        }

        void OnDisable() {
            ruleText.text = string.Empty;
            colorBlock.gameObject.SetActive (false);
        }

        // Update is called once per frame
        void Update () {
            if (selectedIndex == (int)ClearRule.RuleEnum.FORBID_ALL_CLEAR) {
                ruleText.text = "全消しすべし";
            } else if (selectedIndex == (int)ClearRule.RuleEnum.CHAIN_GE_N) {
                // Count rules put n before the rule text; n 3 gives "3" followed by the chain
                // wording.
                ruleText.text = n + "連鎖以上すべし";
            } else if (selectedIndex == (int)ClearRule.RuleEnum.CLEAR_LINE_GE_N_AT_ONE_TIME) {
                ruleText.text = n + "ライン以上一度に消すべし";
            } else if (selectedIndex == (int)ClearRule.RuleEnum.CLEAR_COLOR_GE_N_AT_ONE_TIME) {
                ruleText.text = n + "色以上一度に消すべし";
            } else if (selectedIndex == (int)ClearRule.RuleEnum.CLEAR_ALL_C) {
                // This label starts with blank space, and the colour itself is shown by
                // colorBlock.
                ruleText.text = "　　を全て消すべし";
                colorBlock.BlockColor = COLOR_SET[n];
            }
        }
        
        public void Reset(string[] rules) {
            // int.Parse throws FormatException if rules[0] is not an integer.
            selectedIndex = selectedIndex.ValueOf (int.Parse (rules [0]));
            
            ClearRule.RuleEnum ruleEnum = (ClearRule.RuleEnum)(int)selectedIndex;
            // Chain and line counts range from 1 to 20 and colour counts from 1 to 7, while the
            // colour rule stores the colour's position in COLOR_SET; other rules leave n as it
            // was.
            if (ruleEnum == ClearRule.RuleEnum.CHAIN_GE_N || ruleEnum == ClearRule.RuleEnum.CLEAR_LINE_GE_N_AT_ONE_TIME) {
                n = new CyclicInt(1, 20, int.Parse (rules [1]));
            } else if (ruleEnum == ClearRule.RuleEnum.CLEAR_COLOR_GE_N_AT_ONE_TIME) {
                n = new CyclicInt(1, 7, int.Parse (rules [1]));
            } else if (ruleEnum == ClearRule.RuleEnum.CLEAR_ALL_C) {
                // The second entry is a colour name, looked up in BlockColorUtil.STR_TO_COLOR and
                // then turned into an index into COLOR_SET.
                Block.Color c = BlockColorUtil.STR_TO_COLOR[rules[1]];
                n = new CyclicInt(0, COLOR_SET.Count - 1, COLOR_SET.IndexOf(c));
            }

            colorBlock.gameObject.SetActive (ruleEnum == ClearRule.RuleEnum.CLEAR_ALL_C);
        }
    }
}
