using System.IO;
using Xunit;

namespace Torrivik.Game.Tests {

	public class EditorTests {

		/// <summary>
		/// From the title: blue blocks on row 1 (all but columns 5 and 6) and at (1, 2), an O in the
		/// next queue, the rule "1 line or more at once", no same-colour linking and no added nexts.
		/// Ends on the operation row.
		/// </summary>
		private static void MakeStage(GameRun run) {
			run.Press("DownArrow DownArrow X");
			run.Wait(3);
			run.Press("X UpArrow X DownArrow X RightArrow X RightArrow X RightArrow X RightArrow RightArrow");
			run.Press("RightArrow X RightArrow X RightArrow X RightArrow X Z");
			run.Press("UpArrow RightArrow X X X X X Z");
			run.Press("DownArrow DownArrow RightArrow RightArrow DownArrow LeftArrow DownArrow RightArrow DownArrow");
			Assert.Contains("|BBBB  BBBB|", run.Screen);
			Assert.Contains("1ライン以上一度に消すべし", run.Screen);
		}

		/// <summary>
		/// Saved to slot 1, the editor left and reopened empty, slot 1 loaded: saving it again to
		/// slot 2 writes the same field, next queue, rule and modes, and the loaded O is the type
		/// that X on its slot goes on from.
		/// </summary>
		[Fact]
		public void EditedStageSavedThenLoadedBackEqual() {
			using (GameRun run = new GameRun()) {
				MakeStage(run);
				run.Press("RightArrow X X RightArrow RightArrow X");
				run.Wait(3);
				run.Press("DownArrow DownArrow X");
				run.Wait(3);
				Assert.DoesNotContain("BBBB", run.Screen);

				run.Press("UpArrow RightArrow RightArrow RightArrow X X");
				run.Wait(1);
				Assert.Contains("|BBBB  BBBB|", run.Screen);
				run.Press("LeftArrow X DownArrow X");

				string saved = File.ReadAllText(Path.Combine(run.Folder, "data", "1.txt"));
				Assert.Contains("[Chain]\n0\n[Rule]\n2,1\n", saved);
				Assert.Contains("EDIT_ONLY\nO:YELLOW\n", saved);
				Assert.Equal(saved, File.ReadAllText(Path.Combine(run.Folder, "data", "2.txt")));

				run.Press("LeftArrow X X");
				Assert.Contains("|> GG\n|          | GG\n", run.Screen);
			}
		}

		/// <summary>
		/// The O fills row 1 and leaves blocks behind, so only the stage's own rule clears it, and
		/// no random piece joins the queue; the menu then goes back to the unchanged edit.
		/// </summary>
		[Fact]
		public void EditedStageClearedInTestPlayUnderItsRule() {
			using (GameRun run = new GameRun()) {
				MakeStage(run);
				run.Press("LeftArrow X");
				run.Wait(150);
				run.Press("UpArrow");
				run.Wait(300);
				Assert.Contains("○", run.Screen);
				Assert.DoesNotContain("×", run.Screen);
				Assert.Contains("エディットへ", run.Screen);
				Assert.EndsWith("|B   YY    |\n+----------+\n", run.Screen);
				Assert.DoesNotMatch(@"\| +[A-Z]", run.Screen);

				run.Press("DownArrow X");
				Assert.Contains("|B         |\n|BBBB  BBBB|", run.Screen);
				Assert.Contains("[Preview]", run.Screen);
			}
		}
	}
}
