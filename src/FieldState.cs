/*
 * Tracks one chain of line clears on a Field and the running score. Chain is called for each clear
 * step with the cleared row numbers; it counts lines and distinct colors, keeps per-chain maximums
 * and adds to Score. EndChain logs and resets the counters but keeps Score.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Torrivik.Game
{
	public class FieldState
	{
		public FieldState(Field field)
		{
			this.Field = field;
		}
	
		/// <summary>
		/// Indexed by ChainNum - 1 and line count - 1; counts past the end use the last entry.
		/// </summary>
		private static readonly int[] CHAIN_BONUS = new int[] { 0, 16, 32, 64, 128, 256, 512, 1024 };
		private static readonly int[] LINE_BONUS = new int[] { 1, 2, 4, 8, 16, 32, 64, 128, 256, 512, 1024 };

		public Field Field { get; private set; }

		public int ChainNum { get; private set; }

		public int VanishLineNumAtOneTime { get; private set; }


		public int MaxVanishLineNumAtOneTime { get; private set; }
		
		public int ColorNumAtOneTime { get; set; }
		
		public int MaxColorNumAtOneTime { get; set; }

		public long Score { get; set; }

		public void EndChain()
		{
			Debug.Log(this);
			ChainNum = 0;
			VanishLineNumAtOneTime = 0;
			MaxVanishLineNumAtOneTime = 0;
			ColorNumAtOneTime = 0;
			MaxColorNumAtOneTime = 0;
		}

	
		public void Chain(List<int> vanishLineYs)
		{
			ChainNum ++;

			VanishLineNumAtOneTime = vanishLineYs.Count;
			MaxVanishLineNumAtOneTime = Mathf.Max(MaxVanishLineNumAtOneTime, VanishLineNumAtOneTime);
			
		

			
			HashSet<Block.Color> colors = new HashSet<Block.Color>();
			foreach (int y in vanishLineYs) {
				// Only columns 1 to 10 are read; empty cells are null and skipped.
				for (int x = 1; x <= 10; x ++) {
					if (Field[y, x] != null) {
						colors.Add(Field[y, x].BlockColor);
					}
				}
			}
			ColorNumAtOneTime = colors.Count;
			MaxColorNumAtOneTime = Mathf.Max(MaxColorNumAtOneTime, ColorNumAtOneTime);

			int bonus = 0;
			
			// Chain 1 clearing 2 rows: 0 + 2 = 2, so Score gains 100*2*2 = 400; chain 2 clearing 4
			// rows: 16 + 8 = 24, so 9600. At least one row is expected, as 0 would index
			// LINE_BONUS at -1.
			int chainBonus = ChainNum > CHAIN_BONUS.Length ? CHAIN_BONUS[CHAIN_BONUS.Length - 1] : CHAIN_BONUS[ChainNum - 1];
			int lineBonus = VanishLineNumAtOneTime > LINE_BONUS.Length ? LINE_BONUS[LINE_BONUS.Length - 1] : LINE_BONUS[VanishLineNumAtOneTime - 1];
			bonus =  chainBonus + lineBonus;
			
			Score += 100 * VanishLineNumAtOneTime * bonus;
			
			Debug.Log("chain bonus: " + chainBonus);
			Debug.Log("line bonus: " + lineBonus);
			Debug.Log("bonus: " + bonus);
			
			// Caps the score at eight digits.
			if (Score >= 100000000) {
				Score = 99999999;
			}
		}
	
	
		public override string ToString()
		{
			return "ChainNum: " + ChainNum +
				", VanishLineNumAtOneTime:" + VanishLineNumAtOneTime +
				", MaxVanishLineNumAtOneTime:" + MaxVanishLineNumAtOneTime +
					", ColorNumAtOneTime:" + ColorNumAtOneTime +
					", MaxColorNumAtOneTime:" + MaxColorNumAtOneTime;
		}
	
	}
}
