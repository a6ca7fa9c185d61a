using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Torrivik.Game.Unity;
using Xunit;

namespace Torrivik.Game.Tests {

	public class StageTests {

		/// <summary>
		/// Stage 1 from the title, after the cursor went left past the locked 08 to 10 to 07 and back,
		/// played with its solution: the clear is saved and the clear menu shows.
		/// </summary>
		[Fact]
		public void StageOneClearedWithItsSolutionIsSaved() {
			using (GameRun run = new GameRun()) {
				run.Press("X");
				run.Wait(2);
				Assert.Contains("はじめの一歩", run.Screen);
				run.Press("LeftArrow");
				Assert.Contains("07(red)", run.Screen);
				Assert.Contains("全消し入門", run.Screen);
				run.Press("RightArrow");
				Assert.Contains("01(red)", run.Screen);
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

		/// <summary>
		/// With stages 1 to 49 cleared, the cursor wraps up and left from 01 to 50; its own solution, a
		/// 5-chain, saves the clear and fades to the ending.
		/// </summary>
		[Fact]
		public void LastStageClearedLoadsTheEnding() {
			using (GameRun run = new GameRun()) {
				string saveData = Path.Combine(run.Folder, "saveData.dat");
				File.WriteAllText(saveData, new Regex("false").Replace(File.ReadAllText(saveData), "true", 49));
				run.Restart();
				run.Press("X");
				run.Wait(2);
				run.Press("UpArrow LeftArrow");
				Assert.Contains("50(red)", run.Screen);
				run.Press("X");
				run.Wait(200);
				run.Press("Z UpArrow");
				run.Wait(60);
				run.Press("X X RightArrow RightArrow UpArrow");
				run.Wait(60);
				run.Press("X RightArrow RightArrow RightArrow RightArrow UpArrow");
				run.Wait(1200);

				Assert.Equal("scene: clear", run.Output.Last(line => line.StartsWith("scene: ")));
				Assert.True(JsonSerializer.Deserialize<SaveData>(saveData).StageCleared[49]);
			}
		}
	}
}
