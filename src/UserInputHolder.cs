using UnityEngine;

namespace Torrivik.Game
{
    /// <summary>
    /// ユーザーの入力状況を保持するクラスです。
    /// </summary>
    public class UserInputHolder : MonoBehaviour
    {
        /// <summary>
        /// ユーザー入力の状態を取得します。
        /// </summary>
        public Unity.UserInput Input
        {
            get;
            private set;
        }

        /// <summary>
        /// リピート開始までの時間です。
        /// </summary>
        public float Interval1 = -1f;

        /// <summary>
        /// リピート間隔の時間です。
        /// </summary>
        public float Interval2 = -1f;

        /// <summary>
        /// 初期化処理です。
        /// </summary>
        void Start()
        {
            // Input stays null until Start runs, so anything reading it earlier gets null.
            Input = new Unity.UserInput(GameData.KeyConfigs);
            // The intervals are read only once here, so changing the fields later has no effect.
            Input.SetInterval1(Interval1);
            Input.SetInterval2(Interval2);
        }

        /// <summary>
        /// 毎フレーム呼び出されます。
        /// </summary>
        void Update()
        {
            Input.Refresh();
        }
    }
}
