/*
 * Switches a stage editor between an edit view and a preview view, both child objects of this one.
 * Start hides the preview, loads two music loops under the names "stage" and "edit", starts the
 * edit loop and takes the shared UserInput. SwitchMode treats the preview object's active state as
 * the current mode. Entering preview builds FieldData from the editor and feeds it to the preview
 * controller, and each direction swaps the music and the input intervals.
 */
using UnityEngine;
using Torrivik.Game.Unity;

namespace Torrivik.Game {
    public class EditController : MonoBehaviour {
        
        private GameObject previewGO;
        private GameObject editGO;

        private StageEditController editController;
        private StagePreviewController previewController;

        private UserInput input;

        // Use this for initialization
        void Start () {
            previewGO = transform.FindChild ("Preview").gameObject;
            editGO = transform.FindChild ("Edit").gameObject;
            editController = transform.FindChild ("Edit").GetComponentInChildren<StageEditController> ();
            previewGO.SetActive (false);

            GameMediator.LoadMusic("loop_86", "stage");
            GameMediator.LoadMusic("loop_14", "edit");
            GameMediator.PlayMusic("edit", 1.0f, PlayMusicOptions.Loop);
            input = FindObjectOfType<UserInputHolder>().Input;
        }
        
        // Update is called once per frame
        void Update () {
        }

        private void SwitchMode() {
            GameMediator.StopAllMusic();
            if (IsPreviewing ()) {
                previewGO.SetActive(false);
                editGO.SetActive(true);
                
                GameMediator.PlayMusic("edit", 1.0f, PlayMusicOptions.Loop);
                input.SetInterval1(0.3f);
                input.SetInterval2(0.1f);
            } else {
                // The field is captured from the editor before its object is deactivated.
                FieldData fieldData = editController.CreateFieldData();
                editGO.SetActive(false);
                previewGO.SetActive(true);
                // Looked up only after the preview object is active, since GetComponentInChildren
                // without includeInactive skips inactive objects; the result is cached for later
                // switches.
                if (previewController == null) {
                    previewController = previewGO.GetComponentInChildren<StagePreviewController>();
                }
                previewController.ResetField(fieldData);
                
                GameMediator.PlayMusic("stage", 0.5f, PlayMusicOptions.Loop);
                // Preview uses shorter intervals (0.2 and 0.05) than editing (0.3 and 0.1).
                input.SetInterval1(0.2f);
                input.SetInterval2(0.05f);
            }
        }

        private bool IsPreviewing() {
            return previewGO.IsActive ();
        }
    }
}
