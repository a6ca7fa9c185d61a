using System.Collections.Generic;
using UnityEngine;

namespace Torrivik.Game {
	/// <summary>
	/// One cell of the grid: a block of a piece, of the field, or of its hidden frame. Its colour
	/// and its open sides show through the renderer's material, and NULL shows nothing.
	/// </summary>
	public class Block : MonoBehaviour {

		public enum Color { NULL, TRANSPARENT, GHOST, BLUE, GREEN, ORANGE, PURPLE, RED, SKYBLUE, YELLOW }

		/// <summary>
		/// One grid unit, in local units.
		/// </summary>
		public const float WIDTH = 1f;
		public const float HEIGHT = 1f;

		/// <summary>
		/// The material colour for each block colour. TRANSPARENT and GHOST are see-through.
		/// </summary>
		private static readonly IDictionary<Color, UnityEngine.Color> MATERIAL_COLORS = new Dictionary<Color, UnityEngine.Color> {
			{Color.NULL, new UnityEngine.Color(0f, 0f, 0f, 0f)},
			{Color.TRANSPARENT, new UnityEngine.Color(1f, 1f, 1f, 0.3f)},
			{Color.GHOST, new UnityEngine.Color(1f, 1f, 1f, 0.5f)},
			{Color.BLUE, new UnityEngine.Color(0f, 0f, 1f, 1f)},
			{Color.GREEN, new UnityEngine.Color(0f, 1f, 0f, 1f)},
			{Color.ORANGE, new UnityEngine.Color(1f, 0.5f, 0f, 1f)},
			{Color.PURPLE, new UnityEngine.Color(0.6f, 0f, 1f, 1f)},
			{Color.RED, new UnityEngine.Color(1f, 0f, 0f, 1f)},
			{Color.SKYBLUE, new UnityEngine.Color(0f, 0.8f, 1f, 1f)},
			{Color.YELLOW, new UnityEngine.Color(1f, 1f, 0f, 1f)}
		};

		/// <summary>
		/// Blocks with the same id belong to one piece or mass; the frame uses -1. Public because
		/// Field and EditFieldController write it directly.
		/// </summary>
		public int tetriminoId;
		public int TetriminoId {
			get {
				return tetriminoId;
			}
			set {
				tetriminoId = value;
			}
		}

		[SerializeField]
		private Color blockColor;
		public Color BlockColor {
			get {
				return blockColor;
			}
			set {
				blockColor = value;
				renderer.material.color = MATERIAL_COLORS[value];
			}
		}

		/// <summary>
		/// The grid cell last given to MoveToGridPosition.
		/// </summary>
		public Point2D Pos { get; private set; }

		public void MoveToGridPosition(int x, int y) {
			transform.localPosition = new Vector3(x * WIDTH, y * HEIGHT, 0);
			Pos = new Point2D(x, y);
		}

		/// <summary>
		/// flag is the 4-bit open-side mask of Field.Rechain (1 above, 2 left, 4 below, 8 right).
		/// The texture holds the 16 looks side by side, so the mask picks the u offset.
		/// </summary>
		public void ChangeAppearanceOfChain(int flag) {
			renderer.material.SetTextureOffset("_MainTex", new Vector2(flag / 16f, 0));
		}
	}
}
