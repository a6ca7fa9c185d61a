namespace Torrivik.Game {
	/// <summary>
	/// Quarter turns over Direction4, whose values run counterclockwise from UP (0 to 3). NONE
	/// stays NONE.
	/// </summary>
	public static class DirectionUtil {

		/// <summary>
		/// UP → LEFT → DOWN → RIGHT → UP.
		/// </summary>
		public static Direction4 TurnLeft(Direction4 dir) {
			if (dir == Direction4.NONE) {
				return dir;
			}
			return (Direction4) (((int) dir + 1) % 4);
		}

		/// <summary>
		/// UP → RIGHT → DOWN → LEFT → UP.
		/// </summary>
		public static Direction4 TurnRight(Direction4 dir) {
			if (dir == Direction4.NONE) {
				return dir;
			}
			return (Direction4) (((int) dir + 3) % 4);
		}
	}
}
