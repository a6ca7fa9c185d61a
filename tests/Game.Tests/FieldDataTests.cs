using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Torrivik.Game.Tests {

	public class FieldDataTests : System.IDisposable {

		private readonly string path = Path.GetTempFileName();

		private const string Stage =
			"[Chain]\n0\n" +
			"[Rule]\n0\n" +
			"[Block]\n0:NULL\n1:RED\n" +
			"[Next]\nNORMAL\nT:PURPLE\n" +
			"[Field]\n1,1,0,0,0,0,0,0,0,0\n";

		/// <summary>
		/// A stage as the editor makes it, id 0 mapped to NULL, written and read back.
		/// Title and Description are not written.
		/// </summary>
		[Fact]
		public void WrittenStage_ReadsBackTheSame() {
			var field = new int[22, 12];
			field[1, 1] = 1;
			field[1, 2] = 1;
			field[2, 1] = 2;
			field[20, 10] = 3;
			var data = new FieldData {
				IsChainMode = true,
				Rules = new[] { "4", "RED" },
				Blocks = new Dictionary<int, Block.Color> {
					{ 0, Block.Color.NULL }, { 1, Block.Color.RED }, { 2, Block.Color.TRANSPARENT }, { 3, Block.Color.YELLOW }
				},
				NextMode = NextGenerator.NextMode.EDIT_ONLY,
				Nexts = new List<FieldDataReader.NextData> {
					new FieldDataReader.NextData { type = Tetrimino.Type.T, color = Block.Color.PURPLE },
					new FieldDataReader.NextData { type = Tetrimino.Type.NULL, color = Block.Color.NULL }
				},
				Field = field
			};

			Assert.True(new FieldDataWriter().Write(path, data));
			FieldData read;
			Assert.True(new FieldDataReader().ReadFieldDataFromFile(path, out read));

			Assert.True(read.IsChainMode);
			Assert.Equal(data.Rules, read.Rules);
			Assert.Equal(data.Blocks, read.Blocks);
			Assert.Equal(data.NextMode, read.NextMode);
			Assert.Equal(data.Nexts, read.Nexts);
			Assert.Equal(data.Field, read.Field);
		}

		/// <summary>
		/// The stage above with one line changed: the unchanged stage reads, each broken section does not.
		/// </summary>
		[Theory]
		[InlineData("1:RED", "1:RED", true)]
		[InlineData("1:RED", "1:PINK", false)] // [Block] unknown colour
		[InlineData("1:RED", "1", false)] // [Block] no colon
		[InlineData("NORMAL", "FAST", false)] // [Next] unknown mode
		[InlineData("T:PURPLE", "X:PURPLE", false)] // [Next] unknown piece
		[InlineData("1,1,0,0,0,0,0,0,0,0", "1,1,0,0,0,0,0,0,0", false)] // [Field] 9 values
		[InlineData("1,1,0,0,0,0,0,0,0,0", "1,2,0,0,0,0,0,0,0,0", false)] // [Field] id 2 not in [Block]
		[InlineData("[Block]\n0:NULL\n1:RED\n", "", false)] // [Field] with no [Block]
		public void Reader_RejectsABrokenSection(string line, string changed, bool expected) {
			File.WriteAllText(path, Stage.Replace(line, changed));
			FieldData read;
			Assert.Equal(expected, new FieldDataReader().ReadFieldDataFromFile(path, out read));
		}

		public void Dispose() {
			File.Delete(path);
		}
	}
}
