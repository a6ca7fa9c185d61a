/*
 * A KeyButton for one horizontal direction that counts as pressed when the Horizontal axis passes
 * Play in its direction or any of its KeyCodes is held.
 */
using UnityEngine;

namespace Torrivik.Game.Unity {

	/// <summary>
	/// GetAxis("Horizontal")のプラス・マイナス感知、あるいはキーボードのキー入力のkeyCodesで指定されいずれかのキーが押されたかをチェックして、押下状態を更新します。
	/// IsIntervalDownを使用すると、一定間隔でIsDown=ONしたかのように動作します。
	/// </summary>
	public class AxisHButton : KeyButton {
		private bool isMinus;

		public AxisHButton (bool isMinus) {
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

	///	<summary>
	/// 現在のGetAxis(v)、加えて、キーの押下cr(KeyCodes）をチェックして、押下状態を更新します。
	/// ボタンを使用する前に毎フレーム呼び出しておく必要があります。
	/// </summary>
		public override void Refresh() {
			// Last frame's state is kept before reading so IsDown and IsUp compare two frames.
			Prev = Current;
			var ret = false;
			if (isMinus) {
				ret = Input.GetAxis ("Horizontal") < -Play;
			} else {
				ret = Input.GetAxis ("Horizontal") > Play;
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
