/*
 * Clears the text of this object's GUIText when the component wakes.
 */
using UnityEngine;
using Torrivik.Game.Unity;

namespace Torrivik.Game
{
	public class InputStateControl : MonoBehaviour {

		private UserInput input;

		public InputStateControl ()
		{

		}

		void Awake ()
		{
			gameObject.guiText.text = string.Empty;
		}
	}
}
