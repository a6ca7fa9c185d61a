using System;
using System.Collections.Generic;
using System.IO;
using Torrivik.Game;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Torrivik.Game.Tests {

	/// <summary>
	/// A fresh start of the console player in an empty temporary folder, keeping what it prints.
	/// </summary>
	public sealed class GameRun : IDisposable {

		public readonly Player Player = new Player();
		public readonly List<string> Output = new List<string>();
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());

		/// <summary>
		/// With boot, the boot scene has run and the title is showing.
		/// </summary>
		public GameRun(bool boot = true) {
			PlayerLoop.Reset();
			GameMediator.StopAllMusic();
			GameData.selectedStageNumber = 1;
			GameData.isChainMode = false;
			Directory.CreateDirectory(Folder);
			Application.dataPath = Folder;
			Application.persistentDataPath = Folder;
			PlayerLoop.Output = Output.Add;
			if (boot) {
				Player.Boot();
				Player.Step("-", 2);
			}
		}

		/// <summary>
		/// Quits and starts again in the same folder, as a user's next start.
		/// </summary>
		public void Restart() {
			PlayerLoop.Reset();
			GameMediator.StopAllMusic();
			Player.Boot();
			Player.Step("-", 2);
		}

		/// <summary>
		/// A press for each space-separated entry: its keys for a frame, then a frame with nothing
		/// held.
		/// </summary>
		public void Press(string keys) {
			foreach (string key in keys.Split(' ')) {
				Player.Step(key);
				Player.Step("-");
			}
		}

		public void Wait(int frames) {
			Player.Step("-", frames);
		}

		public string Screen {
			get { return Player.Screen(); }
		}

		/// <summary>
		/// Fails the test when a script threw, then cleans up all the same.
		/// </summary>
		public void Dispose() {
			try {
				Assert.Empty(PlayerLoop.Exceptions);
			} finally {
				PlayerLoop.Reset();
				PlayerLoop.Output = Console.WriteLine;
				Directory.Delete(Folder, true);
			}
		}
	}
}
