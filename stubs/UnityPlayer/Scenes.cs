// The console player's scenes: a stand-in for the Unity scene files, which are engine assets and are
// not written. Each scene is built in code as shared/scenes.md lists it, creating the game's own
// classes and wiring their public fields as the scene would.
using System;
using Torrivik.Game;
using Torrivik.Game.Unity;
using UnityEngine;

namespace UnityPlayer {

	/// <summary>
	/// Builds the scenes and the prefabs they use. World positions are in block units; a GUIText's
	/// position is in viewport units.
	/// </summary>
	public static class Scenes {

		/// <summary>
		/// Index order, for Application.loadedLevel.
		/// </summary>
		public static readonly string[] NAMES = { "boot", "title", "stage_select", "stage", "endless", "stage_edit", "key_config", "clear" };

		private static GameObject blockPf;
		private static GameObject[] tetriminoPfs;
		private static GameObject stageButtonPf;
		private static GameObject menuPf;

		/// <summary>
		/// Makes the prefabs once; they are templates outside every scene.
		/// </summary>
		public static void MakePrefabs() {
			if (blockPf != null) {
				return;
			}
			blockPf = PlayerLoop.CreatePrefab("Block", go => Add(go, typeof(Block), typeof(Renderer), typeof(MeshFilter)));
			Type[] types = { typeof(TetriminoT), typeof(TetriminoI), typeof(TetriminoS), typeof(TetriminoZ), typeof(TetriminoO), typeof(TetriminoL), typeof(TetriminoJ) };
			tetriminoPfs = Array.ConvertAll(types, type => PlayerLoop.CreatePrefab(type.Name, go => {
				// Where a scene would have blockPf set in the editor, reflection sets it here, on
				// the component just added; a tetrimino class with no public field of that name
				// makes GetField return null and SetValue throw.
				type.GetField("blockPf").SetValue(go.AddComponent(type), blockPf);
			}));
			stageButtonPf = PlayerLoop.CreatePrefab("StageButton", go => go.AddComponent<Renderer>().materials = new[] { new Material(), new Material() });
			menuPf = PlayerLoop.CreatePrefab("Menu", go => go.AddComponent<Menu>());
		}

		public static void Build(string name) {
			switch (name) {
			case "boot":
				Make("GameController", null, 0, 0, typeof(GameController));
				Make("GameData", null, 0, 0, typeof(GameData));
				Make("GameMediator", null, 0, 0, typeof(GameMediator), typeof(AudioSource));
				break;
			case "title":
				BuildTitle();
				break;
			case "stage_select":
				BuildStageSelect();
				break;
			case "stage":
				BuildStage();
				break;
			case "endless":
				BuildEndless();
				break;
			case "stage_edit":
				BuildStageEdit();
				break;
			case "key_config":
				BuildKeyConfig();
				break;
			}
		}

		private static void BuildTitle() {
			Make("UserInputHolder", null, 0, 0, typeof(UserInputHolder));
			Transform title = Make("Title", null, 0, 0, typeof(TitleController));
			Make("Menu", title, 0, 0, typeof(Menu));
			Make("EndlessMenu", title, 0, 0, typeof(Menu)).gameObject.SetActive(false);
			Make("EndlessBreakDown", title, 0, 0).gameObject.SetActive(false);
		}

		private static void BuildStageSelect() {
			Make("UserInputHolder", null, 0, 0, typeof(UserInputHolder));
			Make("Main Camera", null, 0, 0, typeof(Camera));
			Transform stageSelect = Make("StageSelect", null, 0, 0);
			Make("Buttons", stageSelect, 0, 0, typeof(StageSelectController)).GetComponent<StageSelectController>().stageBtnPf = stageButtonPf;
			Make("BGEffect", stageSelect, 0, 0, typeof(ParticleSystem));
			Make("StageTitle", stageSelect, 0.05f, 0.3f, typeof(GUIText));
			Make("StageDescription", stageSelect, 0.05f, 0.25f, typeof(GUIText));
		}

		private static void BuildStage() {
			Make("UserInputHolder", null, 0, 0, typeof(UserInputHolder));
			TetriminoIdSequence sequence = Make("TetriminoIdSequence", null, 0, 0, typeof(TetriminoIdSequence)).GetComponent<TetriminoIdSequence>();
			FieldMaker maker = Make("FieldMaker", null, 0, 0, typeof(FieldMaker)).GetComponent<FieldMaker>();
			Transform stage = Make("Stage", null, 0, 0);
			maker.field = MakePlayField(stage, sequence, typeof(StageFieldController));
			Make("DeadMenu", stage, 0, 0, typeof(Menu)).gameObject.SetActive(false);
			Make("ClearMenu", stage, 0, 0, typeof(Menu)).gameObject.SetActive(false);
			MakeRuleDisplay(stage);
			MakeMarks(stage);
			Make("BG Camera", stage, 0, 0, typeof(Camera)).gameObject.SetActive(false);
			Make("Camera", stage, 0, 0, typeof(Camera)).gameObject.SetActive(false);
			Make("Front Camera", stage, 0, 0, typeof(Camera)).gameObject.SetActive(false);
			Make("InputState", stage, 0.8f, 0.05f, typeof(GUIText), typeof(InputStateControl));
		}

		private static void BuildEndless() {
			Make("UserInputHolder", null, 0, 0, typeof(UserInputHolder));
			TetriminoIdSequence sequence = Make("TetriminoIdSequence", null, 0, 0, typeof(TetriminoIdSequence)).GetComponent<TetriminoIdSequence>();
			Transform endless = Make("Endless", null, 0, 0);
			MakePlayField(endless, sequence, typeof(FreePlayFieldController));
			Make("Menu", endless, 0, 0, typeof(Menu)).gameObject.SetActive(false);
			Make("Score", endless, 0.7f, 0.5f, typeof(GUIText));
			Make("HighScore", endless, 0.7f, 0.45f, typeof(GUIText));
			Make("Time", endless, 0.7f, 0.4f, typeof(GUIText));
			Make("InputState", endless, 0.8f, 0.05f, typeof(GUIText), typeof(InputStateControl));
		}

		/// <summary>
		/// The preview tree comes first, so that its behaviours have started before EditController,
		/// added last, switches it off.
		/// </summary>
		private static void BuildStageEdit() {
			Make("UserInputHolder", null, 0, 0, typeof(UserInputHolder));
			Transform root = Make("StageEdit", null, 0, 0);
			TetriminoIdSequence sequence = Make("TetriminoIdSequence", root, 0, 0, typeof(TetriminoIdSequence)).GetComponent<TetriminoIdSequence>();
			Transform preview = Make("Preview", root, 0, 0);
			MakePlayField(preview, sequence, typeof(StagePreviewController));
			Make("Menu", preview, 0, 0, typeof(Menu)).gameObject.SetActive(false);
			MakeRuleDisplay(preview);
			MakeMarks(preview);

			Transform edit = Make("Edit", root, 0, 0, typeof(StageEditController));
			Transform tool = Make("Tool", edit, 0, -3, typeof(ToolController));
			Transform item = Make("Item", tool, 0, -3);
			string[] names = { "Blue", "Green", "Purple", "Orange", "Red", "SkyBlue", "Yellow", "Transparent", "Del" };
			Block.Color[] colors = { Block.Color.BLUE, Block.Color.GREEN, Block.Color.PURPLE, Block.Color.ORANGE, Block.Color.RED, Block.Color.SKYBLUE, Block.Color.YELLOW, Block.Color.TRANSPARENT, Block.Color.NULL };
			for (int i = 0; i < names.Length; i++) {
				Make(names[i], item, 1 + i, -3, typeof(ToolBlock)).GetComponent<ToolBlock>().color = colors[i];
			}
			Make("Cursor", tool, 1, -3, typeof(ToolCursor));
			Transform field = Make("Field", edit, 0, 0, typeof(Field), typeof(EditFieldController));
			field.GetComponent<Field>().blockPf = blockPf;
			Make("Cursor", field, 0, 0, typeof(FieldCursor));
			Transform next = Make("Next", edit, 13, 20, typeof(EditNextController));
			Make("Generator", next, 13, 20, typeof(NextGenerator)).GetComponent<NextGenerator>().tetriminoPfs = tetriminoPfs;
			Make("Cursor", next, 12, 20).gameObject.SetActive(false);
			Make("TriangleUp", next, 14, 21, typeof(DirectionCursor), typeof(MeshFilter), typeof(Renderer)).gameObject.SetActive(false);
			Make("TriangleDown", next, 14, -5, typeof(DirectionCursor), typeof(MeshFilter), typeof(Renderer)).gameObject.SetActive(false);
			Transform operation = Make("Operation", edit, 0, 0, typeof(EditOperationController));
			Transform buttons = Make("Item", operation, 0, 0);
			foreach (string name in new[] { "Preview", "Next", "Save", "Load", "Back" }) {
				Make(name, buttons, 0, 0, typeof(OperationBtn), typeof(Renderer));
			}
			Transform rule = Make("Rule", edit, 20, 8, typeof(RuleController));
			Make("RuleText", rule, 0.7f, 0.35f, typeof(GUIText));
			Make("Color", rule, 20, 8, typeof(Block), typeof(Renderer));
			foreach (string name in new[] { "TriangleUp", "TriangleDown", "TriangleLeft", "TriangleRight" }) {
				Make(name, rule, 20, 8, typeof(DirectionCursor), typeof(MeshFilter), typeof(Renderer));
			}
			MakeToggle(edit, "ChainMode", typeof(ChainModeController), 0.3f);
			MakeToggle(edit, "NextMode", typeof(NextModeController), 0.25f);
			Make("LoadMenu", edit, 0, 0, typeof(LoadMenuController)).GetComponent<LoadMenuController>().menuPf = menuPf;
			edit.Find("LoadMenu").gameObject.SetActive(false);
			Make("SaveMenu", edit, 0, 0, typeof(SaveMenuController)).GetComponent<SaveMenuController>().menuPf = menuPf;
			edit.Find("SaveMenu").gameObject.SetActive(false);

			root.gameObject.AddComponent<EditController>();
		}

		private static void BuildKeyConfig() {
			Make("UserInputHolder", null, 0, 0, typeof(UserInputHolder));
			Transform keyConfig = Make("KeyConfig", null, 0, 0);
			for (int i = 1; i <= 4; i++) {
				Make("Button" + i, keyConfig, 0, 0, typeof(GUIText));
			}
			Transform hint = Make("Hint", keyConfig, 0.1f, 0.2f, typeof(GUIText));
			hint.guiText.text = "パッドのボタンを押してください";
			hint.gameObject.SetActive(false);
			Make("Menu", keyConfig, 0, 0, typeof(Menu));
			// Added last, so the menu's Update comes first and does not also take the key that ends the wait.
			keyConfig.gameObject.AddComponent<KeyConfigController>();
		}

		/// <summary>
		/// The field with its next queue, and the hold beside it.
		/// </summary>
		private static Field MakePlayField(Transform parent, TetriminoIdSequence sequence, Type controller) {
			Field field = Make("Field", parent, 0, 0, typeof(Field), controller).GetComponent<Field>();
			field.tetriminoIdSequence = sequence;
			field.blockPf = blockPf;
			Transform next = Make("Next", field.transform, 13, 20, typeof(NextController));
			next.GetComponent<NextController>().tetriminoIdSequence = sequence;
			Make("Generator", next, 13, 20, typeof(NextGenerator)).GetComponent<NextGenerator>().tetriminoPfs = tetriminoPfs;
			Make("Hold", parent, -6, 20);
			return field;
		}

		private static void MakeRuleDisplay(Transform parent) {
			Transform rule = Make("Rule", parent, 20, 8, typeof(RuleDisplayController));
			Make("RuleText", rule, 0.7f, 0.35f, typeof(GUIText));
			Make("Color", rule, 20, 8, typeof(Block), typeof(Renderer));
			Make("ChainMode", parent, 0.7f, 0.3f, typeof(GUIText), typeof(ChainModeDisplayController));
		}

		/// <summary>
		/// The marks are pictures in the game; here they show as a text.
		/// </summary>
		private static void MakeMarks(Transform parent) {
			Make("CorrectMark", parent, 0.45f, 0.7f, typeof(GUIText)).guiText.text = "○";
			Make("IncorrectMark", parent, 0.45f, 0.7f, typeof(GUIText)).guiText.text = "×";
			parent.Find("CorrectMark").gameObject.SetActive(false);
			parent.Find("IncorrectMark").gameObject.SetActive(false);
		}

		private static void MakeToggle(Transform parent, string name, Type controller, float y) {
			Transform toggle = Make(name, parent, 0, 0, controller);
			Make("Text", toggle, 0.7f, y, typeof(GUIText));
			Make("TriangleLeft", toggle, 0, 0, typeof(DirectionCursor), typeof(MeshFilter), typeof(Renderer));
			Make("TriangleRight", toggle, 0, 0, typeof(DirectionCursor), typeof(MeshFilter), typeof(Renderer));
		}

		private static Transform Make(string name, Transform parent, float x, float y, params Type[] components) {
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			go.transform.position = new Vector3(x, y, 0);
			Add(go, components);
			return go.transform;
		}

		private static void Add(GameObject go, params Type[] components) {
			foreach (Type type in components) {
				go.AddComponent(type);
			}
		}
	}
}
