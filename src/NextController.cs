/*
 * Keeps the queue of upcoming pieces shown in the next area. Pieces come from a NextGenerator on a
 * child object; each is parented here, placed by its queue index and given an id from
 * tetriminoIdSequence. Next pops the front piece, appends one fresh piece if the generator gives
 * one, and repositions the rest. Reset rebuilds the queue from FieldData's listed pieces and then
 * tops it up from the generator.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Torrivik.Game {
    public class NextController : MonoBehaviour {

        /// <summary>
        /// Number of visible queue slots; pieces at index NEXT_NUM or later are kept but hidden.
        /// </summary>
        private const int NEXT_NUM = 5;
        
        public TetriminoIdSequence tetriminoIdSequence;
        
        private List<Tetrimino> nexts;

        private NextGenerator generator;

        void Start() {
            generator = gameObject.GetComponentInChildren<NextGenerator> ();
            nexts = new List<Tetrimino> ();
            for(int i = 0; i < NEXT_NUM; i++) {
                Tetrimino tri = generator.Next ();
                // The generator returns null in edit-only mode, so the queue may start with fewer
                // than five pieces.
                if (tri != null) {
                    tri.transform.parent = gameObject.transform;
                    tri.MoveToNextPosition(i);
                    tri.TetriminoId = tetriminoIdSequence.Next();
                    nexts.Add (tri);
                }
            }
        }

        void Update() {
        }
        
        public Tetrimino Next() {
            // An empty queue returns null; HasNext lets callers check first.
            if (nexts.Count == 0) {
                return null;
            }
            
            Tetrimino next = nexts [0];
            nexts.RemoveAt (0);

            Tetrimino tri = generator.Next ();
            if (tri != null) {
                tri.transform.parent = this.transform;
                tri.TetriminoId = tetriminoIdSequence.Next();
                nexts.Add (tri);
            }
            
            // Reindexing after the removal shifts each piece one slot forward. For example, with
            // eight queued, the piece formerly at index 5 moves to 4 and becomes visible, while
            // indexes 5 to 7 stay hidden.
            for(int i = 0; i < nexts.Count; i++) {
                Tetrimino mino = nexts[i];
                if (mino == null) {
                    continue;
                }
                
                mino.MoveToNextPosition(i);
                if (i < NEXT_NUM) {
                    mino.gameObject.SetActive(true);
                } else {
                    mino.gameObject.SetActive(false);
                }
            }
            
            return next;
        }

        public void Reset(FieldData data) {
            generator.Reset();
            generator.Mode = data.NextMode;

            foreach(Tetrimino nt in nexts) {
                // Old piece objects are destroyed before the list is replaced, so none linger in
                // the scene.
                UnityEngine.Object.DestroyObject(nt.gameObject);
            }

            nexts = new List<Tetrimino>();
            var rdNexts = data.Nexts;

            for(int i = 0; i < rdNexts.Count; i++) {
                var rdNext = rdNexts[i];
                // Listed pieces take their type and colour from the data rather than from the
                // generator's colour choice.
                var nt = generator.CreateTetrimino(rdNext.type);
                nt.SetColor(rdNext.color);
                if (i < NEXT_NUM) {
                    nt.gameObject.SetActive(true);
                } else {
                    nt.gameObject.SetActive(false);
                }
                nt.transform.parent = this.transform;
                nt.MoveToNextPosition(i);
                nt.TetriminoId = tetriminoIdSequence.Next();
                nexts.Add(nt);
            }

            // Topping up runs only while fewer than five are queued. For example, two listed
            // pieces get three generated ones at indexes 2 to 4; in edit-only mode the generator
            // gives none.
            for(int i = nexts.Count; i < NEXT_NUM; i++) {
                Tetrimino nt = generator.Next();
                if (nt != null) {
                    nt.transform.parent = this.transform;
                    nt.MoveToNextPosition(i);
                    nt.TetriminoId = tetriminoIdSequence.Next();
                    nexts.Add (nt);
                }
            }
        }

        public bool HasNext() {
            return nexts.Count > 0;
        }
    }
}
