using UnityEngine;

namespace Torrivik.Game {
	/// <summary>
	/// A palette entry; Decide passes its colour to the field editor as the colour to paint with.
	/// </summary>
	public class ToolBlock : ToolController.ToolObject {
		
		public Block.Color color;

		// Use this for initialization
		void Start() {
		}
	
		// Update is called once per frame
		void Update() {
		}

	}
}
