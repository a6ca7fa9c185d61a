/*
 * Chooses whether extra next pieces are generated beyond the edited queue. The choice is shown as
 * text, with left and right arrows while selecting. LEFT and RIGHT cycle selectedIndex through the
 * NextMode values, UP hands control to chain mode, and DOWN hands it to the operation buttons.
 * CreateRule writes the choice into FieldData, and Reset reads it back.
 */
namespace Torrivik.Game {
using UnityEngine;

public class NextModeController : MonoBehaviour {

    private ToolController toolController;
    private ChainModeController chainModeController;
    private EditOperationController operationController;

    private bool isRuleSelected;
    private CyclicInt selectedIndex;
    private GUIText text;
    private GameObject upCursor;
    private GameObject downCursor;
    private GameObject leftCursor;
    private GameObject rightCursor;

    public bool IsSelecting {
        get;
        set;
    }

    void Start() {
        toolController = transform.parent.GetComponentInChildren<ToolController>();
        chainModeController = transform.parent.GetComponentInChildren<ChainModeController>();
        operationController = transform.parent.GetComponentInChildren<EditOperationController>();

        text = transform.FindChild("Text").GetComponent<GUIText>();

        leftCursor = transform.FindChild("TriangleLeft").gameObject;
        rightCursor = transform.FindChild("TriangleRight").gameObject;
        // The range is 0 to enum count-1, starting at 0. CreateRule casts the index straight to
        // NextMode, so this matches enum values numbered 0 through count-1.
        selectedIndex = new CyclicInt(0, System.Enum.GetValues(typeof(NextGenerator.NextMode)).Length - 1, 0);
    }

    void Update() {
        if (selectedIndex == (int)NextGenerator.NextMode.NORMAL) {
            // NORMAL shows the "with extra nexts" label and EDIT_ONLY the "without" label.
            text.text = "追加ネクストあり";
        } else if (selectedIndex == (int)NextGenerator.NextMode.EDIT_ONLY) {
            text.text = "追加ネクストなし";
        }

        if (IsSelecting) {
            leftCursor.SetActive(true);
            rightCursor.SetActive(true);
        } else {
            leftCursor.SetActive(false);
            rightCursor.SetActive(false);
        }
    }

    public void Move(Direction4 dir) {
        if (dir == Direction4.LEFT) {
            selectedIndex--;
        } else if (dir == Direction4.RIGHT) {
            selectedIndex++;
        } else if (dir == Direction4.UP) {
            chainModeController.Begin();
        } else if (dir == Direction4.DOWN) {
            operationController.Begin();
        }
    }

    public void Decide() {
        isRuleSelected = !isRuleSelected;
    }

    public void Cancel() {
        toolController.Begin();
    }

    public void Begin() {
        SendMessageUpwards("Activate", this);
    }

    public void CreateRule(FieldData fieldData) {
        // Stores the cycled index as the enum value.
        fieldData.NextMode = (NextGenerator.NextMode)(int)selectedIndex;
    }

    public void Reset(FieldData data) {
        selectedIndex = selectedIndex.ValueOf((int)data.NextMode);
    }
}
}
