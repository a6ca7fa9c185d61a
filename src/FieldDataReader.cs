/*
 * Turns stage text into a FieldData. The text is cut into lines, NextBlock gathers one bracketed
 * header and the lines under it, and Parse hands each section to its parser, stopping at the first
 * that fails. Parsers write straight into the shared FieldData, so a failed read leaves it partly
 * filled. Section names without a parser are skipped.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;
using Torrivik.Game;


namespace Torrivik.Game
{
	public class FieldDataReader
	{
	
		/// <summary>
		/// Needs the whole line to be the header, so a header with spaces before or after it is
		/// read as body text.
		/// </summary>
		private static readonly Regex BlockTypePattern = new Regex(@"^\[(.+)\]$", RegexOptions.IgnoreCase);
	
		/// <summary>
		/// Maps piece letters in [Next] lines to piece types; FieldDataWriter holds the inverse
		/// table, so written files read back.
		/// </summary>
		private static readonly IDictionary<string, Tetrimino.Type> TYPE_SET =
		   new Dictionary<string, Tetrimino.Type>
		{
			{"I", Tetrimino.Type.I},
			{"J", Tetrimino.Type.J},
			{"O", Tetrimino.Type.O},
			{"L", Tetrimino.Type.L},
			{"S", Tetrimino.Type.S},
			{"T", Tetrimino.Type.T},
			{"Z", Tetrimino.Type.Z},
			{"-", Tetrimino.Type.NULL}
		};
	
		/// <summary>
		/// Resources.Load takes a path inside a Resources folder without extension; data is a new
		/// FieldData even when false is returned.
		/// </summary>
		public bool ReadFieldDataFromResource(string filePath, out FieldData data)
		{
			data = new FieldData ();
		
			TextAsset textAsset = Resources.Load<TextAsset>(filePath);
			if (textAsset == null) {
				return false;
			}
		
			return Parse (new Context (textAsset.text), data);
		}

		/// <summary>
		/// Only IOException is logged and turned into false; other exceptions reach the caller.
		/// </summary>
		public bool ReadFieldDataFromFile(string filePath, out FieldData data)
		{
			data = new FieldData();
			try {
				using (StreamReader sr = new StreamReader(filePath, Encoding.UTF8)) {
					return Parse(new Context(sr.ReadToEnd()), data);
				}
			} catch (IOException e) {
				Debug.LogException(e);
				return false;
			}
		}
	
		private bool Parse(Context context, FieldData fieldData)
		{
			while (context.HasNext ()) {
			
				BlockData blockData = NextBlock (context);
				// No type means the line just read was not a header, such as a blank line or text
				// before the first header; parsing stops there and counts as success.
				if (blockData.type == null) {
					return true;
				}
			
				switch (blockData.type) {
				case "TITLE":
					if (!ParseTitle(blockData.text, fieldData)) {
						Debug.Log ("ParseTitle Error");
						return false;
					}
					break;
				case "DESCRIPTION":
					if (!ParseDescription(blockData.text, fieldData)) {
						Debug.Log ("ParseDescription Error");
						return false;
					}
					break;
				case "CHAIN":
					if (!ParseChain(blockData.text, fieldData)) {
						Debug.Log ("ParseChain Error");
						return false;
					}
					break;
				case "RULE":
					if (!ParseRule(blockData.text, fieldData)) {
						Debug.Log ("ParseRule Error");
						return false;
					}
					break;
				case "BLOCK":
					if (!ParseBlock(blockData.text, fieldData)) {
						Debug.Log ("ParseBlock Error");
						return false;
					}
					break;
				case "NEXT":
					if (!ParseNext(blockData.text, fieldData)) {
						Debug.Log ("ParseNext Error");
						return false;
					}
					break;
				case "FIELD":
					if (!ParseField(blockData.text, fieldData)) {
						Debug.Log ("ParseField Error");
						return false;
					}
					break;
				}
			}
			return true;
		}
	
		private bool ParseTitle(string text, FieldData fieldData)
		{
			// Only the first line counts, cut to 20 characters; an empty section gives an empty
			// title.
			string[] lines = text.Split(new char[]{'\n'});
			string rawTitle = lines[0];
		
			int length = Math.Min(rawTitle.Length, 20);
			fieldData.Title = rawTitle.Substring(0, length);
			return true;
		}
	
		private bool ParseDescription(string text, FieldData fieldData)
		{
			string[] lines = text.Split(new char[]{'\n'});
			int lineNum = Math.Min(3, lines.Length);
		
			List<string> descriptions = new List<string>();
			for (int i = 0; i < lineNum; i++) {
				int length = Math.Min(lines[i].Length, 20);
				descriptions.Add(lines[i].Substring(0, length));
			}
			fieldData.Description = descriptions;
			return true;
		}
	
		private bool ParseChain(string text, FieldData fieldData)
		{
			string[] lines = text.Split(new char[]{'\n'});
			string raw = lines[0];
			
			// Only the text 1, after trimming, turns chain mode on; any other text turns it off.
			bool isChainMode = raw.Trim() == "1"; 
			
			fieldData.IsChainMode = isChainMode;
			return true;
		}
	
		private bool ParseRule(string text, FieldData fieldData)
		{
			string[] lines = text.Split(new char[]{'\n'});
			string raw = lines[0];
			
			// Tokens are not trimmed, so 'a, b' gives 'a' and ' b'.
			string[] tokens = raw.Split(new char[]{','});
			
			fieldData.Rules = tokens;
			return true;
		}
	


		/// <summary>
		/// Reads 'id:color' lines and records the largest id as MaxTetriminoId, which stays 0 when
		/// no id is above 0; ids 1 and 4 give 4.
		/// </summary>
		private bool ParseBlock(string text, FieldData fieldData)
		{
			int maxId = 0;
			Dictionary<int, Block.Color> blocks = new Dictionary<int, Block.Color>();
			string[] lines = text.Split(new char[]{'\n'});
		
			foreach (string line in lines) {
				if (line.Trim() == string.Empty) {
					continue;
				}
			
				string[] tokens = line.Split(new char[]{':'});
				if (tokens.Length != 2) {
					return false;
				}
			
				int id;
				if (!int.TryParse(tokens [0], out id)) {
					return false;
				}
			
				Block.Color color;
				// The color token is not trimmed, so it must equal a STR_TO_COLOR key exactly.
				if (!BlockColorUtil.STR_TO_COLOR.TryGetValue (tokens [1], out color)) {
					return false;
				}
			
				// A repeated id makes Dictionary.Add throw ArgumentException instead of returning
				// false.
				blocks.Add(id, color);
				maxId = Mathf.Max(id, maxId);
			}
		
			fieldData.Blocks = blocks;
			fieldData.MaxTetriminoId = maxId;
			return true;
		}
	
		public struct NextData
		{
			public Tetrimino.Type type;
			public Block.Color color;
		}
	
		private bool ParseNext(string text, FieldData fieldData)
		{
			List<NextData> nexts = new List<NextData>();
		
			string[] lines = text.Split(new char[]{'\n'});
			bool firstLine = true;
		
			foreach (string line in lines) {
			
				NextData nextData = new NextData();

				if (line.Trim() == string.Empty) {
					continue;
				}
			
				// The first non-blank line names the mode; Enum.IsDefined compares
				// case-sensitively and the line is not trimmed, so it must spell a member exactly.
				if (firstLine) {
					firstLine = false;
					if (!System.Enum.IsDefined (typeof(NextGenerator.NextMode), line)) {
						return false;
					}
					NextGenerator.NextMode nextMode = (NextGenerator.NextMode)System.Enum.Parse (typeof(NextGenerator.NextMode), line, true);
					fieldData.NextMode = nextMode;
				} else {
					string[] tokens = line.Split(new char[]{':'});
					if (tokens.Length != 2) {
						return false;
					}
				
					if (!TYPE_SET.TryGetValue(tokens[0], out nextData.type)) {
						return false;
					}
				
					if (!BlockColorUtil.STR_TO_COLOR.TryGetValue(tokens [1], out nextData.color)) {
						return false;
					}
				
					nexts.Add(nextData);
				}
			}
		
			fieldData.Nexts = nexts;
			return true;
		}
	
		/// <summary>
		/// Returns false unless the [Block] section was parsed first, since every id is checked
		/// against Blocks.
		/// Each row must have 10 values. The grid is 22x12, which leaves a border of zeros.
		/// </summary>
		private bool ParseField(string text, FieldData fieldData)
		{
			int[,] field = new int[Field.FIELD_HEIGHT, Field.FIELD_WIDTH];
			string[] lines = text.Split(new char[]{'\n'});
		
			for (int i = 0; i < lines.Length; i++) {
				string line = lines[i];
				string[] tokens = line.Split(new char[]{','});
			
				// Every line counts, blank ones too, so a blank line between this section and the
				// next header fails the check.
				if (tokens.Length != 10) {
					return false;
				}
			
				for (int j = 0; j < tokens.Length; j++) {
					int blockId;
					if (!int.TryParse(tokens [j].Trim(), out blockId)) {
						return false;
					}
				
					if (fieldData.Blocks == null || !fieldData.Blocks.ContainsKey(blockId)) {
						return false;
					}
				
					// Rows fill from the bottom: of N lines, line i goes to row N - i, so with 3
					// lines the first lands in row 3 and the last in row 1; columns shift right by
					// one.
					field [lines.Length - i, j + 1] = blockId;
				}
			}
		
			fieldData.Field = field;
			return true;
		}

		/// <summary>
		/// The first header read sets the type, later lines join with '\n' as the body, and the
		/// next header is pushed back with Back so the following call starts on it. A first line
		/// that is not a header is consumed and an untyped result returned. The final '\n' is
		/// dropped, so lines a and b give 'a\nb'.
		/// </summary>
		private BlockData NextBlock(Context context)
		{
			BlockData data = new BlockData();
			StringBuilder sb = new StringBuilder();
		
			while (context.HasNext()) {
				string line = context.Next();
			
				Match m = BlockTypePattern.Match(line);
				if (m.Success) {
					if (data.type == null) {
						data.type = m.Groups[1].Value.ToUpper();
					} else {
						context.Back();
						break;
					}
				} else {
					if (data.type == null) {
						return data;
					}
					sb.Append(line + "\n");
				}
			}
		
			if (sb.Length > 0) {
				sb.Remove(sb.Length - 1, 1);
			}
			data.text = sb.ToString();
			return data;
		}
	
	
		private struct BlockData
		{
			public string type;
			public string text;
		}

		/// <summary>
		/// StringReader.ReadLine splits on \n, \r or \r\n and drops the breaks, so every line
		/// ending gives the same lines; null text gives none.
		/// </summary>
		private class Context
		{
			private readonly int lineNum;
			private int p;
			private string[] lines;

			public Context(string text)
			{
				if (text == null) {
					text = string.Empty;
				}

				p = 0;

				List<string> src = new List<string>();
				string line;
		
				var reader = new StringReader(text);
				while ((line = reader.ReadLine()) != null) {
					src.Add(line);
				}
			
				lineNum = src.Count;
				lines = src.ToArray();
			}

			public string Next()
			{
				return lines[p ++];
			}

			public string Back()
			{
				// Un-reads one line; returns null at the start.
				return p > 0 ? lines[-- p] : null;
			}
		
			public bool HasNext()
			{
				return p < lineNum;
			}
		}
	}
}
