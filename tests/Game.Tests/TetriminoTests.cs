using UnityEngine;
using Xunit;

namespace Torrivik.Game.Tests {

	/// <summary>
	/// Turns of a T piece. Pos is the bottom-left cell of its 4x4 box; standing UP at Pos (x, y) it
	/// fills (x+1, y+2) and (x..x+2, y+1), and every turn spins around (x+1, y+1).
	/// </summary>
	public class TetriminoTests : System.IDisposable {

		private readonly FieldBuilder builder = new FieldBuilder();
		private readonly TetriminoT piece;

		public TetriminoTests() {
			GameObject blockPf = builder.BlockPf;
			GameObject prefab = PlayerLoop.CreatePrefab("T", go => go.AddComponent<TetriminoT>().blockPf = blockPf);
			piece = (UnityEngine.Object.Instantiate(prefab) as GameObject).GetComponent<TetriminoT>();
		}

		[Theory]
		[InlineData(true, Direction4.LEFT)]
		[InlineData(false, Direction4.RIGHT)]
		public void Turn_InTheOpen_StaysInPlace(bool left, Direction4 turned) {
			piece.Pos = new Point2D(4, 10);

			Assert.True(Turn(left));
			Assert.Equal(new Point2D(4, 10), piece.Pos);
			Assert.Equal(turned, piece.Dir);
		}

		/// <summary>
		/// Turning to DOWN against a side wall puts the arm into the wall; the piece slides one
		/// column away from it.
		/// </summary>
		[Theory]
		[InlineData(true, Direction4.LEFT, 9, 8)]
		[InlineData(false, Direction4.RIGHT, 0, 1)]
		public void Turn_AgainstAWall_SlidesSideways(bool left, Direction4 start, int x, int slidX) {
			piece.SetDirection(start);
			piece.Pos = new Point2D(x, 5);

			Assert.True(Turn(left));
			Assert.Equal(new Point2D(slidX, 5), piece.Pos);
			Assert.Equal(Direction4.DOWN, piece.Dir);
		}

		/// <summary>
		/// Lying on the floor, a turn puts the bottom arm into row 0; no sideways slide helps, and the
		/// piece rises one row.
		/// </summary>
		[Theory]
		[InlineData(true, Direction4.LEFT)]
		[InlineData(false, Direction4.RIGHT)]
		public void Turn_OnTheFloor_SlidesUp(bool left, Direction4 turned) {
			piece.Pos = new Point2D(4, 0);

			Assert.True(Turn(left));
			Assert.Equal(new Point2D(4, 1), piece.Pos);
			Assert.Equal(turned, piece.Dir);
		}

		/// <summary>
		/// As above with a block over the piece, so the rise is blocked too: nothing changes.
		/// </summary>
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void Turn_WithNoRoom_FailsAndRestores(bool left) {
			builder.Load(new[] { "....1.....", "..........", ".........." });
			piece.Pos = new Point2D(4, 0);

			Assert.False(Turn(left));
			Assert.Equal(new Point2D(4, 0), piece.Pos);
			Assert.Equal(Direction4.UP, piece.Dir);
		}

		private bool Turn(bool left) {
			return left ? piece.TurnLeftOnField(builder.Field) : piece.TurnRightOnField(builder.Field);
		}

		public void Dispose() {
			builder.Dispose();
		}
	}
}
