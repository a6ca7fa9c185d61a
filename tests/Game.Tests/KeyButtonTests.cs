using System.Collections.Generic;
using Torrivik.Game.Unity;
using UnityEngine;
using Xunit;

namespace Torrivik.Game.Tests {

	public class KeyButtonTests : System.IDisposable {

		/// <summary>
		/// Intervals off the 1/60 s frame grid, so no frame lands on a boundary: the first repeat
		/// comes 19 frames after the press (19/60 > 0.31), then every 7 frames (7/60 > 0.11).
		/// </summary>
		private readonly KeyButton button = new KeyButton {
			KeyCodes = new[] { (int)KeyCode.X },
			Interval1 = 0.31f,
			Interval2 = 0.11f
		};

		public KeyButtonTests() {
			PlayerLoop.Reset();
		}

		[Fact]
		public void IsIntervalDown_FiresOnThePressThenAfterInterval1ThenEveryInterval2() {
			Assert.Equal(new[] { 0, 19, 26, 33 }, FramesDown(40, KeyCode.X));
			Assert.Empty(FramesDown(1));
			Assert.Equal(new[] { 0, 19 }, FramesDown(20, KeyCode.X));
		}

		/// <summary>
		/// Holds the keys for the given frames, refreshing the button as UserInput does; returns
		/// the frames, counted from 0, on which IsIntervalDown was true.
		/// </summary>
		private List<int> FramesDown(int frames, params KeyCode[] keys) {
			var down = new List<int>();
			Input.SetKeys(keys);
			for (int i = 0; i < frames; i++) {
				button.Refresh();
				button.ProceedInterval();
				if (button.IsIntervalDown) {
					down.Add(i);
				}
				PlayerLoop.Frame();
			}
			return down;
		}

		public void Dispose() {
			PlayerLoop.Reset();
		}
	}
}
