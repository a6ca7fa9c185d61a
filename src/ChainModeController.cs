/*
 * Drives a two-choice chain-mode setting in a menu. Move steps selectedIndex left or right, hands
 * control to the rule controller on up or the next-mode controller on down, and Cancel hands it to
 * the tool controller. Update redraws the label and shows the side cursors only while IsSelecting
 * is true. CreateRule writes the choice into FieldData as IsChainMode and Reset reads it back, so
 * 1 means chain mode on and 0 means off.
 */
using UnityEngine;

namespace Torrivik.Game {
    public class ChainModeController : MonoBehaviour {

        private ToolController toolController;
        private RuleController ruleController;
        private NextModeController nextModeController;

        public bool IsSelecting { get; set; }
        
        private CyclicInt selectedIndex;

        private GUIText text;
        private Block colorBlock;
        
        private GameObject leftCursor;
        private GameObject rightCursor;

        // Use this for initialization
        void Start () {
            // Sibling controllers are looked up among the parent's children, so this object must
            // share a parent with them.
            toolController = transform.parent.GetComponentInChildren<ToolController> ();
            ruleController = transform.parent.GetComponentInChildren<RuleController> ();
            nextModeController = transform.parent.GetComponentInChildren<NextModeController> ();
            text = transform.FindChild ("Text").GetComponent<GUIText>();
            leftCursor = transform.FindChild ("TriangleLeft").gameObject;
            rightCursor = transform.FindChild ("TriangleRight").gameObject;

            selectedIndex = new CyclicInt(0, 1, 1);
        }
        
        // Update is called once per frame
        void Update () {
            // Any value other than 0 shows the second label.
            if (selectedIndex == 0) {
                text.text = "同色連結なし";
            } else {
                text.text = "同色連結あり";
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
                ruleController.Begin ();
            } else if (dir == Direction4.DOWN) {
                nextModeController.Begin();
            }
        }

        public void Decide() {

        }

        public void Cancel() {
            toolController.Begin ();
        }

        public void Begin() {
            // SendMessageUpwards calls Activate, passing this controller, on each component of
            // this object and its ancestors that defines it.
            SendMessageUpwards ("Activate", this);
        }
        
        public void CreateRule(FieldData fieldData) {
            fieldData.IsChainMode = (selectedIndex == 1);
        }

        public void Reset(FieldData data) {
            // Maps the flag to 1 or 0, the same encoding CreateRule compares against.
            selectedIndex = selectedIndex.ValueOf(data.IsChainMode ? 1 : 0);
        }
    }
}
