using System.Collections.Generic;
using Xunit;

namespace Torrivik.Game.Tests {

	public class ClearRuleTests : System.IDisposable {

		private readonly FieldBuilder builder = new FieldBuilder();

		/// <summary>
		/// Rules 0 (no block left) and 4 (no block of colour C left) on a field whose row 1 is the
		/// given row, 1 red and 2 blue.
		/// </summary>
		[Theory]
		[InlineData("0", "..........", true)]
		[InlineData("0", "1.........", false)]
		[InlineData("4,RED", "2222......", true)]
		[InlineData("4,RED", "2222.1....", false)]
		public void FieldRules_LookAtTheBlocksLeft(string rule, string row, bool expected) {
			builder.Load(new[] { row }, new Dictionary<int, Block.Color> {
				{ 1, Block.Color.RED }, { 2, Block.Color.BLUE }
			});

			var state = new FieldState(builder.Field);

			Assert.Equal(expected, new ClearRule(rule.Split(',')).IsClear(state));
		}

		/// <summary>
		/// Rules 1 to 3 against 3 chains, at most 4 lines and at most 2 colours at one time; the
		/// last clear had 1 line of 1 colour, so a rule reading the current count instead of the
		/// maximum fails.
		/// </summary>
		[Theory]
		[InlineData("1", "3", true)]
		[InlineData("1", "4", false)]
		[InlineData("2", "4", true)]
		[InlineData("2", "5", false)]
		[InlineData("3", "2", true)]
		[InlineData("3", "3", false)]
		public void CountRules_NeedAtLeastN(string rule, string n, bool expected) {
			builder.Load(new[] {
				"1111122222",
				"1111111111",
				"1111111111",
				"1111111111",
				"1111111111"
			}, new Dictionary<int, Block.Color> { { 1, Block.Color.RED }, { 2, Block.Color.BLUE } });
			var state = new FieldState(builder.Field);
			state.Chain(new List<int> { 1, 2, 3, 4 });
			state.Chain(new List<int> { 5 });
			state.Chain(new List<int> { 1 });

			Assert.Equal(expected, new ClearRule(new[] { rule, n }).IsClear(state));
		}

		public void Dispose() {
			builder.Dispose();
		}
	}
}
