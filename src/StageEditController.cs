/*
 * Coordinates the stage editor's child controllers and passes each input to the one that has the
 * focus. Each child claims the focus by sending "Activate" upwards, and Activate sets IsSelecting
 * on that child alone. Update reads the input once per frame and routes moves, decide and cancel
 * through the IsSelecting checks. The save and load menus send SaveEditData here and the editor
 * calls LoadEditData. Those paths build a FieldData from every child's CreateX method or push one
 * back through their Reset methods.
 */
using Torrivik.Game.Unity;
using System.IO;
using UnityEngine;

namespace Torrivik.Game {
	public class StageEditController : MonoBehaviour {

		private ToolController toolController;
		private EditFieldController fieldController;
		private EditNextController nextController;
		private EditOperationController operationController;
		private TetriminoIdSequence tetriminoIdSeq;
		private LoadMenuController loadMenuController;
		private SaveMenuController saveMenuController;
		private RuleController ruleController;
		private ChainModeController chainModeController;
		private NextModeController nextModeController;

		private UserInput input;

		// Use this for initialization
		void Start() {
			input = FindObjectOfType<UserInputHolder>().Input;
			
			toolController = GetComponentInChildren<ToolController>();
			fieldController = GetComponentInChildren<EditFieldController>();
			nextController = GetComponentInChildren<EditNextController>();
			operationController = GetComponentInChildren<EditOperationController>();
			tetriminoIdSeq = transform.parent.GetComponentInChildren<TetriminoIdSequence>();
			loadMenuController = transform.FindChild("LoadMenu").GetComponent<LoadMenuController>();
			saveMenuController = transform.FindChild("SaveMenu").GetComponent<SaveMenuController>();
			ruleController = transform.FindChild("Rule").GetComponent<RuleController>();
			chainModeController = transform.FindChild("ChainMode").GetComponent<ChainModeController>();
			nextModeController = transform.FindChild("NextMode").GetComponent<NextModeController>();

			// The tool palette has the focus first.
			Activate(toolController);
		}

		// Update is called once per frame
		void Update() {
			//メニュー操作中は何もしない
			if (loadMenuController.IsMenuOpened() || saveMenuController.IsMenuOpened()) {
				// While either menu is open, the menu reads the input and the editor ignores it.
				return;
			}
			
			XYButton4 state = input.GetState();

			// One horizontal and one vertical move can both happen in the same frame.
			// SendMessageUpwards runs at once, so if the first move hands over the focus, the
			// second move goes to the new controller. The move sound plays once either way.
			bool isMoved = false;
			if (state.Right.IsIntervalDown) {
				isMoved = true;
				Move(Direction4.RIGHT);
			} else if (state.Left.IsIntervalDown) {
				isMoved = true;
				Move(Direction4.LEFT);
			}

			if (state.Up.IsIntervalDown) {
				isMoved = true;
				Move(Direction4.UP);
			} else if (state.Down.IsIntervalDown) {
				isMoved = true;
				Move(Direction4.DOWN);
			}
			if (isMoved) {
				GameMediator.PlaySound("menu_move2");
			}

			if (state.Button1.IsDown) {
				GameMediator.PlaySound("button_press");	
				Decide();
			} else if (state.Button2.IsDown) {
				GameMediator.PlaySound("cancel");
				Cancel();
			}
		}

		/// <summary>
		/// Goes to the first controller whose IsSelecting is true. Activate keeps at most one of
		/// them true, so the order of checks only matters if a flag is set directly.
		/// </summary>
		private void Move(Direction4 dir) {
			if (toolController.IsSelecting) {
				toolController.Move(dir);
			} else if (fieldController.IsSelecting) {
				fieldController.Move(dir);
			} else if (nextController.IsSelecting) {
				nextController.Move(dir);
			} else if (operationController.IsSelecting) {
				operationController.Move(dir);
			} else if (ruleController.IsSelecting) {
				ruleController.Move(dir);
			} else if (chainModeController.IsSelecting) {
				chainModeController.Move(dir);
			} else if (nextModeController.IsSelecting) {
				nextModeController.Move(dir);
			}
		}

		private void Decide() {
			if (toolController.IsSelecting) {
				toolController.Decide();
			} else if (fieldController.IsSelecting) {
				fieldController.Decide();
			} else if (nextController.IsSelecting) {
				nextController.Decide();
			} else if (operationController.IsSelecting) {
				operationController.Decide();
			} else if (ruleController.IsSelecting) {
				ruleController.Decide();
			} else if (chainModeController.IsSelecting) {
				chainModeController.Decide();
			} else if (nextModeController.IsSelecting) {
				nextModeController.Decide();
			}
		}

		private void Cancel() {
			if (toolController.IsSelecting) {
				toolController.Cancel();
			} else if (fieldController.IsSelecting) {
				fieldController.Cancel();
			} else if (nextController.IsSelecting) {
				nextController.Cancel();
			} else if (operationController.IsSelecting) {
				operationController.Cancel();
			} else if (ruleController.IsSelecting) {
				ruleController.Cancel();
			} else if (chainModeController.IsSelecting) {
				chainModeController.Cancel();
			} else if (nextModeController.IsSelecting) {
				nextModeController.Cancel();
			}
		}

		/// <summary>
		/// Each child adds its own part to the same FieldData. The rule, chain-mode and next-mode
		/// controllers all write rule data, so their order follows the order Reset expects when it
		/// reads.
		/// </summary>
		public FieldData CreateFieldData() {
			FieldData fieldData = new FieldData();
			nextController.CreateNextData(fieldData);
			fieldController.CreateFieldData(fieldData);
			fieldData.MaxTetriminoId = tetriminoIdSeq.Next();
			ruleController.CreateRule(fieldData);
			chainModeController.CreateRule(fieldData);
			nextModeController.CreateRule(fieldData);
			return fieldData;
		}

		/// <summary>
		/// Reached by name from SaveMenuController. Creates the data directory on the first save,
		/// so the writer never sees a missing folder.
		/// </summary>
		private void SaveEditData(string filePath) {
			string directory = Path.GetDirectoryName(filePath);
			if (!Directory.Exists(directory)) {
				Directory.CreateDirectory(directory);
			}
			FieldData data = CreateFieldData();
            FieldDataWriter writer = new FieldDataWriter();
			writer.Write(filePath, data);
		}

		private void OpenLoadMenu() {
			loadMenuController.OpenMenu();
		}

		private void OpenSaveMenu() {
			saveMenuController.OpenMenu();
		}

		/// <summary>
		/// Changes nothing if reading fails. Otherwise the tetrimino id sequence is reset from the
		/// file before the field and the other controllers reload.
		/// </summary>
		private void LoadEditData(string filePath) {
			FieldDataReader reader = new FieldDataReader();
			FieldData data;

            if (reader.ReadFieldDataFromFile(filePath, out data)) {
                tetriminoIdSeq.Reset(data.MaxTetriminoId);

                fieldController.Reset(data);
                nextController.Reset(data);
                ruleController.Reset(data);
                chainModeController.Reset(data);
                nextModeController.Reset(data);
            }
		}

		/// <summary>
		/// An object that matches none of these types clears every flag, and then no controller
		/// receives input.
		/// </summary>
		public void Activate(object controller) {
			toolController.IsSelecting = controller is ToolController;
			fieldController.IsSelecting = controller is EditFieldController;
			nextController.IsSelecting = controller is EditNextController;
			operationController.IsSelecting = controller is EditOperationController;
			ruleController.IsSelecting = controller is RuleController;
			chainModeController.IsSelecting = controller is ChainModeController;
            nextModeController.IsSelecting = controller is NextModeController;
		}
	}
}
