/*
 * Base behaviour for a falling piece drawn from a 4x4 grid of Block objects, where the subclass's
 * per-direction mask picks which cells belong to the piece. Most members walk the grid through
 * OuterLoop, which reads that mask on each call. Direction, colour and id changes end by
 * recomputing chain appearance. The turn methods try the new direction in place, then shifted
 * sideways, then shifted vertically, and undo the turn if all three collide.
 */
using UnityEngine;
using System.Linq;

namespace Torrivik.Game {
    public abstract class Tetrimino : MonoBehaviour {

        public enum Type { I, J, L, O, S, T, Z, NULL };

        public const int WIDTH = 4;
        public const int HEIGHT = 4;

        protected Direction4 dir;
        /// <summary>
        /// GetFieldPosition maps grid row 3 to field row Pos.y and row 0 to Pos.y + 3, so Pos is
        /// the box's bottom-left field cell.
        /// </summary>
        public Point2D Pos { get; set; }
        public Direction4 Dir { get { return dir; } }
        public Type TetriminoType { get; protected set; }
        abstract protected Point2D Pivot { get; }

        abstract public void MoveToNextPosition(int y);
        abstract public void MoveToHoldPosition();
        abstract public bool[,] GetMask();
        /// <summary>
        /// All sixteen blocks, hidden ones included, indexed [row y, column x] with row 0 at the
        /// top.
        /// </summary>
        protected Block[,] blocks = new Block[WIDTH, HEIGHT];
        protected Block.Color color;

        /// <summary>
        /// A fresh array with cells outside the current mask left null, which
        /// ChangeAppearanceOfChain reads as empty neighbours.
        /// </summary>
        public Block[,] Blocks {
            get {
                Block[,] activeBlocks = new Block[WIDTH, HEIGHT];
                OuterLoop(true, (x, y) => {
                    activeBlocks[y, x] = blocks[y, x];
                    return true;
                });
                return activeBlocks;
            }
        }

        private int tetriminoId = 0;
        public int TetriminoId {
            get {
                return tetriminoId;
            }
            // Stamps every block, hidden ones too, so cells revealed by a later turn carry the
            // same id.
            set {
                tetriminoId = value;
                OuterLoop(false, (x, y) => {
                    blocks[y, x].TetriminoId = tetriminoId;
                    return true;
                });
                ChangeAppearanceOfChain();
            }
        }

        public Tetrimino(Type type) {
            this.TetriminoType = type;
        }

        /// <summary>
        /// Visits rows top to bottom and columns left to right. With isActiveOnly only masked cells
        /// are visited, and a callback returning false ends the whole walk, not just the row.
        /// </summary>
        public void OuterLoop(bool isActiveOnly, System.Func<int, int, bool> func) {

            bool[,] mask = GetMask();
            for (int y = 0; y < HEIGHT; ++y) {
                for (int x = 0; x < WIDTH; ++x) {
                    if (!isActiveOnly || (isActiveOnly && mask[y, x])) {
                        if (func(x, y) == false) {
                            return;
                        }
                    }
                }
            }
        }

        public void ChangeAppearanceOfChain() {
            Block[,] minoBlocks = Blocks;
            OuterLoop(true, (x, y) => {
                int chainType = 0;
                if (y == 0 || minoBlocks[y - 1, x] == null) {
                    ++chainType; // 上
                }
                if (x == 0 || minoBlocks[y, x - 1] == null) {
                    chainType += 2; // 左
                }
                if (y == HEIGHT - 1 || minoBlocks[y + 1, x] == null) {
                    chainType += 4; // 下
                }
                if (x == WIDTH - 1 || minoBlocks[y, x + 1] == null) {
                    chainType += 8; // 右
                }
                minoBlocks[y, x].ChangeAppearanceOfChain(chainType);
                return true;
            });
        }

        public void TurnLeft() {
            SetDirection(DirectionUtil.TurnLeft(dir));
        }

        /// <summary>
        /// Returns true if the turned piece fits, possibly with Pos moved; on false, Pos and
        /// direction are as they were on entry. Both slide amounts come from the first check after
        /// the turn.
        /// </summary>
        public bool TurnLeftOnField(Field field) {

            Point2D basePivotPos = Pos;
            TurnLeft();

            int sX, sY;
            if (CountSlideNum(field, Blocks, out sX, out sY)) {
                return true;
            }

            Pos = new Point2D(Pos.x + sX, Pos.y);
            int sY2;
            if (CountSlideNum(field, Blocks, out sX, out sY2)) {
                return true;
            }

            // Restarts from the saved Pos, so horizontal and vertical slides are never combined.
            Pos = basePivotPos;
            Pos = new Point2D(Pos.x, Pos.y + sY);
            if (CountSlideNum(field, Blocks, out sX, out sY2)) {
                return true;
            }

            Pos = basePivotPos;
            TurnRight();

            return false;
        }

        public bool TurnRightOnField(Field field) {

            Point2D basePivotPos = Pos;
            TurnRight();

            int sX, sY;
            if (CountSlideNum(field, Blocks, out sX, out sY)) {
                return true;
            }

            Pos = new Point2D(Pos.x + sX, Pos.y);
            int sY2;
            if (CountSlideNum(field, Blocks, out sX, out sY2)) {
                return true;
            }

            Pos = basePivotPos;
            Pos = new Point2D(Pos.x, Pos.y + sY);
            if (CountSlideNum(field, Blocks, out sX, out sY2)) {
                return true;
            }

            Pos = basePivotPos;
            TurnLeft();

            return false;
        }

        /// <summary>
        /// Returns true when no visible cell overlaps an occupied field cell. Each overlap proposes
        /// a push away from Pivot: one cell, or two if the neighbouring cell towards Pivot is also
        /// occupied. The Max and Min calls keep the biggest push seen.
        /// </summary>
        private bool CountSlideNum(Field field, Block[,] minoBlocks, out int slideX, out int slideY) {

            bool isTurnable = true;
            int sX = 0, sY = 0;
            OuterLoop(true, (x, y) => {
                Point2D pos = GetFieldPosition(x, y);
                if (field[pos.y, pos.x] != null) {
                    isTurnable = false;

                    if (Pivot.x - x > 0) {
                        sX = Mathf.Max(sX, field[pos.y, pos.x + 1] != null ? 2 : 1);
                    } else if (Pivot.x - x < 0) {
                        sX = Mathf.Min(sX, field[pos.y, pos.x - 1] != null ? -2 : -1);
                    }

                    // Grid rows grow downward and field rows grow upward, so an overlap below
                    // Pivot gives a positive sY, which lifts the piece when added to Pos.y.
                    if (y - Pivot.y > 0) {
                        sY = Mathf.Max(sY, field[pos.y + 1, pos.x] != null ? 2 : 1);
                    } else if (y - Pivot.y < 0) {
                        sY = Mathf.Min(sY, field[pos.y - 1, pos.x] != null ? -2 : -1);
                    }
                }
                return true;
            });

            slideX = sX;
            slideY = sY;
            return isTurnable;
        }

        public void TurnRight() {
            SetDirection(DirectionUtil.TurnRight(dir));
        }

        /// <summary>
        /// Grid (2, 5) gives local (2, 8) in block units; the three extra rows match the row offset
        /// in GetFieldPosition.
        /// </summary>
        public void MoveToGridPosition(int x, int y) {
            Pos = new Point2D(x, y);

            var newPosition = Vector3.zero;
            newPosition.x = x * Block.WIDTH;
            newPosition.y = y * Block.HEIGHT + Block.HEIGHT * (HEIGHT - 1);

            transform.localPosition = newPosition;
        }

        protected void MaskBlock() {
            bool[,] mask = GetMask();

            OuterLoop(false, (x, y) => {
                if (mask[y, x]) {
                    blocks[y, x].gameObject.SetActive(true);
                } else {
                    blocks[y, x].gameObject.SetActive(false);
                }
                return true;
            });
        }

        /// <summary>
        /// True at the first visible cell whose field cell directly below is occupied.
        /// </summary>
        public bool IsGround(Field field) {

            bool isGround = false;
            OuterLoop(true, (x, y) => {
                Point2D pos = GetFieldPosition(x, y);

                if (field[pos.y - 1, pos.x] != null) {
                    isGround = true;
                    return false;
                }

                return true;
            });

            return isGround;
        }

        /// <summary>
        /// Looks one column right, or left when isLeft is set, from each visible cell; Pos is not
        /// changed.
        /// </summary>
        public bool IsMovable(Field field, bool isLeft = false) {

            bool isMovable = true;

            int offsetX = isLeft ? -1 : 1;
            OuterLoop(true, (x, y) => {
                Point2D pos = GetFieldPosition(x, y);

                if (field[pos.y, pos.x + offsetX] != null) {
                    isMovable = false;
                    return false;
                }

                return true;
            });

            return isMovable;
        }

        /// <summary>
        /// With Pos (3, 10), grid cell (1, 2) maps to field (3 + 1, 10 - 2 + 3) = (4, 11).
        /// </summary>
        public Point2D GetFieldPosition(int x, int y) {
            return new Point2D(x + Pos.x, -y + Pos.y + (HEIGHT - 1));
        }

        /// <summary>
        /// dir is set first because MaskBlock and ChangeAppearanceOfChain both read the mask for
        /// it.
        /// </summary>
        public void SetDirection(Direction4 dir) {
            this.dir = dir;

            MaskBlock();
            ChangeAppearanceOfChain();
        }

        public Block.Color GetColor() {
            return color;
        }

        /// <summary>
        /// Recolours all sixteen blocks so cells revealed by a later turn already match.
        /// </summary>
        public void SetColor(Block.Color color) {
            this.color = color;

            OuterLoop(false, (x, y) => {
                blocks[y, x].BlockColor = color;
                return true;
            });
            ChangeAppearanceOfChain();
        }

        public abstract Block.Color GetDefaultColor();
    }
}
