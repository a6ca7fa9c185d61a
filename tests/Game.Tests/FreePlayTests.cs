using System.IO;
using Torrivik.Game.Unity;
using Xunit;

namespace Torrivik.Game.Tests {

	public class FreePlayTests {

		/// <summary>
		/// Both saved high scores start at -1, so any score beats them. Hard drops at the spawn column
		/// pile the pieces up to the top with no row ever full, whatever the random pieces, and the end
		/// of that game saves its score, 0, for 同色連結なし only.
		/// </summary>
		[Fact]
		public void GameOverSavesBeatenHighScoreForItsModeOnly() {
			using (GameRun run = new GameRun(false)) {
				string path = Path.Combine(run.Folder, "saveData.dat");
				JsonSerializer.Serialize(path, new SaveData { HighScoreChainMode = -1, HighScoreNotChainMode = -1 });
				run.Player.Boot();
				run.Wait(2);
				run.Press("DownArrow");
				run.Press("X");
				run.Press("X");
				run.Wait(140);
				for (int i = 0; i < 30 && !run.Screen.Contains("リトライ"); i++) {
					run.Press("UpArrow");
					run.Wait(40);
				}

				Assert.Contains("sound: gameover", run.Output);
				SaveData saved = JsonSerializer.Deserialize<SaveData>(path);
				Assert.Equal(0, saved.HighScoreNotChainMode);
				Assert.Equal(-1, saved.HighScoreChainMode);
			}
		}
	}
}
