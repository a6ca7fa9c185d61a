/*
 * Runs the editor's palette of block colours plus a Del item, shown with a movable cursor. Start
 * links the nine items into one horizontal ring with no up or down neighbours. Left and right
 * therefore step around the ring. Up hands focus to the operation controller and down hands it to
 * the rule controller, hiding the cursor. Decide starts field editing with the chosen item's
 * colour.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Torrivik.Game {

	public class ToolController : MonoBehaviour {

		public bool IsSelecting { get; set; }

		private EditFieldController fieldController;
		private EditOperationController operationController;
		private RuleController ruleController;

		private ToolObject selected;

		private ToolCursor cursor;

		// Use this for initialization
		void Start() {
			fieldController = transform.parent.GetComponentInChildren<EditFieldController>();
			operationController = transform.parent.GetComponentInChildren<EditOperationController>();
			ruleController = transform.parent.GetComponentInChildren<RuleController>();
			cursor = GetComponentInChildren<ToolCursor>();

			ToolObject blue = transform.Find("Item/Blue").GetComponent<ToolBlock>();
			ToolObject green = transform.FindChild("Item/Green").GetComponent<ToolBlock>();
			ToolObject orange = transform.FindChild("Item/Orange").GetComponent<ToolBlock>();
			ToolObject purple = transform.FindChild("Item/Purple").GetComponent<ToolBlock>();
			ToolObject red = transform.FindChild("Item/Red").GetComponent<ToolBlock>();
			ToolObject skyBlue = transform.FindChild("Item/SkyBlue").GetComponent<ToolBlock>();
			ToolObject yellow = transform.FindChild("Item/Yellow").GetComponent<ToolBlock>();
			ToolObject transparent = transform.FindChild("Item/Transparent").GetComponent<ToolBlock>();
			ToolObject del = transform.FindChild("Item/Del").GetComponent<ToolBlock>();

			// Arguments are up, left, down, right. The ring runs right as blue, green, purple,
			// orange, red, skyBlue, yellow, transparent, Del and back to blue.
			blue.SetNeighbors(null, del, null, green);
			green.SetNeighbors(null, blue, null, purple);
			purple.SetNeighbors(null, green, null, orange);
			orange.SetNeighbors(null, purple, null, red);
			red.SetNeighbors(null, orange, null, skyBlue);
			skyBlue.SetNeighbors(null, red, null, yellow);
			yellow.SetNeighbors(null, skyBlue, null, transparent);
			transparent.SetNeighbors(null, yellow, null, del);
			del.SetNeighbors(null, transparent, null, blue);
			
			selected = blue;
		}

		public void Begin() {
			SendMessageUpwards("Activate", this);
			cursor.gameObject.SetActive(true);
		}

		public void Move(Direction4 dir) {
			ToolObject neighbor = selected.GetNeighbor(dir);
			// Every item has null up and down neighbours, so vertical moves always reach the
			// branches below.
			if (neighbor != null) {
				selected = neighbor;

				// The cursor copies the item's local position.
				cursor.transform.localPosition = selected.transform.localPosition;
			} else if (dir == Direction4.UP){
				operationController.Begin();
				cursor.gameObject.SetActive(false);
			} else if (dir == Direction4.DOWN) {
				ruleController.Begin();
				cursor.gameObject.SetActive(false);
			}
		}

		public void Decide() {
			if (selected is ToolBlock) {
				fieldController.Begin(((ToolBlock) selected).color);
			}
		}

		public void Cancel() {
		}

		/// <summary>
		/// A palette item with up to four neighbours. SetNeighbors must run before GetNeighbor,
		/// because neighbors starts out null.
		/// </summary>
		public abstract class ToolObject : MonoBehaviour {

			protected IDictionary<Direction4, ToolObject> neighbors;

			protected ToolObject() {
			}

			public void SetNeighbors(ToolObject up, ToolObject left, ToolObject down, ToolObject right) {
				// All four directions get a key, with null meaning no neighbour, so GetNeighbor
				// returns null rather than throwing for a missing side.
				neighbors = new Dictionary<Direction4, ToolObject>();

				neighbors.Add(Direction4.UP, up);
				neighbors.Add(Direction4.LEFT, left);
				neighbors.Add(Direction4.DOWN, down);
				neighbors.Add(Direction4.RIGHT, right);
			}

			public ToolObject GetNeighbor(Direction4 dir) {
				return neighbors[dir];
			}

		}
	}
}
