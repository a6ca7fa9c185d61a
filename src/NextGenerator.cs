/*
 * Creates piece instances from the prefabs in tetriminoPfs. Next draws prefabs without replacement
 * from a working list that is refilled from tetriminoPfs once it empties, so each full pass uses
 * each array entry once in random order. CreateTetrimino instead picks the prefab for a given
 * shape. Setting ColorNum picks a random subset of the seven colours, Reset refills both the
 * prefab list and the colour list, and in edit-only mode Next yields nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Torrivik.Game {
    public class NextGenerator : MonoBehaviour {

        private static readonly Block.Color[] COLORS = new Block.Color[] {
            Block.Color.BLUE, Block.Color.GREEN, Block.Color.ORANGE, Block.Color.PURPLE, Block.Color.RED, Block.Color.SKYBLUE, Block.Color.YELLOW,
        };

        public NextMode Mode;

        // 使われる色の数
        private int colorNum;

        /// <summary>
        /// The setter rebuilds validColors first and then copies it into usingColors, so the two
        /// calls must keep this order.
        /// </summary>
        public int ColorNum {
            get {
                return this.colorNum;
            }

            set {
                this.colorNum = value;
                remakeValidColors();
                remakeColors();
            }
        }
        private Block.Color[] validColors;
        public GameObject[] tetriminoPfs;

        private List<Block.Color> usingColors = new List<Block.Color>();
        private List<GameObject> minos = new List<GameObject>();
        private System.Random rand = new System.Random();

        // Use this for initialization
        void Start () {
            // Seven is the full COLORS set, so no colour is removed at startup.
            ColorNum = 7;
        }
        
        private void remakeMinos() {
            minos = new List<GameObject>(tetriminoPfs);
        }

        private void remakeValidColors() {
            List<Block.Color> cs = new List<Block.Color> (COLORS);
            // Removes COLORS.Length minus colorNum random entries; colorNum 5 drops two of the
            // seven. A colorNum of 7 or more removes none, because the loop count is then zero or
            // negative.
            int count = COLORS.Length - colorNum;
            for(int i = 0; i < count; i++) {
                int index = rand.Next(cs.Count);
                cs.Remove(cs[index]);
            }
            validColors = cs.ToArray();
        }
        
        private void remakeColors() {
            usingColors = new List<Block.Color> (validColors);
        }
        
        public Tetrimino Next() {
            if (Mode == NextMode.EDIT_ONLY) {
                return null;
            }
            
            // minos starts empty, so the first call fills it. Later refills happen once a pass is
            // used up; with seven prefabs, that is after seven draws.
            if (minos.Count == 0) {
                remakeMinos();
            }
            
            GameObject p = minos[rand.Next (minos.Count)];
            GameObject go = Instantiate(p) as GameObject;
            Tetrimino mino = go.GetComponent<Tetrimino> ();
            mino.SetColor(NextColor(mino));
            // Removing the drawn prefab from the working list gives the no-repeat draw within a
            // pass; the array itself is untouched.
            minos.Remove(p);
            
            return mino;
        }

        private Block.Color NextColor(Tetrimino mino) {
            switch(Mode) {
                // Normal mode keeps the piece's default colour; any other mode gets
                // Block.Color.NULL.
                case NextMode.NORMAL:
                    return mino.GetDefaultColor();
                default: return Block.Color.NULL;
            }
        }
        
        public Tetrimino CreateTetrimino(Tetrimino.Type type) {

            GameObject p = null;

            // The switch expects tetriminoPfs in the order T, I, S, Z, O, L, J; any other type
            // leaves p null and returns null. The created piece keeps its prefab colour, so
            // callers set a colour themselves.
            switch(type) {
            case Tetrimino.Type.T:
                p = tetriminoPfs[0];
                break;
            case Tetrimino.Type.I:
                p = tetriminoPfs[1];
                break;
            case Tetrimino.Type.S:
                p = tetriminoPfs[2];
                break;
            case Tetrimino.Type.Z:
                p = tetriminoPfs[3];
                break;
            case Tetrimino.Type.O:
                p = tetriminoPfs[4];
                break;
            case Tetrimino.Type.L:
                p = tetriminoPfs[5];
                break;
            case Tetrimino.Type.J:
                p = tetriminoPfs[6];
                break;
            }

            if (p == null) return null;
            
            GameObject go = Instantiate(p) as GameObject;
            Tetrimino mino = go.GetComponent<Tetrimino> ();

            return mino;
        }

        public void Reset() {
            remakeMinos();
            remakeColors();
        }
        
        public enum NextMode {
            NORMAL, EDIT_ONLY
        }
    }
}
