/*
 * Holds the edit cursor's grid cell and paint colour, placing it one local unit per cell, with Pos
 * updated together with the transform.
 */
namespace Torrivik.Game {
using UnityEngine;

public class FieldCursor : MonoBehaviour {

    public Point2D Pos {
        get;
        set;
    }

    public Block.Color Color {
        get;
        set;
    }

    public void MoveToGridPosition(int x, int y) {
        Vector3 pos = Vector3.zero;
        pos.x = x * 1;
        pos.y = y * 1;
        transform.localPosition = pos;
        Pos = new Point2D(x, y);
    }

	void Start () {
	
	}
	
	void Update () {
	
	}
}
}
