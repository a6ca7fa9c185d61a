using UnityEngine;

namespace Torrivik.Game {

	/// <summary>
	/// Marker component used to find the palette cursor with GetComponentInChildren.
	/// </summary>
	public class ToolCursor : MonoBehaviour {

		// Use this for initialization
		void Start() {
		}
	
		// Update is called once per frame
		void Update() {
		}

	}
}
