namespace Torrivik.Game {
	/// <summary>
	/// An int that wraps within [min, max]: one past max is min and one before min is max. It
	/// converts to int, so it can index arrays and lists directly.
	/// </summary>
	public struct CyclicInt {

		private readonly int min;
		private readonly int max;
		private readonly int value;

		/// <summary>
		/// The range is [min, int.MaxValue], starting at min.
		/// </summary>
		public CyclicInt(int min) : this(min, int.MaxValue, min) {
		}

		public CyclicInt(int min, int max) : this(min, max, min) {
		}

		/// <summary>
		/// value is wrapped into the range, so min - 1 gives max and max + 1 gives min.
		/// </summary>
		public CyclicInt(int min, int max, int value) {
			this.min = min;
			this.max = max;
			this.value = Wrap(min, max, value);
		}

		/// <summary>
		/// Works in long, so a range up to int.MaxValue does not overflow.
		/// </summary>
		private static int Wrap(int min, int max, long value) {
			long size = (long) max - min + 1;
			long offset = (value - min) % size;
			if (offset < 0) {
				offset += size;
			}
			return (int) (min + offset);
		}

		/// <summary>
		/// The same range holding v.
		/// </summary>
		public CyclicInt ValueOf(int v) {
			return new CyclicInt(min, max, v);
		}

		public static CyclicInt operator ++(CyclicInt c) {
			return c + 1;
		}

		public static CyclicInt operator --(CyclicInt c) {
			return c + -1;
		}

		public static CyclicInt operator +(CyclicInt c, int n) {
			return new CyclicInt(c.min, c.max, Wrap(c.min, c.max, (long) c.value + n));
		}

		public static implicit operator int(CyclicInt c) {
			return c.value;
		}

		public override string ToString() {
			return value.ToString();
		}
	}
}
