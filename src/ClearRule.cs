namespace Torrivik.Game {
	/// <summary>
	/// A stage's clear condition, built from the strings that RuleController.CreateRule writes:
	/// rules[0] is the RuleEnum index, rules[1] the count n or the colour name.
	/// </summary>
	public class ClearRule {

		/// <summary>
		/// Stage files store the index, so the order must not change.
		/// </summary>
		public enum RuleEnum {
			FORBID_ALL_CLEAR,
			CHAIN_GE_N,
			CLEAR_LINE_GE_N_AT_ONE_TIME,
			CLEAR_COLOR_GE_N_AT_ONE_TIME,
			CLEAR_ALL_C
		}

		private RuleEnum rule;
		private int n;
		private Block.Color color;

		public ClearRule(string[] rules) {
			rule = (RuleEnum) int.Parse(rules[0]);
			if (rule == RuleEnum.CLEAR_ALL_C) {
				color = BlockColorUtil.STR_TO_COLOR[rules[1]];
			} else if (rule != RuleEnum.FORBID_ALL_CLEAR) {
				n = int.Parse(rules[1]);
			}
		}

		/// <summary>
		/// Follows the texts that RuleDisplayController shows: clear everything, a chain of n or
		/// more, n or more lines at once, n or more colours at once, or clear every block of one
		/// colour.
		/// </summary>
		public bool IsClear(FieldState state) {
			switch (rule) {
			case RuleEnum.FORBID_ALL_CLEAR:
				return !HasBlock(state.Field, false);
			case RuleEnum.CHAIN_GE_N:
				return state.ChainNum >= n;
			case RuleEnum.CLEAR_LINE_GE_N_AT_ONE_TIME:
				return state.MaxVanishLineNumAtOneTime >= n;
			case RuleEnum.CLEAR_COLOR_GE_N_AT_ONE_TIME:
				return state.MaxColorNumAtOneTime >= n;
			case RuleEnum.CLEAR_ALL_C:
				return !HasBlock(state.Field, true);
			default:
				return false;
			}
		}

		/// <summary>
		/// Looks at rows 1 to 21 and columns 1 to 10, leaving out the frame. With onlyRuleColor,
		/// only blocks of the rule's colour count.
		/// </summary>
		private bool HasBlock(Field field, bool onlyRuleColor) {
			for (int y = 1; y <= 21; y++) {
				for (int x = 1; x <= 10; x++) {
					Block block = field[y, x];
					if (block != null && (!onlyRuleColor || block.BlockColor == color)) {
						return true;
					}
				}
			}
			return false;
		}
	}
}
