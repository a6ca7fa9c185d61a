/*
 * Defines the square piece. Awake replaces any children with sixteen yellow blocks cloned from
 * blockPf and hides all but the central 2x2. One mask is stored under all four directions, so
 * turning never changes which cells show. Preview and hold placement are shifted half a block
 * left.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Torrivik.Game
{
    public class TetriminoO : Tetrimino
    {
        public const Block.Color DEFAULT_COLOR = Block.Color.YELLOW;
        public GameObject blockPf;

        void Awake() {
            // 子オブジェクトを全て削除
            for (int cnt = transform.childCount, i = 0; i < cnt; ++i) {
                // cnt is read once and destruction waits until the end of the frame, so indexing
                // still reaches each original child.
                DestroyObject(transform.GetChild(i).gameObject);
            }

            // ミノ作成.
            OuterLoop(false, (x, y) => {
                GameObject block = Instantiate(blockPf) as GameObject;
                block.transform.parent = gameObject.transform;

                Block blockScript = block.GetComponent<Block>();
                blocks[y, x] = blockScript;

                blockScript.MoveToGridPosition(x, -y);

                blockScript.BlockColor = Block.Color.YELLOW;
                return true;
            });
            color = Block.Color.YELLOW;
            MaskBlock();
        }

        public TetriminoO() : base(Type.O) {}
        /// <summary>
        /// Cell (1, 2), the lower-left of the square, is filled in the only mask.
        /// </summary>
        private static Point2D PIVOT = new Point2D(1, 2);

        private static IDictionary<Direction4, bool[,]> MASKS = CreateMask();

        protected override Point2D Pivot {
            get {
                return PIVOT;
            }
        }

        private static IDictionary<Direction4, bool[,]> CreateMask() {

            Dictionary<Direction4, bool[,]> dict = new Dictionary<Direction4, bool[,]>();
            bool[,] mask;

            mask = new bool[HEIGHT, WIDTH] {
                { false, false, false,  false },
                { false, true,  true,   false },
                { false, true,  true,   false },
                { false, false, false,  false },
            };
            // The same array object is stored four times, so it must not be modified.
            dict[Direction4.UP] = mask;
            dict[Direction4.LEFT] = mask;
            dict[Direction4.DOWN] = mask;
            dict[Direction4.RIGHT] = mask;

            return dict;
        }

        public override bool[,] GetMask() {
            return MASKS[Dir];
        }

        /// <summary>
        /// Half a block left; slot y sits 4.5y block heights down, so y = 2 gives (-0.5, -9) in
        /// block units.
        /// </summary>
        public override void MoveToNextPosition(int y) {

            Vector3 newPosition = Vector3.zero;
            newPosition.x = Block.WIDTH * -0.5f;
            newPosition.y = Block.HEIGHT * -1 * y * 4.5f;
            transform.localPosition = newPosition;
        }

        public override void MoveToHoldPosition() {

            Vector3 newPosition = Vector3.zero;
            newPosition.x = Block.WIDTH * -0.5f;
            newPosition.y = Block.HEIGHT * 0f;
            transform.localPosition = newPosition;

            // Sets dir directly, then runs the same mask and chain refresh that SetDirection
            // performs; Pos is untouched.
            dir = Direction4.UP;
            MaskBlock();
            ChangeAppearanceOfChain();
        }
        
        public override Block.Color GetDefaultColor() {
            return DEFAULT_COLOR;
        }
    }
}
