/*
 * Writes a FieldData as stage text the reader accepts: [Chain], [Rule], [Block], [Next] and
 * [Field] sections in that order. Block precedes Field, which the reader needs to check field ids.
 * Any exception, such as a null Rules or Field, is logged and gives false, and the file may be
 * left partly written.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using Torrivik.Game;
using UnityEngine;

namespace Torrivik.Game
{
	public class FieldDataWriter
	{
	
		private static readonly IDictionary<Tetrimino.Type, string> TYPE_SET =
		   new Dictionary<Tetrimino.Type, string>
		{
			{Tetrimino.Type.I, "I"},
			{Tetrimino.Type.J, "J"},
			{Tetrimino.Type.O, "O"},
			{Tetrimino.Type.L, "L"},
			{Tetrimino.Type.S, "S"},
			{Tetrimino.Type.T, "T"},
			{Tetrimino.Type.Z, "Z"},
			{Tetrimino.Type.NULL, "-"}
		};

		public bool Write(string path, FieldData data)
		{
			try {
				// StreamWriter(path) creates or overwrites the file.
				using (StreamWriter sw = new StreamWriter(path)) {
					WriteChain(sw, data);
					WriteRule(sw, data);
					WriteBlock(sw, data);
					WriteNext(sw, data);
					WriteField(sw, data);
				}
			} catch (Exception e) {
				Debug.LogException(e);
				return false;
			}
			return true;
		}
		
		private void WriteChain(StreamWriter sw, FieldData data)
		{
			sw.WriteLine("[Chain]");
			sw.WriteLine(data.IsChainMode ? "1" : "0");
		}

		private void WriteRule(StreamWriter sw, FieldData data)
		{
			sw.WriteLine("[Rule]");
			sw.WriteLine(string.Join(",", data.Rules));
		}
		
		private void WriteBlock(StreamWriter sw, FieldData data)
		{
			sw.WriteLine("[Block]");
			foreach (KeyValuePair<int, Block.Color> pair in data.Blocks) {
				string line =  pair.Key.ToString();
				line += ":" + BlockColorUtil.COLOR_TO_STR[pair.Value];
				sw.WriteLine(line);
			}
		}
		
		private void WriteNext(StreamWriter sw, FieldData data)
		{
			sw.WriteLine("[Next]");
			sw.WriteLine(data.NextMode.ToString());
			foreach (FieldDataReader.NextData next in data.Nexts) {
				string line =  TYPE_SET[next.type];
				line += ":" + BlockColorUtil.COLOR_TO_STR[next.color];
				sw.WriteLine(line);
			}
		
		}
		
		private void WriteField(StreamWriter sw, FieldData data)
		{
			sw.WriteLine("[Field]");
			StringBuilder lineSB = new StringBuilder();
			// Skips the border: for a 4 by 5 array, rows 2 then 1 are written, three values each,
			// top row first, so the reader's bottom-up mapping puts them back.
			for (int i = data.Field.GetLength(0) - 2; i >= 1; i--) {
				lineSB.Length = 0;
				for (int j = 1; j < data.Field.GetLength(1) - 1; j++) {
					lineSB.Append(data.Field [i,j] + ",");
				}
				// Drops the trailing comma.
				lineSB.Remove(lineSB.Length - 1, 1);
				sw.WriteLine(lineSB.ToString());
			}
		}
	}
}
