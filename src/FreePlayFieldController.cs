/*
 * Runs a timed free-play round on FieldController's state machine. DoStart wires the pause menu,
 * the texts and the stage music, DoReady shows READY and then starts the clock, and DoUpdate
 * redraws the scores and counts down. The clock runs only while counting is on, the game isn't
 * over and the menu is hidden. Time up and DoFail both end in WAIT_START with IsGameOver set and
 * the high score for the current chain mode saved.
 */
using System.Collections.Generic;
using UnityEngine;
using Torrivik.Game.Unity;

namespace Torrivik.Game {
 public class FreePlayFieldController : FieldController {
  GUIText scoreText;
  GUIText highScoreText;
  GUIText timeText;
  Menu menu;

  /// <summary>
  /// 制限時間
  /// </summary>
  float time;

  /// <summary>
  /// Set by the READY callback and cleared at time up; until it is set, the clock stays at its
  /// starting value.
  /// </summary>
  bool isTimeCountingDown;

  /// <summary>
  /// タイムアップしたかどうか
  /// </summary>
  bool isTimeUp;

  protected override void DoStart() {
   base.DoStart();
   time = 180;

   //
   // ポーズメニュー
   //
   GameObject go = transform.parent.Find ("Menu").gameObject;
   go.SetActive(true);
   // The menu object is switched on for the lookup because GetComponentInChildren skips inactive
   // objects by default, then switched off again.
   menu = transform.parent.GetComponentInChildren<Menu> ();
   go.SetActive(false);
   
   // リトライ
   menu.AddMenuItem(0.45f, 0.50f, "リトライ", () =>
                    {
                     Application.LoadLevel (Application.loadedLevel);
                     menu.gameObject.SetActive(false);
                    }
   );
   
   // メニュー
   menu.AddMenuItem(0.45f, 0.4f, "タイトルへ", () =>
                    {
                     GameMediator.StopAllMusic();
                     Application.LoadLevel ("title");
                     menu.gameObject.SetActive(false);
                    }
   );
   
   menu.gameObject.SetActive(false);
   menu.SetSe("move", "menu_move");
   menu.SetSe("select", "button_press");
   
   scoreText = transform.parent.FindChild("Score").GetComponent<GUIText>();
   highScoreText = transform.parent.FindChild("HighScore").GetComponent<GUIText>();
   timeText = transform.parent.FindChild("Time").GetComponent<GUIText>();
   var total = (int)time;
   // Minutes and zero-padded seconds, e.g. 180 gives 3'00.
   timeText.text = string.Format("{0}'{1:D2}",  total / 60, total % 60);

   // サウンド準備
   GameMediator.LoadMusic("loop_86", "stage");
   GameMediator.PlayMusic("stage", 0.5f, PlayMusicOptions.Loop);
   GameMediator.LoadSound("timeup", null);
   field.isChainMode = GameData.isChainMode;
  }

  protected override void DoUpdate() {
   base.DoUpdate();

   // スコア
   scoreText.text = fieldState.Score.ToString("00,000,000");
   
   // ハイスコア
   long highScore = GetHighScore();
   // Shows the larger of the saved best for this mode and the running score; the saved value
   // changes only in SaveHighScore.
   if (highScore < fieldState.Score) {
    highScore = fieldState.Score;
   }
   highScoreText.text = highScore.ToString("00,000,000");

   //
   // タイムカウント
   //
   if (IsGameOver == false && isTimeCountingDown && menu.gameObject.IsActive() == false) {
    time -= Time.deltaTime;
    int total;
    if (time < 0) {
     total = 0;
    } else {
     // Rounds the remaining time up, so 59.2 seconds shows 1'00, and any negative time shows 0'00.
     total = (int)time + 1;
    }
    timeText.text = string.Format("{0}'{1:D2}",  total / 60, total % 60);
   }

   //
   // タイムアップ処理
   //
   if (isTimeUp == false && time <= 0)
   {
    // Runs once, guarded by isTimeUp: it stops the clock, disables pausing and idles until the
    // callback sets WAIT_START and saves the high score.
    isTimeCountingDown = false;
    isTimeUp = true;
    isPauseEnabled = false;

    GameMediator.PlaySound("timeup");

    var timeupObj = new GameObject("Timeup");
    var timeupText = timeupObj.AddComponent<GUIText>();
    timeupText.transform.position = new Vector3(0.45f, 0.6f, 0f);
    timeupText.text = "TIME UP!!";
    timeupText.fontSize = 24;
    timeupObj.layer = LayerMask.NameToLayer("Front");
    StartCoroutine(
                   "Idling",
                   new IdlingArguments(3, () =>  {
                    Object.DestroyObject(timeupObj);
                    state = STATE.WAIT_START;
                    IsGameOver = true;
                    SaveHighScore();
                   })
    );
    state = STATE.IDLING;
   }
  }

  protected override void DoWaitChain () {
   List<int> vanishYs;
   if (field.IsLinesVanished (out vanishYs)) {
    // 削除される場合
    StartCoroutine ("Idling", new IdlingArguments (0.4f, () => {
     // After time up the pending clear is dropped and the state is left alone.
     if (isTimeUp) {
      return;
     }
     VanishLines (vanishYs);
     // If paused during the wait, the next state goes into stateBeforePause, so the pause stays
     // and resuming continues with AFTER_VANISHING.
     if (state == STATE.PAUSING) {
      stateBeforePause = STATE.AFTER_VANISHING;
     } else {
      state = STATE.AFTER_VANISHING;
     }
    }));
    state = STATE.IDLING;
   } else {
    state = STATE.CLEAR_JUDGEMENT;
   }
  }
  
  private long GetHighScore (){
   if (GameData.isChainMode == true) {
    return GameData.SaveData.HighScoreChainMode;
   } else {
    return GameData.SaveData.HighScoreNotChainMode;
   }
  }
	
  protected override void BeginPause() {
   // Showing the menu also halts the clock, since DoUpdate counts only while the menu is hidden.
   menu.gameObject.SetActive(true);
   menu.Reset();
  }
	
  protected override void EndPause() {
   menu.gameObject.SetActive(false);
  }

  #region ReadyGo

  /// <summary>
  /// 準備処理 --> 待機状態へ
  /// </summary>
  protected override void DoReady() {
   // 準備画面を一瞬表示してから
   StartCoroutine(
    "Idling",
    new IdlingArguments(0.2f, 
                        () =>  {
                         // 準備画面を表示
                         GameMediator.PlaySound("ready");
                         var readyObj = new GameObject("ready");
                         var readyText = readyObj.AddComponent<GUIText>();
                         readyText.fontSize = 24;
                         readyText.text = "READY";
                         readyText.transform.position = new Vector3(0.48f, 0.6f, 0f);
                         readyText.gameObject.layer = LayerMask.NameToLayer ("Front");
                         
                         // 2秒後にゲーム開始
                         StartCoroutine(
                          "Idling",
                          new IdlingArguments(2, () =>  {
                           Object.DestroyObject(readyObj);
                           GameMediator.PlaySound("start");
                           // Play begins here: WAIT_NEXT, pausing allowed and the clock started.
                           state = STATE.WAIT_NEXT;
                           isPauseEnabled = true;
                           isTimeCountingDown = true;
                          })
                         );
                        }
    )
   );
   state = STATE.IDLING;
  }
  #endregion

  protected override void DoWaitStart() {
   // Checks visibility first so Reset runs once when the end menu appears, not every frame while
   // waiting.
   if (menu.gameObject.IsActive () == false) {
    menu.gameObject.SetActive(true);
    menu.Reset();
   }
  }

  protected override void DoFail() {
   GameMediator.PlaySound("gameover");
   IsGameOver = true;
   SaveHighScore();
   state = FieldController.STATE.WAIT_START;
  }

  /// <summary>
  /// Writes the score into the slot for the current mode only if it beats it, but calls
  /// GameMediator.Save either way.
  /// </summary>
  private void SaveHighScore(){
   if (GameData.isChainMode == true &&
       fieldState.Score > GameData.SaveData.HighScoreChainMode) {
    GameData.SaveData.HighScoreChainMode = fieldState.Score;
   } else if (GameData.isChainMode == false &&
              fieldState.Score > GameData.SaveData.HighScoreNotChainMode) {
    GameData.SaveData.HighScoreNotChainMode = fieldState.Score;
   }
   GameMediator.Save();
  }
 }
}
