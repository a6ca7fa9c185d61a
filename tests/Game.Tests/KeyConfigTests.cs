using System.IO;
using Torrivik.Game.Unity;
using UnityEngine;
using Xunit;

namespace Torrivik.Game.Tests {

	public class KeyConfigTests {

		/// <summary>
		/// 決定/右回転 rebound to pad button 5, then 確定: keyConfig.dat holds it, and in the title
		/// pad button 5 chooses where pad button 0 no longer does.
		/// </summary>
		[Fact]
		public void ReboundButtonIsSavedAndChoosesInTheTitle() {
			using (GameRun run = new GameRun()) {
				run.Press("UpArrow");
				run.Press("UpArrow");
				run.Press("X");
				Assert.Contains("scene: key_config", run.Output);
				run.Press("X");
				run.Wait(10);
				run.Press("Joystick1Button5");
				Assert.Contains("決定/右回転(red)  05", run.Screen);
				for (int i = 0; i < 4; i++) {
					run.Press("DownArrow");
				}
				run.Press("X");

				string path = Path.Combine(run.Folder, "keyConfig.dat");
				Assert.Equal((int)KeyCode.Joystick1Button5, JsonSerializer.Deserialize<XYButton4Config>(path).Button1[0]);
				run.Press("Joystick1Button0");
				Assert.DoesNotContain("scene: stage_select", run.Output);
				run.Press("Joystick1Button5");
				Assert.Contains("scene: stage_select", run.Output);
			}
		}

		/// <summary>
		/// 決定/右回転 rebound to pad button 7, then キャンセル: in the title pad button 7 does not
		/// choose, and pad button 0 still does.
		/// </summary>
		[Fact]
		public void CancelledRebindIsUndone() {
			using (GameRun run = new GameRun()) {
				run.Press("UpArrow UpArrow X X");
				run.Wait(10);
				run.Press("Joystick1Button7 DownArrow DownArrow DownArrow DownArrow DownArrow X");

				run.Press("Joystick1Button7");
				Assert.DoesNotContain("scene: stage_select", run.Output);
				run.Press("Joystick1Button0");
				Assert.Contains("scene: stage_select", run.Output);
			}
		}
	}
}
