namespace Torrivik.Game {
	/// <summary>
	/// A grid cell. It is a value type, so a copy can be moved without changing the original.
	/// </summary>
	public struct Point2D {

		public int x;
		public int y;

		public Point2D(int x, int y) {
			this.x = x;
			this.y = y;
		}

		public static bool operator ==(Point2D a, Point2D b) {
			return a.x == b.x && a.y == b.y;
		}

		public static bool operator !=(Point2D a, Point2D b) {
			return !(a == b);
		}

		public override bool Equals(object obj) {
			return obj is Point2D && this == (Point2D) obj;
		}

		public override int GetHashCode() {
			return x * 31 + y;
		}
	}
}
