/*
 * Holds the 12-by-22 block grid of the playfield. Row 0 is the floor and columns 0 and 11 are
 * walls, filled with hidden frame blocks whose id is -1. Pieces enter through PlaceTetrimino.
 * After a lock, callers call DropBlocks, which moves blocks one row per call, until it returns
 * true, with IsLinesVanished and VanishLines clearing full rows between passes. Orthogonally
 * connected cells sharing a tetrimino id are moved as rigid masses; VanishLines gives split groups
 * fresh ids from tetriminoIdSequence, and in chain mode RegroupAll merges same-colored neighbors
 * under one id. Rechain then redraws each block from which of its neighbors share its id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Torrivik.Game {

public class Field : MonoBehaviour {

	public const int FIELD_WIDTH = 12;
	public const int FIELD_HEIGHT = 22;

	public TetriminoIdSequence tetriminoIdSequence;

	public GameObject blockPf;

	/// <summary>
	/// Indexed [y, x] with y growing upward: DropBlocks moves blocks from y to y - 1, and row
	/// FIELD_HEIGHT - 1 is the top row checked by IsBlockInTopRow.
	/// </summary>
	public Block[,] blocks = new Block[FIELD_HEIGHT, FIELD_WIDTH];

	/// <summary>
	/// Returned by the indexer for cells past the floor, the sides, or above the top in a wall
	/// column, so collision checks see those cells as occupied.
	/// </summary>
	public Block dummyBlock;

	public bool isChainMode;

	/// <summary>
	/// Reads never fail: below the floor, left or right of the grid, or above the top in a wall
	/// column yields dummyBlock; above the top in an interior column yields null, so a piece may
	/// stick out above the grid. Writes outside the array are logged and dropped.
	/// </summary>
	public Block this[int y, int x] {
		get {
			if(y < 0 || x < 0 || x > FIELD_WIDTH - 1 || (y > FIELD_HEIGHT - 1 && (x == 0 || x == FIELD_WIDTH - 1))) {
				return dummyBlock;
			}
			if(y > FIELD_HEIGHT - 1) {
				return null;
			}
			return blocks[y, x];
		}
		set {
			if(isOuter(x, y)) {
				Debug.Log("out of field range:set[" + y + "," + x + "]");
				return;
			}
			this.blocks[y, x] = value;
		}
	}

	void Start() {
		RemakeField();
	}

	/// <summary>
	/// Visits every cell, destroys any block object found, and puts a new inactive frame block with
	/// id -1 and color NULL in row 0 and in both wall columns; interior cells are not assigned
	/// here.
	/// </summary>
	private void RemakeField() {
		OuterLoop(delegate(int x, int y) {
			// set dummy Blocks as outer blocks
			if(blocks[y, x] != null) {
				DestroyObject(blocks[y, x].gameObject);
			}
			if(y == 0 || x == 0 || x == FIELD_WIDTH - 1) {
				var blockGo = Instantiate(this.blockPf) as GameObject;
				blockGo.transform.parent = this.gameObject.transform;
				var block = blockGo.GetComponent<Block>();
				block.MoveToGridPosition(x, y);
				blockGo.SetActive(false);
				block.TetriminoId = -1;
				blocks[y, x] = block;
				block.BlockColor = Block.Color.NULL;
			}
			return true;
		});
	}
	
	void Update () {
	}

	#region loop writer
	/// <summary>
	/// Visits every cell including the frame, row by row from row 0 upward, passing (x, y); a false
	/// return from func ends the whole walk, not just the row.
	/// </summary>
	public void OuterLoop(System.Func<int,int,bool> func) {
		// with frame
		for(int i = 0; i < FIELD_HEIGHT; i++) {
			for(int j = 0; j < FIELD_WIDTH; j++) {
				if(!func(j, i)) {
					return;
				}
			}
		}
	}
	/// <summary>
	/// Skips row 0, the wall columns and also the top row FIELD_HEIGHT - 1, so x runs 1..10 and y
	/// runs 1..20.
	/// </summary>
	public void InnerLoop(System.Func<int,int,bool> func) {
		// without frame
		for(int i = 1; i < FIELD_HEIGHT - 1; i++) {
			for(int j = 1; j < FIELD_WIDTH - 1; j++) {
				if(!func(j, i)) {
					return;
				}
			}
		}
	}

	/// <summary>
	/// Passes x from 1 to 10; a false return stops early, which IsLineVanished uses to quit at the
	/// first gap.
	/// </summary>
	public void InnerHorizontalLoop(System.Func<int, bool> func) {
		// without frame
		for(int j = 1; j < FIELD_WIDTH - 1; j++) {
			if(!func(j)) {
				return;
			}
		}
	}
	/// <summary>
	/// Passes y from 1 to 20, the same rows InnerLoop covers.
	/// </summary>
	public void InnerVerticalLoop(System.Func<int, bool> func) {
		// without frame
		for(int i = 1; i < FIELD_HEIGHT - 1; i++) {
			if(!func(i)) {
				return;
			}
		}
	}

	#endregion

	#region about chain
	/// <summary>
	/// Chain mode only: flood-fills from each interior block that is not TRANSPARENT, giving every
	/// orthogonally connected run of the same color the seed's id, so touching pieces of one color
	/// become one mass for DropBlocks. The shared analyzed array keeps a block from being claimed
	/// again by a later seed.
	/// </summary>
	public void RegroupAll() {
		if(!this.isChainMode) {
			return;
		}

		// delete the mark of analysing
		bool[,] analyzed = new bool[FIELD_HEIGHT, FIELD_WIDTH];

		InnerLoop(delegate(int x, int y) {
			if(analyzed[y, x]) {
				return true;
			}
			analyzed[y, x] = true;
			if(this[y, x] == null) {
				return true;
			}
			var col = this[y, x].BlockColor;
			if(col == Block.Color.TRANSPARENT) {
				return true;
			}
			var id = this[y, x].TetriminoId;
			Regroup(analyzed, x, y + 1, col, id);
			Regroup(analyzed, x - 1, y, col, id);
			Regroup(analyzed, x, y - 1, col, id);
			Regroup(analyzed, x + 1, y, col, id);
			return true;
		});
	}

	/// <summary>
	/// Recursive step of RegroupAll. isOuter only checks array bounds, so wall and floor cells are
	/// visited, and they join only when the seed color equals their NULL color. Empty cells are
	/// marked analyzed and end that branch.
	/// </summary>
	private void Regroup(bool[,] analyzed, int x, int y, Block.Color color, int tetriminoId) {
		if(isOuter(x, y) || analyzed[y, x]) {
			return;
		}
		if(this[y, x] == null) {
			analyzed[y, x] = true;
			return;
		}
		if(color == Block.Color.TRANSPARENT) {
			analyzed[y, x] = true;
			return;
		}
		if(this[y, x].BlockColor == color) {
			analyzed[y, x] = true;
			this[y, x].tetriminoId = tetriminoId;
			Regroup(analyzed, x, y + 1, color, tetriminoId);
			Regroup(analyzed, x - 1, y, color, tetriminoId);
			Regroup(analyzed, x, y - 1, color, tetriminoId);
			Regroup(analyzed, x + 1, y, color, tetriminoId);
		}
	}

	/// <summary>
	/// Builds a 4-bit mask per interior block with id 0 or more: 1 when the cell above (y + 1)
	/// lacks the same id, 2 for the left, 4 for below (y - 1), 8 for the right. Frame blocks carry
	/// id -1, so edges always set their bit. Example: a block whose only same-id neighbor is to its
	/// right gets 1 + 2 + 4 = 7; an isolated block gets 15.
	/// </summary>
	public void Rechain() {

		//　chainの判定と見かけの変更
		InnerLoop(delegate(int x, int y) {
			int chainFlag = 0;

			if(this[y, x] == null || this[y, x].TetriminoId < 0) {
				
				return true;
			}
			int id = this[y, x].TetriminoId;

			if(y == FIELD_HEIGHT - 1 || this[y + 1, x] == null || this[y + 1, x].TetriminoId != id) {
				chainFlag += 1;
			}
			
			if(x == 0 || this[y, x - 1] == null || this[y, x - 1].TetriminoId != id) {
				chainFlag += 2;
			}
			
			if(y == 0 || this[y - 1, x] == null || this[y - 1, x].TetriminoId != id) {
				chainFlag += 4;
			}
			
			if(x == FIELD_WIDTH - 1 || this[y, x + 1] == null || this[y, x + 1].TetriminoId != id) {
				chainFlag += 8;
			}
			
			this[y, x].ChangeAppearanceOfChain(chainFlag);
			
			return true;
		});
	}
	#endregion

	/// <summary>
	/// ブロックを落下させる
	/// </summary>
	/// <returns>
	/// trueなら落下終了
	/// falseならブロックを落下させた
	/// </returns>
	public bool DropBlocks() {

		// Runs at most once: it either breaks when nothing can fall or returns false after moving
		// blocks one row, so callers repeat the call until it returns true.
		while(true) {
			var masses = AnalysisMasses();

			bool isAllMassMoved = false;

			var dropBlocks = new List<Block>();

			var cannotDropMasses = new List<List<Block>>();
			var cannotDropBlockCausess = new Dictionary<int, HashSet<int>>();

			// A mass falls on its own when every cell under it is empty or part of itself;
			// otherwise the ids blocking it, including -1 for the floor, are stored under its id.
			// Dictionary.Add throws on a repeated key, so each mass is expected to have a distinct
			// id.
			foreach(var mass in masses) {
				HashSet<int> cannotDropBlockCauses;
				if(CanMassDrop(mass, out cannotDropBlockCauses)) {
					dropBlocks.AddRange(mass);
					isAllMassMoved = true;
				} else {
					cannotDropMasses.Add(mass);
					cannotDropBlockCausess.Add(mass[0].tetriminoId, cannotDropBlockCauses);
				}
			}

			// Blocked masses get a second check: CanMassDropTogether lets masses that only hold
			// each other up fall together.
			foreach(var mass in cannotDropMasses) {
				if(CanMassDropTogether(mass[0].tetriminoId, cannotDropBlockCausess)) {
					dropBlocks.AddRange(mass);
					isAllMassMoved = true;
				}
			}

			// Nothing moved: merge colors and refresh appearance before reporting that the field
			// has settled.
			if(!isAllMassMoved) {
				RegroupAll();
				Rechain();
				break;
			}
			// Sorted by y then x so lower blocks move first: a column at y 3 and 4 moves 3 to 2,
			// then 4 into the freed 3. The reverse order would overwrite the lower block's cell.
			dropBlocks.Sort(delegate(Block a, Block b) {
				var aPos = a.Pos;
				var bPos = b.Pos;
				if(aPos.y < bPos.y) {
					return -1;
				}
				if(aPos.y > bPos.y) {
					return 1;
				}
				if(aPos.x == bPos.x) {
					return 0;
				}
				return aPos.x < bPos.x ? -1 : 1;
			});

			DropBlocks(dropBlocks);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Copies each block's grid entry one row down and clears the old cell, using block.Pos as the
	/// source, so the grid and each block's Pos must agree on entry.
	/// </summary>
	private void DropBlocks(List<Block> dropBlocks) {
		foreach(var block in dropBlocks) {
			var pt = block.Pos;
			this[pt.y - 1, pt.x] = this[pt.y, pt.x];
			this[pt.y, pt.x] = null;
			block.MoveToGridPosition(pt.x, pt.y - 1);
		}
	}

	/// <summary>
	/// Empty cells and cells of the mass's own id beneath a block are ignored; any other id found
	/// beneath, including -1 for the floor, goes into cannotDropCauses. Returns true only when none
	/// was found.
	/// </summary>
	private bool CanMassDrop(List<Block> mass, out HashSet<int> cannotDropCauses) {
		cannotDropCauses = new HashSet<int>();

		var canDrop = true;

		var id = mass[0].TetriminoId;
		foreach(var block in mass) {
			var pos = block.Pos;
			if(this[pos.y - 1, pos.x] == null) {
				continue;
			}
			if(this[pos.y - 1, pos.x].TetriminoId != id) {
				var prohibitedBlockId = this[pos.y - 1, pos.x].TetriminoId;
				if(!cannotDropCauses.Contains(prohibitedBlockId)) {
					cannotDropCauses.Add(prohibitedBlockId);
				}
				canDrop = false;
			}
		}

		return canDrop;
	}

	/// <summary>
	/// Treats cannotDropCausess as a graph from each blocked mass to the ids beneath it. nodes
	/// collects every id reachable from goal; then any node whose own blockers include a member of
	/// relations joins relations, repeating until none joins. The goal may fall only if every
	/// reachable id joins. Example: A rests on B and B on A gives true; if B also rests on the
	/// floor, -1 has no entry, stays in nodes, and the result is false.
	/// </summary>
	private bool CanMassDropTogether(int goal, IDictionary<int, HashSet<int>> cannotDropCausess) {

		// 依存関係があった組のまとまりにゴールを含める
		HashSet<int> relations = new HashSet<int>();
		relations.Add(goal);

		// 探索済みのノード
		HashSet<int> searched = new HashSet<int>();
		searched.Add(goal);

		// 探索すべきノード
		HashSet<int> nodes = new HashSet<int>(cannotDropCausess[goal]);


		foreach(var id in cannotDropCausess[goal]) {
			SearchRelationalNodes(id, searched, nodes, cannotDropCausess);
		}

		// 依存されていて、relationsに依存しているノードを見つけていく
		bool isAddRelational = true;
		while(isAddRelational) {
			isAddRelational = false;
			var copyNodes = new HashSet<int>(nodes);

			foreach(var id in copyNodes) {
				if(cannotDropCausess.ContainsKey(id) && cannotDropCausess[id].Overlaps(relations)) {
					nodes.Remove(id);
					relations.Add(id);
					isAddRelational = true;
				}
			}
		}

		// 全てのノードがゴールと同族であれば落下できる
		return nodes.Count == 0;

	}

	/// <summary>
	/// Depth-first walk adding the blockers of id to nodes; ids with no entry, such as -1 or masses
	/// that can fall alone, are marked searched but not expanded.
	/// </summary>
	private void SearchRelationalNodes(int id, HashSet<int> searched, HashSet<int> nodes, IDictionary<int, HashSet<int>> cannotDropCausess) {
		if(searched.Contains(id)) {
			return;
		}

		searched.Add(id);
		if(cannotDropCausess.ContainsKey(id)) {
			nodes.UnionWith(cannotDropCausess[id]);
			foreach(var causeId in cannotDropCausess[id]) {
				SearchRelationalNodes(causeId, searched, nodes, cannotDropCausess);
			}
		}
	}

	/// <summary>
	/// Splits interior blocks into orthogonally connected groups sharing one TetriminoId; each
	/// returned list holds at least one block, its seed first.
	/// </summary>
	private List<List<Block>> AnalysisMasses() {
		int tetriminoId;

		List<List<Block>> masses = new List<List<Block>>();
		var analyzed = new bool[FIELD_HEIGHT, FIELD_WIDTH];

		InnerLoop(delegate(int x, int y) {
			if(analyzed[y, x]) {
				return true;
			}

			analyzed[y, x] = true;
			if(this[y, x] == null) {
				return true;
			}
			var mass = new List<Block>();
			tetriminoId = this[y, x].TetriminoId;
			mass.Add(this[y, x]);
			AnalysisMass(mass, analyzed, x, y + 1, tetriminoId);
			AnalysisMass(mass, analyzed, x - 1, y, tetriminoId);
			AnalysisMass(mass, analyzed, x, y - 1, tetriminoId);
			AnalysisMass(mass, analyzed, x + 1, y, tetriminoId);
			masses.Add(mass);

			return true;
		});

		return masses;
	}

	/// <summary>
	/// Recursive flood step; frame cells are in bounds and join only when their id -1 equals id.
	/// </summary>
	private void AnalysisMass(List<Block> mass, bool[,] analyzed, int x, int y, int id) {
		
		if(isOuter(x, y) || analyzed[y, x]) {
			return;
		}
		if(this[y, x] == null) {
			analyzed[y, x] = true;
			return;
		}
		
		if(id == this[y, x].TetriminoId) {
			analyzed[y, x] = true;
			mass.Add(this[y, x]);
			AnalysisMass(mass, analyzed, x, y + 1, id);
			AnalysisMass(mass, analyzed, x - 1, y, id);
			AnalysisMass(mass, analyzed, x, y - 1, id);
			AnalysisMass(mass, analyzed, x + 1, y, id);
		}
	}

	/// <summary>
	/// True as soon as any cell the active piece occupies already holds a field block, a wall or
	/// the floor.
	/// </summary>
	public bool IsDead(Tetrimino activeMino) {
		bool isDead = false;

		activeMino.OuterLoop(true, delegate(int x, int y) {
			var fieldPos = activeMino.GetFieldPosition(x, y);
			if(this[fieldPos.y, fieldPos.x] != null) {
				isDead = true;
				return false;
			}
			return true;
		});
		return isDead;
	}

	/// <summary>
	/// Checks rows 1 to 20 in ascending order; vanishYs is always assigned and is empty when no row
	/// is full.
	/// </summary>
	public bool IsLinesVanished(out List<int> vanishYs) {
		bool isVanished = false;

		var ys = new List<int>();

		InnerVerticalLoop(delegate(int y) {
			if(IsLineVanished(y)) {
				ys.Add(y);
				isVanished = true;
			}
			return true;
		});

		vanishYs = ys;

		return isVanished;
	}

	/// <summary>
	/// A row is full when each of the columns 1 to 10 holds a block that is not TRANSPARENT.
	/// </summary>
	private bool IsLineVanished(int y) {
		bool isLineVanished = true;
		InnerHorizontalLoop(delegate(int x) {
			if(this[y, x] == null || this[y, x].BlockColor == Block.Color.TRANSPARENT) {
				isLineVanished = false;
				return false;
			}
			return true;
		});
		return isLineVanished;
	}

	/// <summary>
	/// Rows are only emptied here, not shifted; DropBlocks later lets what is above fall. A
	/// TRANSPARENT block directly above or below a cleared block goes with it; the floor blocks
	/// under row 1 are NULL-colored and stay.
	/// </summary>
	public void VanishLines(List<int> vanishYs) {

		foreach(var y in vanishYs) {
			InnerHorizontalLoop(delegate(int x) {
				if(this[y, x] != null) {

					// 幽霊の処理
					if(this[y-1, x] != null && this[y-1, x].BlockColor == Block.Color.TRANSPARENT) {
						DestroyObject(this[y-1, x].gameObject);
						this[y-1, x] = null;
					}
					if(this[y+1, x] != null && this[y+1, x].BlockColor == Block.Color.TRANSPARENT) {
						DestroyObject(this[y+1, x].gameObject);
						this[y+1, x] = null;
					}
					DestroyObject(this[y, x].gameObject);
					this[y, x] = null;
				}
				return true;
			});
		}
		// 分離する可能性を考えてブロック群を解析する
		var masses = AnalysisMasses();
		var analyzedIds = new HashSet<int>();

		foreach(var mass in masses) {
			int id = mass[0].tetriminoId;
			if(analyzedIds.Contains(id)) {
				var nextId = tetriminoIdSequence.Next();
				foreach(var block in mass) {
					block.tetriminoId = nextId;
				}
			} else {
				analyzedIds.Add(id);
			}
		}

	}

	/// <summary>
	/// Moves each block of the piece under this object and into the grid; blocks landing outside
	/// the array, such as above the top row, are destroyed instead.
	/// </summary>
	public void PlaceTetrimino(Tetrimino mino) {
		
		var minoBlocks = mino.Blocks;

		// フィールドに反映
		mino.OuterLoop(true, delegate(int x, int y) {
			// フィールドに合わせた配置
			var fieldPos = mino.GetFieldPosition(x, y);
			if(isOuter(fieldPos.x, fieldPos.y)) {
				DestroyObject(minoBlocks[y, x].gameObject);
			} else {
				minoBlocks[y, x].gameObject.transform.parent = this.gameObject.transform;
				minoBlocks[y, x].MoveToGridPosition(fieldPos.x, fieldPos.y);
				this[fieldPos.y, fieldPos.x] = minoBlocks[y, x];
			}
			return true;
		});
	}

	/// <summary>
	/// Checks only the array bounds, so wall and floor cells count as inside.
	/// </summary>
	private bool isOuter(int x, int y) {
		if(y < 0 || FIELD_HEIGHT - 1 < y || x < 0 || FIELD_WIDTH - 1 < x) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Reads the top row directly, bypassing the indexer; FieldController treats a block there
	/// after a lock as game over.
	/// </summary>
	public bool IsBlockInTopRow() {
		for(int j = 1; j < FIELD_WIDTH - 1; j++) {
			if(this.blocks[FIELD_HEIGHT - 1, j] != null) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Rebuilds the grid, restarts tetrimino ids from data.MaxTetriminoId and resets the
	/// NextController child; always returns true.
	/// </summary>
	public virtual bool Reset(FieldData data) {
		ResetField(data);
		ResetTetriminoIdSequence(data);
		ResetNext(data);
		this.isChainMode = data.IsChainMode;
		return true;
	}

	/// <summary>
	/// Each nonzero value in data.Field becomes both the new block's TetriminoId and the key into
	/// data.Blocks for its color; zero leaves the cell empty. InnerLoop does not reach the top row,
	/// so its cells are not rebuilt here.
	/// </summary>
	public void ResetField(FieldData data) {
		RemakeField();
		isChainMode = data.IsChainMode;
		InnerLoop(delegate(int x, int y) {
			if(this[y, x] != null) {
				Destroy(this[y, x].gameObject);
			}

			var blockType = data.Field[y, x];
			if(blockType == 0) {
				this[y, x] = null;
			} else {
				var blockGo = Instantiate(this.blockPf) as GameObject;
				blockGo.transform.parent = this.gameObject.transform;
				var block = blockGo.GetComponent<Block>();
				block.MoveToGridPosition(x, y);
				block.TetriminoId = blockType;
				block.BlockColor = data.Blocks[blockType];
				blocks[y, x] = block;
			}
			return true;
		});
		Rechain();
	}

	private void ResetNext(FieldData data) {
		var nextController = GetComponentInChildren<NextController>();
		nextController.Reset(data);
	}

	private void ResetTetriminoIdSequence(FieldData data) {
		tetriminoIdSequence.Reset(data.MaxTetriminoId);
	}

	public void IsMovable(Point2D pt) {
	
	}
}

}
