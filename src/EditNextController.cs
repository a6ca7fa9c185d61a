/*
 * Edits the queue of upcoming pieces. Here nexts holds Tetrimino objects, and a null entry is an
 * empty slot. Up and down move cursorIndex through the list, left and right cycle the colour of
 * the piece under the cursor, and Decide cycles its type. ResetDisplay shows NEXT_NUM rows at a
 * time and scrolls so the cursor stays visible. Reset loads a queue from saved data, and
 * CreateNextData writes the filled slots back out.
 */
namespace Torrivik.Game {
using UnityEngine;
using System.Collections.Generic;
using System;

public class EditNextController : MonoBehaviour {

    /// <summary>
    /// Sets the cycle order for left and right; colorIndex points into this array.
    /// </summary>
    private static readonly Block.Color[] colors = {
        Block.Color.BLUE,
        Block.Color.GREEN,
        Block.Color.ORANGE,
        Block.Color.PURPLE,
        Block.Color.RED,
        Block.Color.SKYBLUE,
        Block.Color.YELLOW
    };

    /// <summary>
    /// Sets the type cycle for Decide. Index 0 (NULL) means the slot holds no piece.
    /// </summary>
    private static readonly Tetrimino.Type[] tetriminoTypes = {
        Tetrimino.Type.NULL,
        Tetrimino.Type.I,
        Tetrimino.Type.J,
        Tetrimino.Type.L,
        Tetrimino.Type.O,
        Tetrimino.Type.S,
        Tetrimino.Type.T,
        Tetrimino.Type.Z
    };

    /// <summary>
    /// Number of rows visible at once, which is also the number of slot labels created.
    /// </summary>
    const int NEXT_NUM = 5;

    private EditOperationController operationController;
    private NextGenerator generator;
    private TetriminoIdSequence tetriminoIdSequence;

    private GameObject cursor;
    private GameObject upCursor;
    private GameObject downCursor;
    private List<Tetrimino> nexts;
    private int cursorIndex;
    private GUIText[] indexTexts;
    private int colorIndex;
    private int tetriminoTypeIndex;

    public bool IsSelecting {
        get;
        set;
    }

    void Start() {
        operationController = transform.parent.GetComponentInChildren<EditOperationController>();
        generator = GetComponentInChildren<NextGenerator>();
        tetriminoIdSequence = transform.parent.parent.GetComponentInChildren<TetriminoIdSequence>();

        nexts = new List<Tetrimino>();
        // Starts with one empty slot so the cursor has an entry to point at.
        nexts.Add(null);

        cursor = transform.FindChild("Cursor").gameObject;
        upCursor = transform.FindChild("TriangleUp").gameObject;
        downCursor = transform.FindChild("TriangleDown").gameObject;

        indexTexts = new GUIText[NEXT_NUM];
        for(int i = 0; i < NEXT_NUM; i++) {
            GameObject obj = new GameObject();
            GUIText t = obj.AddComponent<GUIText>();
            t.name = "Index" + (i + 1);
            t.fontSize = 14;
            indexTexts[i] = t;

            obj.transform.parent = transform;
            obj.layer = LayerMask.NameToLayer("BG");

            Vector3 pos = obj.transform.position;
            pos.x = 0.85f;
            // Labels stack downward from the top, 0.157 apart: label 1 sits at y 0.843 and label 5
            // at y 0.215.
            pos.y = 1.0f - 0.157f * (i + 1);
            pos.z = 1f;
            obj.transform.position = pos;
            t.text = (i + 1).ToString();
        }
    }

    /// <summary>
    /// Drops empty slots, working on a copy so that Remove does not disturb the loop. It then
    /// places every piece, showing the first NEXT_NUM and hiding the rest.
    /// </summary>
    private void PackNexts() {
        foreach(Tetrimino next in nexts.ToArray()) {
            if (next == null) {
                nexts.Remove(next);
            }
        }
        for (int i = 0; i < nexts.Count; i++) {
            Tetrimino next = nexts[i];
            if (i < NEXT_NUM) {
                next.gameObject.SetActive(true);
            } else {
                next.gameObject.SetActive(false);
            }
            next.transform.parent = transform;
            next.MoveToNextPosition(i);
        }
    }

    /// <summary>
    /// Moving down to the index just past the end appends an empty slot, where a new piece can be
    /// added. A colour change wraps around; for example, LEFT at colorIndex 0 gives 6 (YELLOW).
    /// Empty slots ignore colour changes. ResetDisplay runs even when a move is refused.
    /// </summary>
    public void Move(Direction4 dir) {
        if (IsMovable(dir)) {
            if (dir == Direction4.UP) {
                cursorIndex--;
            } else if (dir == Direction4.DOWN) {
                cursorIndex++;
            }
            if (nexts.Count == cursorIndex) {
                nexts.Add(null);
            }
            LoadIndices();
        }
        ResetDisplay();
        if (nexts[cursorIndex] == null) {
            return;
        }
        if (dir == Direction4.LEFT) {
            colorIndex--;
            if (colorIndex == -1) {
                colorIndex = colors.Length - 1;
            }
            nexts[cursorIndex].SetColor(colors[colorIndex]);
        } else if (dir == Direction4.RIGHT) {
            colorIndex++;
            if (colorIndex == colors.Length) {
                colorIndex = 0;
            }
            nexts[cursorIndex].SetColor(colors[colorIndex]);
        }
    }

    /// <summary>
    /// Loads the type and colour indices of the slot under the cursor.
    /// </summary>
    private void LoadIndices() {
        // Both indices reset to 0 for an empty slot, so the first Decide there picks index 1 (I).
        if (nexts[cursorIndex] == null) {
            tetriminoTypeIndex = 0;
            colorIndex = 0;
        } else {
            int i = 0;
            Tetrimino next = nexts[cursorIndex];
            foreach(Tetrimino.Type type in tetriminoTypes) {
                if (type == next.TetriminoType) {
                    tetriminoTypeIndex = i;
                    break;
                }
                i++;
            }
            int j = 0;
            foreach(Block.Color color in colors) {
                if (color == next.GetColor()) {
                    colorIndex = j;
                    break;
                }
                j++;
            }
        }
    }

    /// <summary>
    /// Only UP and DOWN move the cursor. DOWN is refused from a trailing empty slot, so at most one
    /// empty slot is appended. For example, with [I, null] and the cursor at 1, DOWN is refused.
    /// </summary>
    private bool IsMovable(Direction4 dir) {
        if (dir != Direction4.UP && dir != Direction4.DOWN) {
            return false;
        }
        if (cursorIndex == 0 && dir == Direction4.UP) {
            return false;
        }
        if (nexts[cursorIndex] == null && dir == Direction4.DOWN
            && cursorIndex == nexts.Count - 1) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// After Z the type wraps to NULL. Any existing piece is destroyed and replaced by a freshly
    /// generated one with a new id. When NULL is chosen, no replacement is made.
    /// </summary>
    public void Decide() {
        tetriminoTypeIndex++;
        if (tetriminoTypeIndex == tetriminoTypes.Length) {
            tetriminoTypeIndex = 0;
        }
        if (nexts[cursorIndex] != null) {
            DestroyObject(nexts[cursorIndex].gameObject);
        }
        if (tetriminoTypes[tetriminoTypeIndex] != Tetrimino.Type.NULL) {
            Tetrimino newTetrimino = generator.CreateTetrimino(tetriminoTypes[tetriminoTypeIndex]);
            nexts[cursorIndex] = newTetrimino;
            newTetrimino.transform.parent = transform;
            newTetrimino.TetriminoId = tetriminoIdSequence.Next();
        }
        ResetDisplay();
    }

    /// <summary>
    /// index is the display row of nexts[0]. It goes negative once the cursor passes the last row,
    /// which scrolls the list so the cursor sits on the bottom row. For example, cursorIndex 7
    /// gives 5-7-1 = -3, so entry 7 lands on row 4. Empty slots also take up a row.
    /// </summary>
    private void ResetDisplay() {
        int index = NEXT_NUM - cursorIndex - 1;
        if (index > 0) {
            index = 0;
        }
        int i = 0;
        foreach(Tetrimino next in nexts) {
            if (i == cursorIndex) {
                Vector3 pos = cursor.transform.localPosition;
                pos.y = index * -4.5f - 1.5f;
                cursor.transform.localPosition = pos;
            }
            if (index >= 0 && index < NEXT_NUM) {
                indexTexts[index].text = (i + 1).ToString();
            }
            i++;
            if (next == null) {
                index++;
                continue;
            }
            if (index >= 0 && index < NEXT_NUM) {
                next.gameObject.SetActive(true);
            } else {
                next.gameObject.SetActive(false);
            }
            next.MoveToNextPosition(index);
            index++;
        }
        // The up arrow shows when entries are scrolled off the top. The down arrow shows when the
        // cursor is on the bottom row over a filled slot, where another slot can be added.
        upCursor.SetActive(cursorIndex >= NEXT_NUM);
        if (cursorIndex >= NEXT_NUM - 1 && nexts[cursorIndex] != null) {
            downCursor.SetActive(true);
        } else {
            downCursor.SetActive(false);
        }
    }

    public void Begin() {
        SendMessageUpwards("Activate", this);
        cursor.SetActive(true);
        ResetDisplay();
    }

    /// <summary>
    /// Hands input straight back to the operation buttons and hides all cursor markers.
    /// </summary>
    public void Cancel() {
        operationController.Begin();
        cursor.SetActive(false);
        upCursor.SetActive(false);
        downCursor.SetActive(false);
    }

    /// <summary>
    /// Saves the type and colour of each filled slot in queue order, skipping empty ones. Chain
    /// mode and NORMAL next mode are always written.
    /// </summary>
    public void CreateNextData(FieldData fieldData) {
        List<FieldDataReader.NextData> nextDatas = new List<FieldDataReader.NextData>();
        foreach(Tetrimino next in nexts.ToArray()) {
            if (next == null) {
                continue;
            }
            FieldDataReader.NextData data = new FieldDataReader.NextData();
            data.type = next.TetriminoType;
            data.color = next.GetColor();
            nextDatas.Add(data);
        }
        fieldData.Nexts = nextDatas;
        fieldData.IsChainMode = true;
        fieldData.NextMode = NextGenerator.NextMode.NORMAL;
    }

    /// <summary>
    /// Destroys the current pieces and rebuilds them from data, giving each a new id. Data with no
    /// nexts leaves one empty slot.
    /// </summary>
    public void Reset(FieldData data) {
        foreach(Tetrimino next in nexts) {
            if (next != null) {
                DestroyObject(next.gameObject);
            }
        }
        nexts = new List<Tetrimino>();
        cursorIndex = 0;
        colorIndex = 0;
        foreach(FieldDataReader.NextData nextData in data.Nexts) {
            Tetrimino next = generator.CreateTetrimino(nextData.type);
            next.SetColor(nextData.color);
            nexts.Add(next);
            next.transform.parent = transform;
            next.TetriminoId = tetriminoIdSequence.Next();
        }
        if(nexts.Count == 0) {
            nexts.Add(null);
        }
        LoadIndices();
        ResetDisplay();
    }

    /// <summary>
    /// Returns the largest id among the queued pieces, or 0 when none are filled.
    /// </summary>
    public int GetMaxTetriminoId() {
        int tetriminoId = 0;
        foreach (Tetrimino next in nexts) {
            if (next != null) {
                tetriminoId = Mathf.Max(tetriminoId, next.TetriminoId);
            }
        }
        return tetriminoId;
    }
}
}
