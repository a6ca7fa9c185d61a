/*
 * Same as the horizontal button but on the Vertical axis: pressed when the axis passes Play toward
 * the chosen side or any KeyCodes key is held.
 */
using UnityEngine;

namespace Torrivik.Game.Unity {
	/// <summary>
	/// GetAxis("Vertical")のプラス・マイナス感知、あるいはキーボードのキー入力のkeyCodesで指定されいずれかのキーが押されたかをチェックして、押下状態を更新します。
	/// IsIntervalDownを使用すると、一定間隔でIsDown=ONしたかのように動作します。
	/// </summary>
	public class AxisVButton : KeyButton {

		private bool isMinus;

		/// <summary>
		/// [コンストラクタ]
		/// ボタン方向で、上下。
		/// </summary>
		/// <param name="isMinus">上はfalseで下はtrueを指定</param>
		public AxisVButton (bool isMinus) {
			this.isMinus = isMinus;
		}

	/// <summary>
	/// GetAxis(v)が入力を感知する最小値
	/// </summary>
	/// <value>the play</value>
		public float Play {
			get ;
			set;
		}

	/// <summary>
	/// 現在のGetAxis(v)、あるいはキーの押下cr(KeyCodes）をチェックして、押下状態を更新します。
	/// ボタンを使用する前に毎フレーム呼び出しておく必要があります。
	/// </summary>
		public override void Refresh() {
			
			Prev = Current;
			var ret = false;
			if (isMinus) {
				// isMinus true reads the negative side, e.g. with Play 0.2 an axis value of -0.5
				// counts and -0.1 does not.
				ret = Input.GetAxis ("Vertical") < -Play;
			} else {
				ret = Input.GetAxis ("Vertical") > Play;
			}
			if (!ret) {
				foreach (var k in KeyCodes)
					if (Input.GetKey ((KeyCode)k)) {
						ret = true;
						break;
					}
			}
			
			Current = ret;
		}
	}
}
