using UnityEngine;

namespace Torrivik.Game {
	/// <summary>
	/// Shows whether the stage links same-coloured blocks, in the GUIText on its own object, with
	/// the same texts as ChainModeController.
	/// </summary>
	public class ChainModeDisplayController : MonoBehaviour {

		public void Reset(bool isChainMode) {
			GetComponent<GUIText>().text = isChainMode ? "同色連結あり" : "同色連結なし";
		}
	}
}
