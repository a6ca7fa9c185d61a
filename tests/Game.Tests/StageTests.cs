using System.IO;
using Xunit;

namespace Torrivik.Game.Tests {

	public class StageTests {

		/// <summary>
		/// Stage 1 from the title, played with its solution: the clear is saved and the clear menu shows.
		/// </summary>
		[Fact]
		public void StageOneClearedWithItsSolutionIsSaved() {
			using (GameRun run = new GameRun()) {
				run.Press("X");
				run.Wait(2);
				Assert.Contains("はじめの一歩", run.Screen);
				run.Press("X");
				run.Wait(200);
				Assert.Contains("1ライン以上一度に消すべし", run.Screen);
				run.Press("UpArrow");
				run.Wait(420);

				Assert.Contains("\"StageCleared\": [\n    true,", File.ReadAllText(Path.Combine(run.Folder, "saveData.dat")));
				Assert.Contains("○", run.Screen);
				Assert.Contains("次のステージへ(red)", run.Screen);
				Assert.Contains("ステージ選択へ", run.Screen);
			}
		}
	}
}
