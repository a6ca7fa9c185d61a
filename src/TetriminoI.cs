/*
 * Defines the straight four-cell piece. Awake replaces any children with sixteen sky-blue blocks
 * cloned from blockPf and hides those outside the current mask; the base class then toggles them
 * per direction through GetMask. As the bar turns it moves between rows and columns, so its pivot
 * is looked up per direction. Its preview and hold placements are shifted half a block.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Torrivik.Game
{
    public class TetriminoI : Tetrimino
    {
        public const Block.Color DEFAULT_COLOR = Block.Color.SKYBLUE;
        public GameObject blockPf;

        void Awake() {
            // 子オブジェクトを全て削除
            for (int cnt = transform.childCount, i = 0; i < cnt; ++i) {
                // Unity defers destruction to the end of the frame, so index i still reaches every
                // original child while cnt, read once, bounds the loop.
                DestroyObject(transform.GetChild(i).gameObject);
            }

            // ミノ作成.
            OuterLoop(false, (x, y) => {
                // Every cell gets a block, not only the bar's four, so turning only needs to
                // toggle visibility.
                GameObject block = Instantiate(blockPf) as GameObject;
                block.transform.parent = gameObject.transform;

                Block blockScript = block.GetComponent<Block>();
                blocks[y, x] = blockScript;

                blockScript.MoveToGridPosition(x, -y);

                blockScript.BlockColor = Block.Color.SKYBLUE;
                return true;
            });
            color = Block.Color.SKYBLUE;
            MaskBlock();
        }

        public TetriminoI() : base(Type.I) {}

        private static IDictionary<Direction4, bool[,]> MASKS = CreateMask();
        private static IDictionary<Direction4, Point2D> PIVOTS = CreatePivots();

        /// <summary>
        /// Each pivot lies on the bar for its direction: UP bar in row 1 with pivot (1, 1), LEFT in
        /// column 1 with (1, 2), DOWN in row 2 with (2, 2), RIGHT in column 2 with (2, 1).
        /// </summary>
        private static IDictionary<Direction4, Point2D> CreatePivots() {
            Dictionary<Direction4, Point2D> pivots = new Dictionary<Direction4, Point2D>();
            pivots[Direction4.UP] = new Point2D(1, 1);
            pivots[Direction4.LEFT] = new Point2D(1, 2);
            pivots[Direction4.DOWN] = new Point2D(2, 2);
            pivots[Direction4.RIGHT] = new Point2D(2, 1);
            return pivots;
        }

        protected override Point2D Pivot {
            get {
                // CountSlideNum reads this after the turn, so collisions are judged against the
                // new direction's pivot.
                return PIVOTS[this.Dir];
            }
        }

        private static IDictionary<Direction4, bool[,]> CreateMask() {

            Dictionary<Direction4, bool[,]> dict = new Dictionary<Direction4, bool[,]>();
            bool[,] mask;

            mask = new bool[HEIGHT, WIDTH] {
                { false, false, false,  false },
                { true,  true,  true,   true },
                { false, false, false,  false },
                { false, false, false,  false },
            };
            dict[Direction4.UP] = mask;

            mask = new bool[HEIGHT, WIDTH] {
                { false, true,  false,  false },
                { false, true,  false,  false },
                { false, true,  false,  false },
                { false, true,  false,  false },
            };
            dict[Direction4.LEFT] = mask;

            mask = new bool[HEIGHT, WIDTH] {
                { false, false, false,  false },
                { false, false, false,  false },
                { true,  true,  true,   true },
                { false, false, false,  false },
            };
            dict[Direction4.DOWN] = mask;

            mask = new bool[HEIGHT, WIDTH] {
                { false, false, true,   false },
                { false, false, true,   false },
                { false, false, true,   false },
                { false, false, true,   false },
            };
            dict[Direction4.RIGHT] = mask;

            return dict;
        }

        public override bool[,] GetMask() {
            return MASKS[Dir];
        }

        /// <summary>
        /// Each slot y moves 4.5 block heights lower, plus a further half block down and left: y =
        /// 1 gives (-0.5, -5) in block units.
        /// </summary>
        public override void MoveToNextPosition(int y) {

            Vector3 newPosition = Vector3.zero;
            newPosition.x = Block.WIDTH * -0.5f;
            newPosition.y = Block.HEIGHT * -1 * y * 4.5f - Block.HEIGHT * .5f;
            transform.localPosition = newPosition;
        }

        /// <summary>
        /// Uses the same half-block offset as the preview and resets to UP through SetDirection;
        /// Pos is untouched.
        /// </summary>
        public override void MoveToHoldPosition() {

            Vector3 newPosition = Vector3.zero;
            newPosition.x = Block.WIDTH * -0.5f;
            newPosition.y = Block.HEIGHT * -0.5f;
            transform.localPosition = newPosition;

            SetDirection(Direction4.UP);
        }
        
        public override Block.Color GetDefaultColor() {
            return DEFAULT_COLOR;
        }
    }
}
