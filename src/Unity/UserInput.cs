/*
 * Builds one shared XYButton4 from a set of named key-binding configs and refreshes it each frame.
 * ResetConfig merges every config's key codes into each button, so any bound key from any config
 * triggers it, while the axis dead zone comes from the last config read. Refresh must run once per
 * frame before GetState's buttons are read, and the interval setters apply one timing to all eight
 * buttons.
 */
using System.Collections.Generic;

namespace Torrivik.Game.Unity {

 /// <summary>
 /// XYButton4を値オブジェクト化したもの
 /// </summary>
 public class XYButton4Config {
  /// <summary>
  /// Dev：AxisHButton、AxisVButton:GetAxisが進行を計測する値
  /// </summary>
  public float AxisPlay {
   get;
   set;
  }

  /// <summary>
  /// Dev：KeyButton:Upボタン：キーボードのキーコード
  /// </summary>
  public int[] Up {
   get;
   set;
  }

  /// <summary>
  /// Dev：KeyButton:Leftボタン：キーボードのキーコード
  /// </summary>
  public int[] Left {
   get;
   set;
  }

  /// <summary>
  /// Dev：KeyButton:Downボタン：キーボードのキーコード
  /// </summary>
  public int[] Down {
   get;
   set;
  }

  /// <summary>
  /// Dev：KeyButton:Rightボタン：キーボードのキーコード
  /// </summary>
  public int[] Right {
   get;
   set;
  }

  /// <summary>
  /// Dev：KeyButton:Button1ボタン：キーボードのキーコード
  /// </summary>
  public int[] Button1 {
   get;
   set;
  }

  /// <summary>
  /// Dev：KeyButton:Button2ボタン：キーボードのキーコード
  /// </summary>
  public int[] Button2 {
   get;
   set;
  }

  /// <summary>
  /// Dev：KeyButton:Button3ボタン：キーボードのキーコード
  /// </summary>
  public int[] Button3 {
   get;
   set;
  }

  /// <summary>
  /// Dev：KeyButton:Button4ボタン：キーボードのキーコード
  /// </summary>
  public int[] Button4 {
   get;
   set;
  }
 }

 /// <summary>
 /// XYButton4のユーザー利便性向上ファサード
 /// ここで外部とのキーバインドの橋渡しをする。
 /// </summary>
 public class UserInput {

  /// <summary>
  /// The single button set that GetState hands out; ResetConfig changes it in place, so callers
  /// holding it see new bindings.
  /// </summary>
  private XYButton4 buttons;
  /// <summary>
  /// [コンストラクタ]
  /// </summary>
  /// <param name="configs">キーバインド情報を値オブジェクトとして渡す。</param>
  public UserInput(Dictionary<string, XYButton4Config> configs) {
   buttons = new XYButton4();
   ResetConfig(configs);
  }
  
  /// <summary>
  /// キーバインド情報を設定し直す時に使用する。
  /// </summary>
  /// <param name="configs">キーバインド情報を値オブジェクトとして渡す。</param>
  public void ResetConfig(Dictionary<string, XYButton4Config> configs) {
   // Stays 0 when configs is empty, so any nonzero axis value then counts as a press.
   var play = 0.0f;
   var up = new List<int>();
   var left = new List<int>();
   var down = new List<int>();
   var right = new List<int>();
   var button1 = new List<int>();
   var button2 = new List<int>();
   var button3 = new List<int>();
   var button4 = new List<int>();
   var empty = new int[0];
   // Dictionary order decides which config's AxisPlay wins, since each pass overwrites play.
   foreach (var v in configs.Values) {
    play = v.AxisPlay;
    // A config with no codes for a direction adds nothing for it.
    up.AddRange(v.Up ?? empty);
    left.AddRange(v.Left ?? empty);
    down.AddRange(v.Down ?? empty);
    right.AddRange(v.Right ?? empty);
    button1.AddRange(v.Button1 ?? empty);
    button2.AddRange(v.Button2 ?? empty);
    button3.AddRange(v.Button3 ?? empty);
    button4.AddRange(v.Button4 ?? empty);
   }
   buttons.Up.Play = play;
   buttons.Up.KeyCodes =  up.ToArray();
   buttons.Left.Play = play;
   buttons.Left.KeyCodes =  left.ToArray();
   buttons.Down.Play = play;
   buttons.Down.KeyCodes =  down.ToArray();
   buttons.Right.Play = play;
   buttons.Right.KeyCodes =  right.ToArray();
   // The four extra buttons are plain KeyButtons, so only key codes apply to them.
   buttons.Button1.KeyCodes =  button1.ToArray();
   buttons.Button2.KeyCodes =  button2.ToArray();
   buttons.Button3.KeyCodes =  button3.ToArray();
   buttons.Button4.KeyCodes =  button4.ToArray();
  }

  /// <summary>
  /// 状態を更新する
  /// </summary>
  public void Refresh() {
   // All buttons refresh before any interval is advanced; ProceedInterval reads Prev and Current,
   // so it must see this frame's state.
   buttons.Up.Refresh();
   buttons.Left.Refresh();
   buttons.Down.Refresh();
   buttons.Right.Refresh();
   buttons.Button1.Refresh();
   buttons.Button2.Refresh();
   buttons.Button3.Refresh();
   buttons.Button4.Refresh();
   // ProceedInterval adds the frame time only while a button stays held across two frames and
   // otherwise resets its timer.
   buttons.Up.ProceedInterval();
   buttons.Left.ProceedInterval();
   buttons.Down.ProceedInterval();
   buttons.Right.ProceedInterval();
   buttons.Button1.ProceedInterval();
   buttons.Button2.ProceedInterval();
   buttons.Button3.ProceedInterval();
   buttons.Button4.ProceedInterval();
  }

  /// <summary>
  /// キーの状態を取得する
  /// </summary>
  /// <returns>The keys.</returns>
  public XYButton4 GetState() {
   // Returns the live object, not a snapshot, so its values change on the next Refresh.
   return buttons;
  }

  /// <summary>
  /// ボタンのIntervalDownが毎回トゥルーを返す始めの間隔時間を設定する。
  /// </summary>
  /// <param name="interval">Interval.</param>
  public void SetInterval1(float interval) {
   // A negative value falls back to the 0.3 second default; zero is kept.
   if (interval < 0) {
    interval = KeyButton.DEFAULT_INTERVAL1;
   }
   buttons.Up.Interval1 = interval;
   buttons.Left.Interval1 = interval;
   buttons.Down.Interval1 = interval;
   buttons.Right.Interval1 = interval;
   buttons.Button1.Interval1 = interval;
   buttons.Button2.Interval1 = interval;
   buttons.Button3.Interval1 = interval;
   buttons.Button4.Interval1 = interval;
  }

  /// <summary>
  /// ボタンのIntervalDownが毎回トゥルーを返す次の間隔時間を設定する。
  /// </summary>
  /// <param name="interval">Interval.</param>
  public void SetInterval2(float interval) {
   // Negative falls back to the 0.1 second default.
   if (interval < 0) { 
    interval = KeyButton.DEFAULT_INTERVAL2;
   }
   buttons.Up.Interval2 = interval;
   buttons.Left.Interval2 = interval;
   buttons.Down.Interval2 = interval;
   buttons.Right.Interval2 = interval;
   buttons.Button1.Interval2 = interval;
   buttons.Button2.Interval2 = interval;
   buttons.Button3.Interval2 = interval;
   buttons.Button4.Interval2 = interval;
  }
 }
}
