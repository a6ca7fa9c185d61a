/*
 * Holds the four direction buttons, which read the Unity axes as well as key codes, and four plain
 * key buttons. Left and Down read the negative side of their axis; all eight are built once here
 * and their setters are private.
 */
using UnityEngine;

namespace Torrivik.Game.Unity {

	/// <summary>
	/// X,Yを入力する方向ボタン4つと、追加の入力ボタン4つを扱います
	/// </summary>

	public class XYButton4 {

		public XYButton4 ()  {
			Up = new AxisVButton(false);
			Left = new AxisHButton(true);
			Down = new AxisVButton (true);
			Right = new AxisHButton(false);
			Button1 = new KeyButton();
			Button2 = new KeyButton();
			Button3 = new KeyButton();
			Button4 = new KeyButton();
		}
		public AxisVButton Up {
			get;
			private set;
		}
		public AxisHButton Left {
			get;
			private set;
		}
		public AxisVButton Down {
			get;
			private set;
		}
		public AxisHButton Right {
			get;
			private set;
		}
		public KeyButton Button1 {
			get;
			private set;
		}
		public KeyButton Button2 {
			get;
			private set;
		}
		public KeyButton Button3 {
			get;
			private set;
		}
		public KeyButton Button4 {
			get;
			private set;
		}
	}
}
