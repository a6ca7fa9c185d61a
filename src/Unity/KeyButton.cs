using UnityEngine;

namespace Torrivik.Game.Unity {

 /// <summary>
 /// キー入力のkeyCodesで指定されいずれかのキーが押されたかをチェックして、押下状態を管理します。
 /// IsIntervalDownを使用すると、一定間隔でIsDown=ONしたかのように動作します。
 /// </summary>
 public class KeyButton {

  /// <summary>
  /// インターバル時間初期値
  /// </summary>
  public const float DEFAULT_INTERVAL1 = 0.3f;
  /// <summary>
  /// Repeat period used once Interval1 has passed while the button stays held.
  /// </summary>
  public const float DEFAULT_INTERVAL2 = 0.1f;

  /// <summary>
  /// 検査判定を行うキーコードの配列を保持します。
  /// </summary>
  /// <value>The key codes.</value>
  public int[] KeyCodes {
   get;
   set;
  }

  /// <summary>
  /// IsIntervalDownが毎回トゥルーを返す始めの間隔時間を返します。
  /// </summary>
  /// <value>initial interval time</value>
  public float Interval1 {
   get;
   set;
  }

  /// <summary>
  /// IsIntervalDownを参考にしてinterval1の後interval2の間隔で毎回トゥルーを返します。
  /// IsDownと共に使用することであたかも毎回トゥルーを返すように動作します。
  /// </summary>
  /// <value>interval2</value>
  public float Interval2 {
   get;
   set;
  }

  /// <summary>
  /// プライベート：IsIntervalDownの時間をはかります。
  /// </summary>
  private float interval;

  /// <summary>
  /// プライベート：IsIntervalDownの判定をした時点からどのぐらいの時間がたったかをはかります。
  /// </summary>
  protected float timeFromLastInterval;

  /// <summary>
  /// プライベート：最終フレームでキー入力のkeyCodesで指定されいずれかのキーが押されたかどうか。
  /// </summary>
  protected bool Prev;

  /// <summary>
  /// プライベート：現在フレームでキー入力のkeyCodesで指定されいずれかのキーが押されたかどうか。
  /// </summary>
  protected bool Current;

  /// <summary>
  /// [コンストラクタ]
  /// </summary>
  public KeyButton() {
   // Starts with no keys bound, so Refresh reports not pressed until KeyCodes is set.
   KeyCodes = new int[0];
   Interval1 = DEFAULT_INTERVAL1;
   Interval2 = DEFAULT_INTERVAL2;
  }

  /// <summary>
  /// ボタンがアクティブ（キー入力のkeyCodesで指定されいずれかのキーが押された状態）かを返します。
  /// </summary>
  /// <value><c>true</c> if this button is active; otherwise, <c>false</c>.</value>
  public bool IsActive {
   get { return Current; }
  }

  /// <summary>
  /// ボタンが押上確定したかを返します。
  /// </summary>
  /// <value><c>true</c> if is up; otherwise, <c>false</c>.</value>
  public bool IsUp {
   get { return Prev && !Current; }
  }

  /// <summary>
  /// ボタンが押下確定したかを返します。
  /// </summary>
  /// <value><c>true</c> if is down; otherwise, <c>false</c>.</value>
  public bool IsDown {
   get { return !Prev && Current; }
  }

  /// <summary>
  /// ボタンがアクティブ時に一定間隔毎に常にトゥルーを返します。
  /// ただし、Prev、Currentの判断はありませんので、一度ボタンを離して、再度呼び出されて押された状態になった場合は、
  /// 再度インターバル1の感覚を経てからトゥルーを返します。
  /// </summary>
  /// <value><c>true</c> if is interval down; otherwise, <c>false</c>.</value>
  public bool IsIntervalDown {
   get {
    if (!IsActive) return false;
    // On the press frame ProceedInterval sets interval to -1, so this is true at once. It is true
    // again after Interval1, then every Interval2. Reading it resets the timer, so read it at most
    // once per frame: a second read in the same frame returns false.
    var ret = (timeFromLastInterval > interval);
    if (ret) {
     timeFromLastInterval = 0;
     if (interval == -1)
      interval = Interval1;
     else
      interval = Interval2;
    }
    return ret;
   }
  }

  /// <summary>
  /// 現在のキーの押下crをチェックして、押下状態を更新します。
  /// ボタンを使用する前に毎フレーム呼び出しておく必要があります。
  /// </summary>
  public virtual void Refresh() {
   // Prev must be taken before Current is overwritten; IsDown and IsUp compare the two.
   Prev = Current;
   if (KeyCodes == null) {
    Current = false;
   } else {
    var ret = false;
    foreach (int i in KeyCodes)
     if (Input.GetKey((KeyCode)i)) {
      ret = true;
      break;
     }
    Current = ret;
   }
  }
  
  /// <summary>
  /// ボタン間隔を進めます。憩しなければIsIntervalDownは常にトゥルーになります。
  /// ボタンを使用する前に毎フレーム呼び出しておく必要があります。
  /// </summary>
  public void ProceedInterval() {
   // Reads Prev and Current, so it must run after Refresh in the same frame. Any frame not held
   // both now and before resets the timer.
   if (Prev && Current)
    timeFromLastInterval += Time.deltaTime;
   else {
    timeFromLastInterval = 0;
    interval = -1;
   }
  }

  /// <summary>
  /// オブジェクトの文字列表現を返します。
  /// </summary>
  /// <returns>A <see cref="System.String"/> that represents the current <see cref="Torrivik.Game.Unity.KeyButton"/>.</returns>
  public override string ToString() {
   return "IsActive:" + IsActive + " IsDown:" + IsDown + " IsUp:" + IsUp;
  }
 }
}
