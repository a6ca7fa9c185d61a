using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Torrivik.Game.Tests {

	/// <summary>
	/// A Field built outside any scene, with its block prefab and id sequence, and text pictures of
	/// its grid. In a picture, rows go top first and the last one is row 1; each character is a
	/// column from 1 to 10, '.' for an empty cell and a digit for a block with that TetriminoId.
	/// </summary>
	public sealed class FieldBuilder : IDisposable {

		public readonly GameObject BlockPf;
		public readonly Field Field;
		private readonly TetriminoIdSequence sequence;

		public FieldBuilder() {
			PlayerLoop.Reset();
			BlockPf = PlayerLoop.CreatePrefab("Block", go => {
				go.AddComponent<Block>();
				go.AddComponent<Renderer>();
			});
			sequence = new GameObject("Sequence").AddComponent<TetriminoIdSequence>();
			Field = new GameObject("Field").AddComponent<Field>();
			Field.blockPf = BlockPf;
			Field.tetriminoIdSequence = sequence;
			// Start builds the frame, before any load, as in the game.
			PlayerLoop.Frame();
		}

		/// <summary>
		/// Lays the picture into the field; ids missing from colors are BLUE.
		/// </summary>
		public Field Load(string[] rows, IDictionary<int, Block.Color> colors = null, bool chainMode = false) {
			var data = new FieldData {
				Field = new int[22, 12],
				Blocks = new Dictionary<int, Block.Color> { { 0, Block.Color.NULL } },
				IsChainMode = chainMode
			};
			int maxId = 0;
			for (int i = 0; i < rows.Length; i++) {
				for (int x = 0; x < 10; x++) {
					if (rows[i][x] == '.') {
						continue;
					}
					int id = rows[i][x] - '0';
					Block.Color color;
					data.Field[rows.Length - i, x + 1] = id;
					data.Blocks[id] = colors != null && colors.TryGetValue(id, out color) ? color : Block.Color.BLUE;
					maxId = Math.Max(maxId, id);
				}
			}
			Field.ResetField(data);
			// Field.Reset starts the id sequence after the stage's largest id; do the same.
			while (sequence.Next() < maxId) {
			}
			return Field;
		}

		/// <summary>
		/// Rows top down to 1.
		/// </summary>
		public string[] Picture(int top) {
			var rows = new string[top];
			for (int y = top; y >= 1; y--) {
				var row = new StringBuilder();
				for (int x = 1; x <= 10; x++) {
					Block block = Field[y, x];
					row.Append(block == null ? '.' : (char)('0' + block.TetriminoId));
				}
				rows[top - y] = row.ToString();
			}
			return rows;
		}

		public void Dispose() {
			PlayerLoop.Reset();
		}
	}
}
