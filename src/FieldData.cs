/*
 * Holds one parsed stage: title and description lines, a block id to color table, the queued next
 * pieces and their mode, a chain flag, rule tokens and a grid of block ids.
 */
using System.Collections.Generic;
using UnityEngine;
using Torrivik.Game;


namespace Torrivik.Game
{
	public class FieldData
	{
		public FieldData()
		{
			Title = string.Empty;
			Description = new List<string>();
		}

		public string Title { get; set; }
	
		public List<string> Description { get; set; }

		public Dictionary<int, Block.Color> Blocks { get; set; }

		public List<FieldDataReader.NextData> Nexts { get; set; }

		public int[,] Field { get; set; }

		public int MaxTetriminoId { get; set; }

		public NextGenerator.NextMode NextMode { get; set; }

		public bool IsChainMode { get; set; }

		public string[] Rules { get; set; }
	}
}
