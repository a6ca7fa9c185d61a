using System.IO;
using System.Linq;
using Torrivik.Game;
using UnityEngine;
using Xunit;

namespace Torrivik.Game.Tests {

	public class TitleTests {

		/// <summary>
		/// A first start writes both files with their defaults; the next start reads them back, and
		/// Z leaves the stage select for the title.
		/// </summary>
		[Fact]
		public void BootWritesDefaultsThenReadsThemBack() {
			using (GameRun run = new GameRun()) {
				string saveData = Path.Combine(run.Folder, "saveData.dat");
				Assert.Contains("\"HighScoreChainMode\": 10000", File.ReadAllText(saveData));
				Assert.Contains("350", File.ReadAllText(Path.Combine(run.Folder, "keyConfig.dat")));

				File.WriteAllText(saveData, File.ReadAllText(saveData).Replace("[\n    false,", "[\n    true,"));
				run.Restart();
				run.Press("X");
				run.Wait(2);

				Assert.Contains("scene: stage_select", run.Output);
				Assert.Contains("01*", run.Screen);
				Assert.Contains("08", run.Screen);
				Assert.DoesNotContain("09", run.Screen);

				run.Press("Z");
				Assert.Equal("scene: title", run.Output.Last(line => line.StartsWith("scene: ")));
			}
		}

		/// <summary>
		/// The free play submenu takes the keys while open, gives them back on Z, and its items load
		/// the endless scene in their mode; the last item quits.
		/// </summary>
		[Fact]
		public void TitleMenuOpensFreePlayInChosenModeAndQuits() {
			using (GameRun run = new GameRun()) {
				Assert.Contains("music: loop_13", run.Output);
				run.Press("DownArrow");
				run.Press("X");
				run.Press("DownArrow");
				Assert.Contains("同色連結あり(red)", run.Screen);
				Assert.Contains("フリープレイ(red)", run.Screen);

				run.Press("Z");
				Assert.DoesNotContain("同色連結", run.Screen);
				run.Press("X");
				run.Press("X");
				Assert.Contains("scene: endless", run.Output);
				Assert.True(GameData.isChainMode);

				run.Restart();
				run.Press("UpArrow");
				run.Press("X");
				Assert.True(PlayerLoop.QuitRequested);
			}
		}
	}
}
