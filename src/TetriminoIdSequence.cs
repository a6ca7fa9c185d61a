/*
 * Hands out increasing ids: Next pre-increments, so after Reset(n) the first id is n + 1, and a
 * new instance starts at 1.
 */
using UnityEngine;

namespace Torrivik.Game
{
    public class TetriminoIdSequence : MonoBehaviour {

        private int tetriminoIdSeq;

        void Start() {
        }

        void Update() {
        }

        public int Next() {
            return ++tetriminoIdSeq;
        }

        internal void Reset(int initialSeq) {
            Debug.Log("TetriminoIdSeq reset:" + initialSeq);
            tetriminoIdSeq = initialSeq;
        }
    }
}
