/*
 * Sets up the title screen when the scene starts. It finds two Menu components and a break-down
 * object among its children, registers labelled items with screen positions and callbacks, loads
 * sounds and starts the looping title music. The free-play item shows the second menu and the
 * break-down object and turns off main-menu input; the second menu's cancel action undoes those
 * three steps.
 */
using UnityEngine;

namespace Torrivik.Game
{
    /// <summary>
    /// タイトル画面に関する処理を担当するクラスです。
    /// </summary>
    public class TitleController : MonoBehaviour
    {
        /// <summary>
        /// 初期化処理です。
        /// </summary>
        void Start()
        {
            // 子オブジェクトからコンポーネントを取得
            var menu        = transform.FindChild("Menu").GetComponent<Unity.Menu>();
            // A missing child name makes FindChild return null, so the chained call throws and
            // Start stops there.
            var endlessMenu = transform.FindChild("EndlessMenu").GetComponent<Unity.Menu>();
            var endlessBreakDown = transform.FindChild("EndlessBreakDown").gameObject;

            // タイトルメニューの設定
            menu.AddMenuItem(0.1f, 0.5f, "ステージ"        , () => Application.LoadLevel("stage_select"));
            menu.AddMenuItem(0.1f, 0.4f, "フリープレイ"    , () => {
                endlessMenu.gameObject.SetActive(true);
                endlessBreakDown.SetActive(true);
                // Main-menu input comes back on only through the endless menu's cancel action set
                // below.
                menu.IsInputEnabled = false;
            });
            menu.AddMenuItem(0.1f, 0.3f, "エディット"      , () => {
                // Music is stopped before the edit scene and both endless modes, but not before
                // stage select or key config.
                GameMediator.StopAllMusic();
                Application.LoadLevel("stage_edit");
            });
            menu.AddMenuItem(0.1f, 0.2f, "コンフィグ"      , () => Application.LoadLevel("key_config"));
            menu.AddMenuItem(0.1f, 0.1f, "終了"            , () => Application.Quit());

            // エンドレスメニューの設定
            endlessMenu.AddMenuItem(0.35f, 0.4f, "同色連結なし"   , () => {
                GameMediator.StopAllMusic();
                GameData.isChainMode = false;
                Application.LoadLevel("endless");
            });
            // The two endless items differ only in the GameData.isChainMode value they set before
            // loading the same scene.
            endlessMenu.AddMenuItem(0.35f, 0.3f, "同色連結あり"   , () => {
                GameMediator.StopAllMusic();
                GameData.isChainMode = true;
                Application.LoadLevel("endless");
            });
            // Reverses the free-play item's steps, handing input back to the main menu.
            endlessMenu.SetCancelAction(() => {
                endlessMenu.gameObject.SetActive(false);
                endlessBreakDown.SetActive(false);
                menu.IsInputEnabled = true;
            });

            // サウンドの読み込み
            GameMediator.LoadSound("menu_move"  , null);
            GameMediator.LoadSound("menu_move2" , null);
            GameMediator.LoadSound("button_press"   , null);
            GameMediator.LoadSound("cancel"         , null);
            GameMediator.LoadSound("correct"        , null);
            GameMediator.LoadSound("incorrect"      , null);
            GameMediator.LoadSound("ready"          , null);
            GameMediator.LoadSound("start"          , null);

            // サウンドエフェクトの設定
            menu.SetSe("move"   , "menu_move");
            // The effects refer to sounds by the keys loaded above.
            menu.SetSe("select" , "button_press");
            endlessMenu.SetSe("move", "menu_move");
            endlessMenu.SetSe("select", "button_press");

            // BGMの再生
            GameMediator.LoadMusic("loop_13", "title");
            GameMediator.PlayMusic("title", 0.8f, PlayMusicOptions.Loop);
        }

        /// <summary>
        /// スクリプトが無効になった時に呼び出されます。
        /// </summary>
        void OnDisable()
        {
        }
    }
}
