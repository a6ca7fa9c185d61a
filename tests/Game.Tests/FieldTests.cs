using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Torrivik.Game.Tests {

	public class FieldTests : System.IDisposable {

		private readonly FieldBuilder builder = new FieldBuilder();

		[Fact]
		public void IsLinesVanished_FindsOnlyRowsFullOfSolidBlocks() {
			builder.Load(new[] {
				"1111111111",
				"222222222.",
				"3333433333",
				"5555555555"
			}, new Dictionary<int, Block.Color> { { 4, Block.Color.TRANSPARENT } });

			List<int> ys;
			Assert.True(builder.Field.IsLinesVanished(out ys));
			Assert.Equal(new[] { 1, 4 }, ys);
		}

		/// <summary>
		/// The cleared row goes with the transparent ghost 4 above it, and the part of piece 1 cut
		/// off above the row takes a new id (the sequence's next, 5), so every mass keeps its own id.
		/// </summary>
		[Fact]
		public void VanishLines_RemovesRowsAndRenumbersCutMasses() {
			builder.Load(new[] {
				"14........",
				"1222222222",
				"1........."
			}, new Dictionary<int, Block.Color> { { 4, Block.Color.TRANSPARENT } });

			builder.Field.VanishLines(new List<int> { 2 });
			PlayerLoop.Frame();

			Assert.Equal(new[] {
				"5.........",
				"..........",
				"1........."
			}, builder.Picture(3));
		}

		/// <summary>
		/// Piece 2 hangs and falls until it rests; 1 stands on the floor and 3 on 1, so neither moves.
		/// </summary>
		[Fact]
		public void DropBlocks_DropsLooseMassesUntilTheyRest() {
			builder.Load(new[] {
				".22.......",
				".2........",
				"3.........",
				"1........."
			});

			Assert.Equal(2, DropAll());
			Assert.Equal(new[] {
				"..........",
				"..........",
				"322.......",
				"12........"
			}, builder.Picture(4));
		}

		/// <summary>
		/// 2 lies inside the hook of 1: each rests only on the other, so the pair falls as one. The
		/// same pair at 3 and 4 also leans on the pillar 5, which stands on the floor, so it stays.
		/// </summary>
		[Fact]
		public void DropBlocks_DropsAPairRestingOnlyOnEachOther() {
			builder.Load(new[] {
				"11........",
				"21........",
				"11..33....",
				"....43....",
				"....33....",
				".....5....",
				".....5...."
			});

			Assert.Equal(4, DropAll());
			Assert.Equal(new[] {
				"..........",
				"..........",
				"....33....",
				"....43....",
				"11..33....",
				"21...5....",
				"11...5...."
			}, builder.Picture(7));
		}

		/// <summary>
		/// Piece 1 locks on pillar 2 with its upper block in row 21, the grid's top; the mass and
		/// colour walks stop there, and nothing moves.
		/// </summary>
		[Fact]
		public void DropBlocks_WalksAPieceUpToTheTopRow() {
			var rows = new string[20];
			for (int i = 0; i < rows.Length; i++) {
				rows[i] = i == 0 ? "1........." : "2.........";
			}
			Field field = builder.Load(rows, new Dictionary<int, Block.Color> { { 1, Block.Color.RED } }, true);
			Block top = ((GameObject)Object.Instantiate(builder.BlockPf)).GetComponent<Block>();
			top.TetriminoId = 1;
			top.BlockColor = Block.Color.RED;
			field[21, 1] = top;

			Assert.True(field.DropBlocks());
			Assert.Equal(1, field[21, 1].TetriminoId);
		}

		/// <summary>
		/// In chain mode, touching blocks of one colour (1 and 2) join under one id; 4 touches them in
		/// another colour and 3 has their colour but does not touch, so both keep theirs.
		/// </summary>
		[Theory]
		[InlineData(true, "22..3.....")]
		[InlineData(false, "12..3.....")]
		public void RegroupAll_JoinsTouchingSameColourBlocksInChainMode(bool chainMode, string top) {
			builder.Load(new[] {
				"12..3.....",
				"224.3....."
			}, new Dictionary<int, Block.Color> {
				{ 1, Block.Color.RED }, { 2, Block.Color.RED }, { 3, Block.Color.RED }, { 4, Block.Color.GREEN }
			}, chainMode);

			builder.Field.RegroupAll();

			Assert.Equal(new[] { top, "224.3....." }, builder.Picture(2));
		}

		/// <summary>
		/// Calls DropBlocks as the game does until it reports the end; returns the rows dropped.
		/// </summary>
		private int DropAll() {
			int steps = 0;
			while (!builder.Field.DropBlocks()) {
				Assert.True(++steps < 20, "DropBlocks never ends");
			}
			return steps;
		}

		public void Dispose() {
			builder.Dispose();
		}
	}
}
