// A stand-in for the Unity engine (UnityEngine): the value types the scripts use.
namespace UnityEngine {

	public struct Vector2 {

		public float x;
		public float y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3 {

		public float x;
		public float y;
		public float z;

		public static readonly Vector3 zero = new Vector3(0f, 0f, 0f);

		public Vector3(float x, float y, float z = 0f) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b) {
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}
	}

	public struct Color {

		public float r;
		public float g;
		public float b;
		public float a;

		public static readonly Color black = new Color(0f, 0f, 0f);
		public static readonly Color white = new Color(1f, 1f, 1f);
		public static readonly Color red = new Color(1f, 0f, 0f);
		public static readonly Color green = new Color(0f, 1f, 0f);
		public static readonly Color blue = new Color(0f, 0f, 1f);

		public Color(float r, float g, float b, float a = 1f) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		/// <summary>
		/// t is clamped to 0..1.
		/// </summary>
		public static Color Lerp(Color from, Color to, float t) {
			t = Mathf.Lerp(0f, 1f, t);
			return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
		}

		/// <summary>
		/// Compares each channel exactly, so colours that differ only by float rounding are unequal
		/// here; Unity's own Color equality goes through Vector4 and counts colours within a tiny
		/// distance as equal.
		/// </summary>
		public static bool operator ==(Color x, Color y) {
			return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
		}

		public static bool operator !=(Color x, Color y) {
			return !(x == y);
		}

		public override bool Equals(object other) {
			return other is Color && this == (Color)other;
		}

		public override int GetHashCode() {
			return (r, g, b, a).GetHashCode();
		}
	}

	public enum FontStyle {
		Normal,
		Bold
	}
}
