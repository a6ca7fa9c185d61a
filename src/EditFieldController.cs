/*
 * Lets the player edit the block grid with a cursor. Move steps the cursor around the inner cells,
 * and Decide places, recolours, erases or regroups the block under it. Every block carries a
 * tetriminoId, and touching blocks that share an id form one piece. After each edit, RegroupAll
 * gives a fresh id to any id now found in more than one separate connected group, and then the
 * field is rechained. CreateFieldData packs the ids into small sequential numbers for saving.
 * Start must run before Begin or Move, because it finds the cursor and the field.
 */
namespace Torrivik.Game {
using UnityEngine;
using System;
using System.Collections.Generic;

public class EditFieldController : MonoBehaviour {

    private ToolController toolController;
    private FieldCursor cursor;

    private Field field;

    private TetriminoIdSequence tetriminoIdSequence;

    /// <summary>
    /// Holds the neighbour direction that the next Decide on a same-coloured block will try to
    /// join. RotateAttemptDir advances it and returns NONE after RIGHT. At NONE, the next press
    /// gives the block a fresh id instead of joining a neighbour.
    /// </summary>
    private Direction4 chainAttemptDir = Direction4.NONE;

    public bool IsSelecting {
        get;
        set;
    }

	void Start() {
        toolController = transform.parent.GetComponentInChildren<ToolController>();
        cursor = transform.GetComponentInChildren<FieldCursor>();
        // Cell (1,1) is the lowest reachable cell on both axes, because IsMovable refuses x or y
        // of 0.
        cursor.MoveToGridPosition (1, 1);
        cursor.gameObject.SetActive(false);

        field = GetComponent<Field>();
        tetriminoIdSequence = transform.parent.parent.GetComponentInChildren<TetriminoIdSequence>();
	}
	
	void Update() {
	}

    public void Move(Direction4 dir) {
        if (!IsMovable(dir)) {
            return;
        }
        Point2D pos = IncrementPosToDir(cursor.Pos, dir);
        cursor.MoveToGridPosition(pos.x, pos.y);
    }

    private bool IsMovable(Direction4 dir) {
        Point2D pos = IncrementPosToDir(cursor.Pos, dir);
        // Only x from 1 to 10 and y from 1 to 20 are reachable, so the cursor±1 neighbour reads in
        // Decide never use a negative index. For example, pressing RIGHT at x=10 gives 11 and is
        // refused.
        if (pos.x <= 0 || pos.x >= 11 || pos.y <= 0 || pos.y >= 21) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Any direction other than the four cases, such as NONE, returns pt unchanged.
    /// </summary>
    private Point2D IncrementPosToDir(Point2D pt, Direction4 dir) {
        switch(dir) {
        case Direction4.UP:
            pt.y++;
            break;
        case Direction4.LEFT:
            pt.x--;
            break;
        case Direction4.DOWN:
            pt.y--;
            break;
        case Direction4.RIGHT:
            pt.x++;
            break;
        }
        return pt;
    }

    public void Decide() {
        Point2D cursorPos = cursor.Pos;
        Block block = field[cursorPos.y, cursorPos.x];

        // A NULL cursor colour works as an eraser. Erasing can split a piece in two, which is why
        // RegroupAll runs after it. Rechain runs even when the cell was already empty.
        if (cursor.Color == Block.Color.NULL) {
            if (block != null) {
                DestroyObject(block.gameObject);
                field[cursorPos.y, cursorPos.x] = null;
                // tetriminoId を再計算
                RegroupAll();
            }
            field.Rechain();
            return;
        }
        // On an empty cell, the new block takes the id of the first same-coloured neighbour it
        // finds, or a fresh id if there is none.
        if (block == null) {
            GameObject blockObject = Instantiate(field.blockPf) as GameObject;
            blockObject.transform.parent = gameObject.transform;

            Block newBlock = blockObject.GetComponent<Block>();
            newBlock.MoveToGridPosition(cursorPos.x, cursorPos.y);
            newBlock.BlockColor = cursor.Color;
            int newTetriminoId = GetTetriminoIdOnDecide(cursorPos.x, cursorPos.y, newBlock.BlockColor);
            newBlock.TetriminoId = newTetriminoId;
            field[cursorPos.y, cursorPos.x] = newBlock;
        } else {
            // When the block already has the cursor's colour (and that colour is not transparent),
            // repeated presses cycle which neighbouring piece the block belongs to.
            if (block.BlockColor == cursor.Color && cursor.Color != Block.Color.TRANSPARENT) {
                //前回設置試行したブロックが孤立したままなら、回転し直す。
                if (IsAlreadyIsolated(block) && chainAttemptDir == Direction4.NONE) {
                    // Moving off NONE here skips the fresh-id step, because a block that is
                    // already alone needs no new id.
                    chainAttemptDir = RotateAttemptDir(chainAttemptDir);
                }

                //接続試行しない場合
                if (chainAttemptDir == Direction4.NONE) {
                    // A fresh id detaches the block from its piece. The rotation to UP makes the
                    // next press start trying neighbours.
                    block.tetriminoId = tetriminoIdSequence.Next();
                    chainAttemptDir = RotateAttemptDir(chainAttemptDir);
                } else {
                    // 接続試行
                    bool isNewId = true;
                    // Tries directions from chainAttemptDir up to RIGHT, rotating before each
                    // check so the next press resumes after the neighbour chosen. It skips empty
                    // cells, negative ids, other colours, and neighbours that already share the
                    // block's id. For example, if chainAttemptDir is UP and the block above has
                    // the same colour and a different id, the block takes that id and
                    // chainAttemptDir moves past UP.
                    do {
                        Point2D attemptPos = IncrementPosToDir(cursorPos, chainAttemptDir);
                        Block attemptBlock = field[attemptPos.y, attemptPos.x];

                        chainAttemptDir = RotateAttemptDir(chainAttemptDir);
                        if (attemptBlock == null || attemptBlock.tetriminoId < 0) {
                            continue;
                        }
                        if (attemptBlock.BlockColor != cursor.Color) {
                            continue;
                        }
                        if (block.tetriminoId == attemptBlock.tetriminoId) {
                            continue;
                        }
                        block.tetriminoId = attemptBlock.tetriminoId;
                        isNewId = false;
                        break;
                    } while(chainAttemptDir != Direction4.NONE);
                    // No neighbour qualified, so the loop ended at NONE. The block gets its own
                    // id, and the cycle restarts at UP.
                    if (isNewId) {
                        block.tetriminoId = tetriminoIdSequence.Next();
                        chainAttemptDir = RotateAttemptDir(chainAttemptDir);
                    }
                }
            } else {
                // A colour change makes the block a piece of its own. RegroupAll only splits ids
                // and never merges them, so it stays alone.
                block.BlockColor = cursor.Color;
                block.tetriminoId = tetriminoIdSequence.Next();
            }
        }
        RegroupAll();
        field.Rechain();
    }

    /// <summary>
    /// Scans every cell and flood-fills each unvisited block's connected same-id region. The first
    /// region seen with an id keeps it, and any later region with the same id gets
    /// tetriminoIdSequence.Next(). For example, two separate groups that both hold id 7 end up as 7
    /// and a new id.
    /// </summary>
    private void RegroupAll() {
        // Marks visited cells, including empty ones, so no region is filled twice.
        bool[,] analyzed = new bool[Field.FIELD_HEIGHT, Field.FIELD_WIDTH];
        HashSet<int> idSet = new HashSet<int>();
        field.InnerLoop((x, y) => {
            if (analyzed[y, x]) {
                return true;
            }
            analyzed[y, x] = true;
            if (field[y, x] == null) {
                return true;
            }
            int id = field[y, x].tetriminoId;
            int newId;
            // 既出の id なら新しい id を振り直す
            if(idSet.Contains(id)) {
                newId = tetriminoIdSequence.Next();
                field[y, x].tetriminoId = newId;
            } else {
                newId = id;
                // 走査する前にリストに入れておく
                idSet.Add(id);
            }
            Regroup(analyzed, x, y + 1, id, newId);
            Regroup(analyzed, x - 1, y, id, newId);
            Regroup(analyzed, x, y - 1, id, newId);
            Regroup(analyzed, x + 1, y, id, newId);
            return true;
        });
    }

    /// <summary>
    /// A depth-first fill from (x,y) that follows only cells still holding the old id and rewrites
    /// them to newId. Cells with other ids stay unmarked, so the outer scan can start their own
    /// group later.
    /// </summary>
    private void Regroup(bool[,] analyzed, int x, int y, int id, int newId) {
        if (analyzed[y, x]) {
            return;
        }
        if (field[y, x] == null) {
            analyzed[y, x] = true;
            return;
        }
        if (id == field[y, x].TetriminoId) {
            analyzed[y, x] = true;
            field[y, x].tetriminoId = newId;

            Regroup(analyzed, x, y + 1, id, newId);
            Regroup(analyzed, x - 1, y, id, newId);
            Regroup(analyzed, x, y - 1, id, newId);
            Regroup(analyzed, x + 1, y, id, newId);
        }
    }

    /// <summary>
    /// A transparent block always gets its own id. Otherwise the neighbours are checked in the
    /// order y+1, x-1, y-1, x+1, and the first one with the same colour gives its id, even if other
    /// neighbours belong to different pieces.
    /// </summary>
    private int GetTetriminoIdOnDecide(int x, int y, Block.Color color) {
        if (color == Block.Color.TRANSPARENT) {
            return tetriminoIdSequence.Next();
        }
        if (field[y + 1, x] != null && field[y + 1, x].BlockColor == color) {
            return field[y + 1, x].tetriminoId;
        }
        if (field[y, x - 1] != null && field[y, x - 1].BlockColor == color) {
            return field[y, x - 1].tetriminoId;
        }
        if (field[y - 1, x] != null && field[y - 1, x].BlockColor == color) {
            return field[y - 1, x].tetriminoId;
        }
        if (field[y, x + 1] != null && field[y, x + 1].BlockColor == color) {
            return field[y, x + 1].tetriminoId;
        }
        return tetriminoIdSequence.Next();
    }

    /// <summary>
    /// Returns false as soon as any neighbour with the cursor colour and a non-negative id shares
    /// the block's id. In Decide the cursor colour equals the block's colour here.
    /// </summary>
    private bool IsAlreadyIsolated(Block block) {
        bool isAlreadyIsolated = true;
        Point2D blockPos = block.Pos;
        Direction4 dir = Direction4.UP;
        while(dir != Direction4.NONE) {
            Point2D attemptPos = IncrementPosToDir(blockPos, dir);
            Block neighborBlock = field[attemptPos.y, attemptPos.x];
            dir = RotateAttemptDir(dir);
            if (neighborBlock == null || neighborBlock.tetriminoId < 0) {
                continue;
            }
            if (neighborBlock.BlockColor != cursor.Color) {
                continue;
            }
            if (block.tetriminoId == neighborBlock.tetriminoId) {
                isAlreadyIsolated = false;
                break;
            }
        }
        return isAlreadyIsolated;
    }

    /// <summary>
    /// Steps the direction cycle: RIGHT goes to NONE, NONE goes to UP, and any other direction is
    /// turned by DirectionUtil.TurnLeft.
    /// </summary>
    private Direction4 RotateAttemptDir(Direction4 dir) {
        if (dir == Direction4.RIGHT) {
            return Direction4.NONE;
        } else if (dir == Direction4.NONE) {
            return Direction4.UP;
        } else {
            return DirectionUtil.TurnLeft(dir);
        }
    }

    /// <summary>
    /// Claims input by announcing itself through Activate, then shows the cursor with the paint
    /// colour; NULL means erase.
    /// </summary>
    public void Begin(Block.Color color) {
        SendMessageUpwards("Activate", this);
        cursor.gameObject.SetActive(true);
        cursor.Color = color;
    }

    /// <summary>
    /// Returns input to the ToolController and hides the cursor.
    /// </summary>
    public void Cancel() {
        SendMessageUpwards("Activate", toolController);
        cursor.gameObject.SetActive(false);
    }

    /// <summary>
    /// Renumbers pieces in scan order starting at 1, with 0 meaning empty (stored with NULL colour
    /// in blocks). For example, if the first block met has id 42 and the next distinct id is 17,
    /// they are saved as 1 and 2.
    /// </summary>
    public void CreateFieldData(FieldData fieldData) {
        int id = 1;
        Dictionary<int, int> forPackIds = new Dictionary<int, int>();
        Dictionary<int, Block.Color> blocks = new Dictionary<int, Block.Color>();
        blocks.Add(0, Block.Color.NULL);
        int[,] editField = new int[Field.FIELD_HEIGHT, Field.FIELD_WIDTH];
        field.InnerLoop((x, y) => {
            Block block = field[y, x];
            if (block == null) {
                editField[y, x] = 0;
                return true;
            }
            int dataId;
            if (!forPackIds.TryGetValue(block.tetriminoId, out dataId)) {
                forPackIds.Add(block.TetriminoId, id);
                dataId = id;
                blocks.Add(dataId, block.BlockColor);
                id++;
            }
            editField[y, x] = dataId;
            return true;
        });

        fieldData.Blocks = blocks;
        fieldData.Field = editField;
    }

    public void Reset(FieldData data) {
        field.ResetField(data);
    }

    /// <summary>
    /// Returns the largest id on the field, or 0 when the field has no blocks.
    /// </summary>
    public int GetMaxTetriminoId() {
        int tetriminoId = 0;
        field.InnerLoop((x, y) => {
            if (field[y, x] != null) {
                tetriminoId = Mathf.Max(tetriminoId, field[y, x].TetriminoId);
            }
            return true;
        });
        return tetriminoId;
    }
}
}
