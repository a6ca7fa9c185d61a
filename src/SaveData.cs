/*
 * Holds persisted progress: a cleared flag for each of 50 stages, all false at first, and two high
 * scores starting at 10000.
 */
using UnityEngine;

namespace Torrivik.Game {
	public class SaveData {

		public SaveData() {
			StageCleared = new bool[50];
			HighScoreChainMode = 10000L;
			HighScoreNotChainMode = 10000L;
		}

		public bool[] StageCleared {
			get;
			set;
		}

		public long HighScoreChainMode {
			get;
			set;
		}

		public long HighScoreNotChainMode {
			get;
			set;
		}
		
	}
}
