/*
 * Defines the Z piece. Awake discards any existing children, creates sixteen red blocks from
 * blockPf and hides those outside the current mask. Afterwards, the base class reveals the right
 * cells per direction using GetMask and its four static tables. A single pivot is used in every
 * direction, and the preview and hold positions carry no horizontal offset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Torrivik.Game
{
    public class TetriminoZ : Tetrimino
    {
        public const Block.Color DEFAULT_COLOR = Block.Color.RED;
        public GameObject blockPf;

        void Awake() {
            // 子オブジェクトを全て削除
            for (int cnt = transform.childCount, i = 0; i < cnt; ++i) {
                // Destruction is deferred to the end of the frame and cnt is read beforehand, so
                // the loop still visits each original child.
                DestroyObject(transform.GetChild(i).gameObject);
            }

            // ミノ作成.
            OuterLoop(false, (x, y) => {
                // Every cell receives a block, so turning only needs to toggle which ones are
                // active.
                GameObject block = Instantiate(blockPf) as GameObject;
                block.transform.parent = gameObject.transform;

                Block blockScript = block.GetComponent<Block>();
                blocks[y, x] = blockScript;

                blockScript.MoveToGridPosition(x, -y);

                blockScript.BlockColor = Block.Color.RED;
                return true;
            });
            color = Block.Color.RED;
            MaskBlock();
        }

        public TetriminoZ() : base(Type.Z) {}
        /// <summary>
        /// Each Z mask fills cell (1, 2), so this pivot can judge slide directions for every turn.
        /// </summary>
        private static Point2D PIVOT = new Point2D(1, 2);

        /// <summary>
        /// Shared by all Z pieces and returned directly by GetMask, so the arrays must stay
        /// unmodified.
        /// </summary>
        private static IDictionary<Direction4, bool[,]> MASKS = CreateMask();

        protected override Point2D Pivot {
            get {
                return PIVOT;
            }
        }

        private static IDictionary<Direction4, bool[,]> CreateMask() {

            Dictionary<Direction4, bool[,]> dict = new Dictionary<Direction4, bool[,]>();
            bool[,] mask;

            // Row y runs from the top; all four shapes stay within rows 1 to 3 and columns 0 to 2.
            mask = new bool[HEIGHT, WIDTH] {
                { false, false, false,  false },
                { true,  true,  false,  false },
                { false, true,  true,   false },
                { false, false, false,  false },
            };
            dict[Direction4.UP] = mask;

            mask = new bool[HEIGHT, WIDTH] {
                { false, false, false,  false },
                { false, true,  false,  false },
                { true,  true,  false,  false },
                { true,  false, false,  false },
            };
            dict[Direction4.LEFT] = mask;

            mask = new bool[HEIGHT, WIDTH] {
                { false, false, false,  false },
                { false, false, false,  false },
                { true,  true,  false,  false },
                { false, true,  true,   false },
            };
            dict[Direction4.DOWN] = mask;

            mask = new bool[HEIGHT, WIDTH] {
                { false, false, false,  false },
                { false, false, true,   false },
                { false, true,  true,   false },
                { false, true,  false,  false },
            };
            dict[Direction4.RIGHT] = mask;

            return dict;
        }


        public override bool[,] GetMask() {
            return MASKS[Dir];
        }

        /// <summary>
        /// Preview slots are spaced 4.5 block heights apart downward; y = 1 lands at -4.5.
        /// </summary>
        public override void MoveToNextPosition(int y) {
            Vector3 newPosition = Vector3.zero;
            newPosition.x = 0f;
            newPosition.y = Block.HEIGHT * -1 * y * 4.5f;

            transform.localPosition = newPosition;
        }

        /// <summary>
        /// Moves to the hold origin and resets to UP via SetDirection, so the mask and chain look
        /// are refreshed; Pos is unchanged.
        /// </summary>
        public override void MoveToHoldPosition() {
            Vector3 newPosition = Vector3.zero;
            newPosition.x = 0f;
            newPosition.y = 0f;
            transform.localPosition = newPosition;

            SetDirection(Direction4.UP);
        }
        
        public override Block.Color GetDefaultColor() {
            return DEFAULT_COLOR;
        }
    }
}
