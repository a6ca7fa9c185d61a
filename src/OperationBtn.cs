/*
 * Shows a button's highlight by shifting the texture offset: selected uses v 0.5 and unselected
 * uses v 0, with u fixed at 0.625.
 */
namespace Torrivik.Game {
using UnityEngine;

public class OperationBtn : EditOperationController.OperationBtnObject {

    private bool selected;
    public override bool Selected {
        set {
            selected = value;
            // The getter reads the field set just above, so the offset follows the new value.
            Vector2 offset = new Vector2(0.625f, Selected ? 0.5f : 0f);
            renderer.material.SetTextureOffset("_MainTex", offset);
        }
        get {
            return selected;
        }
    }

    void Start() {
    }

    void Update() {
    }

    
}
}
