using System.Collections.Generic;
using Xunit;

namespace Torrivik.Game.Tests {

	public class FieldStateTests : System.IDisposable {

		private readonly FieldBuilder builder = new FieldBuilder();
		private readonly FieldState state;

		/// <summary>
		/// Row 5 is red and blue, row 4 yellow, rows 1 to 3 green. Chain only reads the colours of
		/// the rows it is given, so the rows need not be full.
		/// </summary>
		public FieldStateTests() {
			builder.Load(new[] {
				"1111122222",
				"3333333333",
				"4444444444",
				"4444444444",
				"4444444444"
			}, new Dictionary<int, Block.Color> {
				{ 1, Block.Color.RED }, { 2, Block.Color.BLUE }, { 3, Block.Color.YELLOW }, { 4, Block.Color.GREEN }
			});
			state = new FieldState(builder.Field);
		}

		/// <summary>
		/// Each clear adds 100 * lines * (chain bonus + line bonus).
		/// </summary>
		[Fact]
		public void Chain_ScoresLinesTimesChainAndLineBonus() {
			state.Chain(new List<int> { 1, 2, 3 });
			Assert.Equal(100 * 3 * (0 + 4), state.Score);

			state.Chain(new List<int> { 1 });
			Assert.Equal(1200 + 100 * 1 * (16 + 1), state.Score);
			Assert.Equal(2, state.ChainNum);
			Assert.Equal(1, state.VanishLineNumAtOneTime);
			Assert.Equal(3, state.MaxVanishLineNumAtOneTime);
		}

		/// <summary>
		/// The 9th chain and a 12-line clear are past the ends of the bonus tables, which then give
		/// their last entry, 1024.
		/// </summary>
		[Fact]
		public void Chain_PastTheBonusTables_KeepsTheirLastBonus() {
			for (int i = 0; i < 8; i++) {
				state.Chain(new List<int> { 1 });
			}
			long before = state.Score;

			state.Chain(new List<int> { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 });

			Assert.Equal(100 * 12 * (1024 + 1024), state.Score - before);
		}

		[Fact]
		public void Chain_CountsTheColoursOfTheClearedRowsOnly() {
			state.Chain(new List<int> { 4, 5 });
			Assert.Equal(3, state.ColorNumAtOneTime);

			state.Chain(new List<int> { 1 });
			Assert.Equal(1, state.ColorNumAtOneTime);
			Assert.Equal(3, state.MaxColorNumAtOneTime);
		}

		[Fact]
		public void EndChain_ResetsTheCountersAndKeepsTheScore() {
			state.Chain(new List<int> { 4, 5 });
			long score = state.Score;

			state.EndChain();

			Assert.Equal(score, state.Score);
			Assert.Equal(new[] { 0, 0, 0, 0, 0 }, new[] {
				state.ChainNum, state.VanishLineNumAtOneTime, state.MaxVanishLineNumAtOneTime,
				state.ColorNumAtOneTime, state.MaxColorNumAtOneTime
			});
		}

		/// <summary>
		/// The score has eight digits: reaching 100000000 stops at 99999999.
		/// </summary>
		[Fact]
		public void Chain_CapsTheScoreAt99999999() {
			state.Score = 99999900;
			state.Chain(new List<int> { 1 });
			Assert.Equal(99999999, state.Score);
		}

		public void Dispose() {
			builder.Dispose();
		}
	}
}
