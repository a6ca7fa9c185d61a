/*
 * Runs one game per frame through a state machine: a READY countdown, spawning a piece from
 * NextController or the hold slot, player control with a lock timer, then repeated passes of
 * Field.DropBlocks and row clearing before the next spawn. Timed waits run as Idling coroutines
 * while state sits at IDLING, which DoUpdate ignores; their callbacks set the next state. Pausing
 * saves the current state in stateBeforePause and restores it on resume. activeMino, its ghost
 * clone and hold are reparented between this object, the field and the Hold object as they change
 * roles.
 */
using UnityEngine;
using System.Collections;
using Torrivik.Game;
using Torrivik.Game.Unity;

namespace Torrivik.Game {

public class FieldController : MonoBehaviour {

	/// <summary>
	/// Minimum fall speed in rows per second; DoDroping never lets a piece fall slower than this.
	/// </summary>
	public int gravity = 1;
	/// <summary>
	/// The piece locks after it has stayed grounded for more than this many seconds, counted with
	/// groundRate in DoDroping.
	/// </summary>
	public const float GROUND_TIME = 1.5f;

	public bool IsGameOver { get; set; }

	/// <summary>
	/// whether pause is enabled
	/// </summary>
	protected bool isPauseEnabled;

	#region state
	protected STATE state;
	protected enum STATE {
		INIT,
		READY,
		WAIT_NEXT,
		DROPING,
		AFTER_DROPPING,
		WAIT_START,
		AFTER_VANISHING,
		WAIT_CHAIN,
		CLEAR_JUDGEMENT,
		CLEAR,
		FAIL,
		PAUSING,
		NEXT_END,
		/// <summary>
		/// No case in DoUpdate handles IDLING, so nothing runs until a coroutine callback moves the
		/// state on.
		/// </summary>
		IDLING,
	}
	#endregion

	// フィールドの管理
	protected Field field;
	
	// ブロックの落下スピードのカウント用
	protected float groundTotal = 0;
	/// <summary>
	/// Timer for the 0.045-second spacing between DropBlocks steps in DoAfterVanishing.
	/// </summary>
	protected float dropTotal = 0;

	// 動かすテトリミノ
	protected Tetrimino activeMino;
	// テトリミノのｙ軸の位置
	protected float activeMinoY = 0;
	// テトリミノ落下先の表示
	protected Tetrimino ghostMino;
	
	// ネクスト生成器
	private NextController nextController;
	// ホールドの状態管理
	protected bool canHold = false;
	/// <summary>
	/// Piece set aside by the player; null when the slot is empty.
	/// </summary>
	protected Tetrimino hold;
	// ホールドの表示
	protected GameObject holdGO;

	protected FieldState fieldState;

	protected bool isDropEnd;

	private UserInput input {get; set;}

	public Material ghostMaterial;

	void Start() {
		DoStart();
	}

	/// <summary>
	/// Looks up input, field, nextController, the Hold object (by name) and fieldState; every other
	/// step depends on these being set.
	/// </summary>
	protected virtual void DoStart() {
		input = FindObjectOfType<UserInputHolder>().Input;
		this.field = GetComponent<Field>();
		this.nextController = gameObject.GetComponentInChildren<NextController>();
		this.holdGO = GameObject.Find("Hold");
		this.fieldState = new FieldState(this.field);

		GameMediator.LoadSound("hold", null);
		GameMediator.LoadSound("line_clear", null);
		GameMediator.LoadSound("ground", null);
		GameMediator.LoadSound("gameover", null);
		GameMediator.LoadSound("turn", null);
	}
	
	void Update () {
		DoUpdate();
	}

	/// <summary>
	/// Button4 toggles pause once DoReady has enabled it, and that frame does no other state work.
	/// </summary>
	protected virtual void DoUpdate() {
		var xyButton4 = input.GetState();
		if(isPauseEnabled && xyButton4.Button4.IsDown) {
			TogglePause();
			return;
		}
		
		switch(state) {
		case STATE.INIT: {
				DoInit();
			}
			break;
		case STATE.READY: {
				DoReady();
			}
			break;
		case STATE.WAIT_NEXT:
			DoWaitNext();
			break;
		case STATE.DROPING:
			DoDroping();
			break;
		case STATE.AFTER_DROPPING:
			DoAfterDropping();
			break;
		case STATE.AFTER_VANISHING: {
				DoAfterVanishing();
			}
			break;
		case STATE.WAIT_CHAIN: {
				DoWaitChain();
			}
			break;
		case STATE.CLEAR_JUDGEMENT:
			DoClearJudgement();
			break;
		case STATE.CLEAR:
			DoClear();
			break;
		case STATE.FAIL:
			DoFail();
			break;
		case STATE.NEXT_END:
			DoNextEnd();
			break;
		case STATE.WAIT_START: {
				DoWaitStart();
			}
			break;
		case STATE.PAUSING:
			DoPausing();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Steps the field down one row every 0.045 seconds. While DropBlocks reports movement, Rechain
	/// refreshes appearance; once it returns true, WAIT_CHAIN looks for rows the fall has
	/// completed.
	/// </summary>
	void DoAfterVanishing() {
		if(dropTotal < 0.045f) {
			dropTotal += Time.deltaTime;
			return;
		}
		dropTotal = 0f;

		if(!field.DropBlocks()) {
			this.field.Rechain();
			return;
		}
		state = STATE.WAIT_CHAIN;
		
	}

	/// <summary>
	/// Resuming restores stateBeforePause. Coroutines already started keep running during a pause,
	/// which is why DoWaitChain's callback checks for PAUSING.
	/// </summary>
	void TogglePause() {
		if(state == STATE.PAUSING) {
			// ポーズ解除
			state = stateBeforePause;
			EndPause();
		} else {
			// ポーズ
			stateBeforePause = state;
			state = STATE.PAUSING;
			BeginPause();
		}
	}
	
	protected virtual void BeginPause() {
	}
	
	protected virtual void EndPause() {
	}
	
	void DoPausing() {

	}

	/// <summary>
	/// Copies the active piece's position and direction onto the hidden clone, then lowers it one
	/// row at a time until IsGround, going no lower than y -2.
	/// </summary>
	private void DrawGhost() {
		if(ghostMino == null) {
			return;
		}

		ghostMino.gameObject.SetActive(true);

		ghostMino.Pos = activeMino.Pos;
		ghostMino.SetDirection(activeMino.Dir);
		for(int i = activeMino.Pos.y; i >= -2; i--) {
			if(ghostMino.IsGround(field)) {
				break;
			}
			ghostMino.Pos = new Point2D(ghostMino.Pos.x, i);
		}

		ghostMino.MoveToGridPosition(ghostMino.Pos.x, ghostMino.Pos.y);
		
		var position = ghostMino.transform.localPosition;
		// Overrides the depth after MoveToGridPosition so the ghost sits at z 0.01.
		position.z = 0.01f;
		ghostMino.transform.localPosition = position;
	}

	#region vanish aid method
	
	/// <summary>
	/// delete and drop block.
	/// </summary>
	protected void VanishLines(System.Collections.Generic.List<int> vanishYs) {

		// fieldState.Chain receives the rows before Field.VanishLines destroys their blocks.
		fieldState.Chain(vanishYs);
		field.VanishLines(vanishYs);

		
		GameMediator.PlaySound("line_clear");
		
	}

	/// <summary>
	/// Started through StartCoroutine with its name as a string, which passes args as its one
	/// parameter; waits IdleTime seconds, then runs Action.
	/// </summary>
	IEnumerator Idling(IdlingArguments args) {
		yield return new WaitForSeconds(args.IdleTime);
		args.Action();
	}

	protected struct IdlingArguments {
		public IdlingArguments(float time, System.Action action) : this() {
			IdleTime = time;
			Action = action;
		}

		public float IdleTime { get; private set; }
		public System.Action Action { get; private set; }
	}
	
	#endregion

	/// <summary>
	/// Spawns the next piece at column 4, row 19; returns false without touching activeMino when
	/// the queue is empty.
	/// </summary>
	private bool ProceedNext() {

		int x = 4;
		int y = 20 - 1;
		
		// activeMinoに新しいブロックを追加
		var next = nextController.Next();

		if(next == null) {
			return false;
		}
		SetActiveMino(next);
		activeMino.gameObject.transform.parent = this.gameObject.transform;
		activeMino.MoveToGridPosition(x, y);
		this.activeMinoY = y;

		return true;
	}

	/// <summary>
	/// ホールドの入れ替えを行います。
	/// ホールドが空であった場合activeMinoが代入された後、
	/// canHoldをfalseに、
	/// activeMinoにnextを呼んだtetriminoが入って、生成されます。
	/// </summary>
	private void holdTetrimino() {
		// Swap: the held piece re-enters at the spawn cell and the current one goes to the hold
		// slot below.
		if(hold != null) {
			Tetrimino swap = hold;
			hold = activeMino;
			SetActiveMino(swap);
			activeMino.MoveToGridPosition(4, 20 - 1);
			this.activeMinoY = activeMino.Pos.y;
		}
		else {
			// Empty hold: the ghost is destroyed here and ProceedNext creates a new one;
			// DoWaitNext only allows this branch when a next piece exists.
			this.hold = activeMino;
			DestroyObject(ghostMino.gameObject);
			this.ghostMino = null;

			ProceedNext();
		}

		// One hold per spawned piece; DoWaitNext sets canHold again.
		canHold = false;

		// ポジションを右ると指定場所に移動する
		this.hold.gameObject.transform.parent = this.holdGO.transform;
		this.hold.MoveToHoldPosition();

		GameMediator.PlaySound("hold");
	}

	/// <summary>
	/// The ghost is a new Instantiate clone of the piece, colored GHOST and kept inactive until
	/// DrawGhost shows it; passing null clears both.
	/// </summary>
	private void SetActiveMino(Tetrimino tetrimino) {
		this.activeMino = tetrimino;
		if(tetrimino != null) {
			this.activeMino.transform.parent = gameObject.transform;
		}

		if(ghostMino != null) {
			DestroyObject(ghostMino.gameObject);
		}
		
		if(tetrimino != null) {
			ghostMino = Instantiate(tetrimino) as Tetrimino;
			ghostMino.transform.parent = gameObject.transform;
			ghostMino.gameObject.SetActive(false);
			ghostMino.SetColor(Block.Color.GHOST);
		} else {
			ghostMino = null;
		}
	}

	//-----------------------------------------------------------------
	// STATE 処理
	//-----------------------------------------------------------------

	protected virtual void DoInit() {
		this.state = STATE.READY;
	}

	/// <summary>
	/// Waits 0.2 seconds, shows a READY label for 2 seconds, then enters WAIT_NEXT. Pause stays
	/// disabled until then, so the countdown cannot be paused.
	/// </summary>
	protected virtual void DoReady() {
		this.StartCoroutine("Idling", new IdlingArguments(0.2f, delegate() {
			GameMediator.PlaySound("ready");
			var readyGo = new GameObject("ready");
			var guiText = readyGo.AddComponent<GUIText>();
			guiText.fontSize = 24;
			guiText.text = "READY";
			guiText.transform.position = new Vector3(0.48f, 0.6f, 0);
			guiText.gameObject.layer = LayerMask.NameToLayer("Front");

			this.StartCoroutine("Idling", new IdlingArguments(2.0f, delegate() {
				DestroyObject(readyGo);
				GameMediator.PlaySound("start");
				state = STATE.WAIT_NEXT;

				isPauseEnabled = true;
			}));
		}));
		state = STATE.IDLING;
	}

	/// <summary>
	/// With the queue empty, the held piece is played instead; with neither, the game fails.
	/// canHold is true only if another piece could take the current one's place, which the
	/// empty-hold branch of holdTetrimino needs.
	/// </summary>
	protected virtual void DoWaitNext() {
		if(!ProceedNext()) {
			if(hold == null) {
				this.state = STATE.FAIL;
				return;
			}
			SetActiveMino(hold);
			hold = null;
			activeMino.MoveToGridPosition(4, 20 - 1);
			this.activeMinoY = activeMino.Pos.y;
		}
		if(field.IsDead(activeMino)) {
			state = STATE.FAIL;
			return;
		}
		state = STATE.DROPING;
		canHold = nextController.HasNext() || hold != null;
		activeMinoY = activeMino.Pos.y;
	}

	/// <summary>
	/// Full rows are cleared after 0.4 seconds and flow back to AFTER_VANISHING, so drop and clear
	/// repeat until no row is full; then CLEAR_JUDGEMENT closes the chain. A pause during the wait
	/// changes the resume state instead of overwriting PAUSING.
	/// </summary>
	protected virtual void DoWaitChain() {
		System.Collections.Generic.List<int> vanishYs;
		if(field.IsLinesVanished(out vanishYs)) {
			StartCoroutine("Idling", new IdlingArguments(0.4f, delegate() {
				this.VanishLines(vanishYs);
				if(state == STATE.PAUSING) {
					stateBeforePause = STATE.AFTER_VANISHING;
					return;
				}
				this.state = STATE.AFTER_VANISHING;
			}));
			state = STATE.IDLING;
		} else {
			state = STATE.CLEAR_JUDGEMENT;
		}
	}

	/// <summary>
	/// Ends the chain count in fieldState and returns to spawning.
	/// </summary>
	protected virtual void DoClearJudgement() {
		fieldState.EndChain();
		state = STATE.WAIT_NEXT;
	}

	protected virtual void DoClear() {}

	protected virtual void DoFail() {}

	protected virtual void DoNextEnd() {}

	/// <summary>
	/// ブロックを落下させる
	/// </summary>
	protected virtual void DoDroping() {
		// Per frame: ghost, hold (which ends the frame), rotation, sideways move, fall, then the
		// lock timer.
		var xyButton4 = input.GetState();

		DrawGhost();
		
		// テトリミノホールド
		if(canHold && xyButton4.Button3.IsDown) {
			holdTetrimino();
			return;
		}

		// Captured before rotation, sideways moves and falling, so any change of grid position
		// this frame rewinds the lock timer below.
		var lastPos = activeMino.Pos;	
		
		if(xyButton4.Button1.IsDown) {
			activeMino.TurnRightOnField(field);
			GameMediator.PlaySound("turn");
		} else if(xyButton4.Button2.IsDown) {
			activeMino.TurnLeftOnField(field);
			GameMediator.PlaySound("turn");
		}

		var minoY = activeMino.Pos.y;
		
		// 落下
		// 下方向への動き
		if(lastPos.y != minoY) {
			// A rotation that shifted the piece vertically resyncs the fractional height.
			this.activeMinoY = minoY;
		}
		
		float dropVelocity = this.gravity;
		// user input
		if(xyButton4.Right.IsIntervalDown && activeMino.IsMovable(field)) {
			activeMino.Pos = new Point2D(activeMino.Pos.x + 1, activeMino.Pos.y);
		} else if(xyButton4.Left.IsIntervalDown && activeMino.IsMovable(field, true)) {
			activeMino.Pos = new Point2D(activeMino.Pos.x - 1, activeMino.Pos.y);
		}
		// Hard drop: the huge velocity steps the piece down to the ground this frame, and
		// groundTotal 2.5 already exceeds GROUND_TIME, so it locks in the same frame.
		if(xyButton4.Up.IsDown) {
			dropVelocity = int.MaxValue;
			groundTotal = 2.5f;
		} else if(xyButton4.Down.IsActive) {
			// Holding Down falls at 40 rows per second.
			dropVelocity = 40;
		}
		dropVelocity = Mathf.Max(this.gravity, dropVelocity);
		// Lerp from 0 with t = deltaTime gives dropVelocity * deltaTime while deltaTime is at most
		// 1. Example: gravity 1 at 0.016 s per frame moves activeMinoY from 19 to 18.984; its
		// ceiling stays 19 until it passes below 18, about 63 frames later, when diff becomes 1
		// and the piece steps one row.
		activeMinoY -= Mathf.Lerp(0f, dropVelocity, Time.deltaTime);
		minoY = (int)Mathf.Ceil(activeMinoY);
		int diff = activeMino.Pos.y - minoY;
		// Steps one row at a time so the piece stops on the first grounded row instead of passing
		// through blocks.
		for(int i = 0; i < diff; i++) {
			if(activeMino.IsGround(field)) {
				break;
			}
			activeMino.Pos = new Point2D(activeMino.Pos.x, activeMino.Pos.y - 1);
		}
		
		//自然落下によってブロックが地面に接地しているか
		if(activeMino.IsGround(field)) {
			// Lock: PlaceTetrimino moves the blocks under the field before the piece object is
			// destroyed.
			if(groundTotal > GROUND_TIME) {
				// 着地が確定した場合 <=>	ブロックの固定
				GameMediator.PlaySound("ground");
				field.PlaceTetrimino(activeMino);
				DestroyObject(this.activeMino.gameObject);
				SetActiveMino(null);
				
				groundTotal = 0;
				
				// 出現位置にブロックが写っていないかどうかを判断し、死亡通知
				if(field.IsBlockInTopRow()) {
					state = STATE.FAIL;
					return;
				}
				state = STATE.AFTER_DROPPING;
			} else {
				// The timer runs at 1 per second, rewinds at 3 per second on a frame where the
				// grid position changed, and runs at 3 per second while Down is held. From 0 it
				// locks after 1.5 s, or 0.5 s holding Down. It is reset only on lock, so it can go
				// negative.
				float groundRate = 1;

				if(lastPos != activeMino.Pos) {
					groundRate = -3;
				} else if(xyButton4.Down.IsActive) {
					groundRate = 3;
				}

				groundTotal += Time.deltaTime * groundRate;
				
				activeMino.MoveToGridPosition(activeMino.Pos.x, activeMino.Pos.y);
				// Snaps the fractional height to the grounded row so it stops accumulating below
				// it.
				activeMinoY = activeMino.Pos.y;
			}
		} else {
			activeMino.MoveToGridPosition(activeMino.Pos.x, activeMino.Pos.y);
		}
	}

	/// <summary>
	/// Sends the freshly locked field through the same drop-and-clear passes used after a row
	/// clear.
	/// </summary>
	private void DoAfterDropping() {
		isDropEnd = false;
		state = STATE.AFTER_VANISHING;
	}

	protected virtual void DoWaitStart() {
		// Waits while IsGameOver is true, then restarts from READY.
		if(!IsGameOver) {
			state = STATE.READY;
		}
	}

	protected STATE stateBeforePause;

	/// <summary>
	/// Replaces fieldState with a new one bound to the same field.
	/// </summary>
	protected void ClearFieldState() {
		fieldState = new FieldState(field);
	}
}

}
