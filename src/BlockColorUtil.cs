using System.Collections.Generic;
using System.Linq;

namespace Torrivik.Game {
	/// <summary>
	/// The colour names of stage files, which are the Block.Color names. NULL is included because
	/// an edited field writes id 0 as NULL and reads it back.
	/// </summary>
	public static class BlockColorUtil {

		public static readonly IDictionary<string, Block.Color> STR_TO_COLOR =
			System.Enum.GetValues(typeof(Block.Color)).Cast<Block.Color>().ToDictionary(color => color.ToString());

		/// <summary>
		/// The reverse of STR_TO_COLOR, so a written name always reads back.
		/// </summary>
		public static readonly IDictionary<Block.Color, string> COLOR_TO_STR =
			STR_TO_COLOR.ToDictionary(pair => pair.Value, pair => pair.Key);
	}
}
