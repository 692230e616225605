/*
 * Builds a walkability grid from 2D physics colliders, caches it per map id, and runs A* searches
 * over it for queued or direct requests. A SweetPathFinder hands its settings to Create2DMap,
 * which fills the shared Map and sizes the ID-indexed open and closed arrays. FindPath then snaps
 * the start and end positions to grid cells, expands cells through a binary heap ordered by F, and
 * passes the resulting world points to a callback. Update drains queued requests within a
 * per-frame time budget, and the grid can be saved, loaded as JSON, and have cells blocked and
 * reopened at runtime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;

/// <summary>
/// Reached through Instance; owns the active grid in Map and the search state below, so every
/// search reads whichever grid Map currently holds.
/// </summary>
public class FindPathMgr : VelroVia.MonoSingleton<FindPathMgr>
{
	/// <summary>
	/// Active grid indexed [column, row]; Create2DMap points it at the same array stored in
	/// FindPathMaps, so runtime edits to Map also change the cached grid.
	/// </summary>
	protected Node[,] Map;
	public float Tilesize = 1;
	/// <summary>
	/// Half of Tilesize, set in Create2DMap; being static, it reflects the last grid built.
	/// </summary>
	public static float TilesizeHalf = 0;
	public int HeuristicAggression;

	public int MapID = 1;
	public Vector2 MapStartPosition;
	public Vector2 MapEndPosition;
	public LayerMask DisallowedLayer;
	public bool DrawMapInEditor;
	public bool MoveDiagonal = true;
	public Transform Parent;

	/// <summary>
	/// Length in seconds of each frame-counting window used to measure FPS in Update.
	/// </summary>
	private float updateinterval = 1;
	private float timeleft = 1;
	private int frames;
	private int times;
	private int averageFPS;
	/// <summary>
	/// Frames counted in the last full window; starts at 60 so the first second already has a
	/// budget.
	/// </summary>
	private int FPS = 60;
	/// <summary>
	/// Grids keyed by MapID; Create2DMap returns a stored grid instead of rebuilding it.
	/// </summary>
	public Dictionary<int, Node[,]> FindPathMaps = new Dictionary<int, Node[,]>();
	/// <summary>
	/// Pending requests, served oldest first by Update.
	/// </summary>
	private List<QueuePath> queue = new List<QueuePath>();

	private void Update()
	{
		// At the end of each window FPS holds the frames counted in it, while averageFPS and times
		// keep a running total and count.
		timeleft -= Time.deltaTime;
		frames++;
		if (timeleft <= 0.0)
		{
			FPS = frames;
			averageFPS += frames;
			times++;
			timeleft = updateinterval;
			frames = 0;
		}

		float requestTime = 0;
		// Per-frame search budget in milliseconds, computed with integer division: at 60 FPS, 1000
		// / 60 gives 16.
		float allowedTime = 1000 / FPS;

		// Since requestTime starts at 0, at least one queued request is served every frame.
		while (queue.Count > 0 && requestTime < allowedTime)
		{
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			// StartCoroutine runs PathHandler, and through it SinglePath, up to the first yield,
			// so FindPath finishes and its callback fires inside this call and the stopwatch
			// measures the whole search.
			StartCoroutine(PathHandler(queue[0].startPos, queue[0].endPos, queue[0].storeRef));
			queue.RemoveAt(0);
			stopwatch.Stop();

			// ElapsedMilliseconds is whole milliseconds, so a search under 1 ms adds nothing to
			// the budget.
			requestTime += stopwatch.ElapsedMilliseconds;
			overalltimer += stopwatch.ElapsedMilliseconds;
			iterations++;
		}
		DrawMapLines();
	}

	/// <summary>
	/// 创建地图
	/// </summary>
	public virtual Node[,] Create2DMap(SweetPathFinder finder)
	{
		if (finder == null)
		{
			VelroVia.LogDebug.Log("Create2DMap()中传入的finder为空");
			return null;
		}
		// Copies the finder's settings so FindClosestNode and the search methods use the same grid
		// geometry.
		Tilesize = finder.Tilesize;
		TilesizeHalf = Tilesize / 2;
		HeuristicAggression = finder.HeuristicAggression;
		DisallowedLayer = finder.DisallowedLayer;
		MapStartPosition = finder.MapStartPosition;
		MapEndPosition = finder.MapEndPosition;
		MoveDiagonal = finder.MoveDiagonal;
		Parent = finder.Parent;
		MapID = finder.MapID;

		// Corners are given in the local space of Parent, or of the finder's own transform when
		// none is set, and converted to world space here.
		if (Parent == null)
		{
			Parent = finder.transform;
		}
		MapStartPosition = Parent.TransformPoint(MapStartPosition);
		MapEndPosition = Parent.TransformPoint(MapEndPosition);

		float startX = MapStartPosition.x;
		float startY = MapStartPosition.y;

		float endX = MapEndPosition.x;
		float endY = MapEndPosition.y;

		// Cells are laid from the exact start corner, where FindClosestNode counts them from. For
		// example, start -10, end 10 and Tilesize 0.5 give 40 columns.
		int x = (int)((endX - startX) / Tilesize);
		int y = (int)((endY - startY) / Tilesize);

		// localMap keeps only the obstacles found by the physics test; reMap gets the same cells
		// and is then inflated, so the inflation loop reads original obstacles and never spreads
		// from cells it has just blocked.
		Node[,] localMap = new Node[x, y];
		Node[,] reMap = new Node[x, y];
		int size = x * y;
		// The open and closed arrays are indexed by node ID and need one slot per cell; this runs
		// even when a cached grid is returned below.
		SetListsSize(size);

		// A grid already stored for this MapID is reused as it is, skipping the physics test and
		// inflation.
		if (FindPathMaps.ContainsKey(finder.MapID))
		{
			Map = FindPathMaps.TryGet(finder.MapID);
			return Map;
		}

		for (int aY = 0; aY < y; aY++)
		{
			for (int aX = 0; aX < x; aX++)
			{
				// Cell centre in world space: start corner plus index times Tilesize plus half a
				// tile.
				float worldPointX = startX + aX * Tilesize + Tilesize / 2;
				float worldPointY = startY + aY * Tilesize + Tilesize / 2;

				// Row-major ID, unique per cell and below x * y; for example with 40 columns, cell
				// (3, 2) gets 83.
				int id = aY * x + aX;

				// A cell is blocked only when a non-trigger collider on DisallowedLayer covers its
				// centre; triggers do not block.
				Collider2D[] collider2Ds = Physics2D.OverlapPointAll(new Vector3(worldPointX, worldPointY), DisallowedLayer);
				bool walkable = true;
				foreach (var item in collider2Ds)
				{
					if (!item.isTrigger)
					{
						walkable = false;
						break;
					}
				}

				if (walkable)
				{
					localMap[aX, aY] = new Node(aX, aY, worldPointY, id, worldPointX, 0, true, null);
					reMap[aX, aY] = new Node(aX, aY, worldPointY, id, worldPointX, 0, true, null);
				}
				else
				{
					localMap[aX, aY] = new Node(aX, aY, worldPointY, id, worldPointX, 0, false, null);
					reMap[aX, aY] = new Node(aX, aY, worldPointY, id, worldPointX, 0, false, null);
				}
			}
		}

		// Each blocked cell also blocks every cell within IgnoreInternal cells in each direction:
		// 1 turns a single obstacle into a 3 by 3 block, 0 adds nothing.
		int ignoreInternal = finder.IgnoreInternal;

		for (int aY = 0; aY < y; aY++)
		{
			for (int aX = 0; aX < x; aX++)
			{
				if (!localMap[aX, aY].walkable)
				{
					for (int q = aY - ignoreInternal; q < aY + 1 + ignoreInternal; q++)
					{
						for (int t = aX - ignoreInternal; t < aX + 1 + ignoreInternal; t++)
						{
							// Skips cells outside the grid and the blocked cell itself, which
							// reMap already marks as blocked.
							if (q > -1 && q < localMap.GetLength(1) && t > -1 && t < localMap.GetLength(0) && (aY != q || aX != t))
							{
								reMap[t, q].walkable = false;
							}
						}
					}
				}
			}
		}

		// The key is absent here, because a stored MapID returns earlier.
		FindPathMaps.Add(finder.MapID, reMap);
		Map = reMap;
		return reMap;
	}

	public void DisposeAllMap()
	{
		// Replaces the cache only; Map still refers to the current grid, so searches keep working
		// on it.
		FindPathMaps = new Dictionary<int, Node[,]>();
	}

	public void DisposeMap(int id)
	{
		// Removes only the cache entry; Map is left as it is.
		FindPathMaps.Remove(id);
	}

	/// <summary>
	/// 路径转化
	/// </summary>
	/// <param name="path"></param>
	/// <param name="starid"></param>
	/// <param name="mapid"></param>
	/// <returns></returns>
	public string ChangePath(string path, int starid, int mapid)
	{
		path = path.Replace("*", starid.ToString());
		path = path.Replace("#", mapid.ToString());
		return path;
	}
	/// <summary>
	/// 保存寻路图
	/// </summary>
	public void SaveMap(int id)
	{
		// The file name is built from the star currently selected in StarMgr and the MapID field.
		string path = PathManager.FindPathMap.GetFullPath();
		path = ChangePath(path, (int)VelroVia.StarMgr.Instance.CurrentStar.StarName, MapID);
		MapJson data = new MapJson();
		data.x = Map.GetLength(0);
		data.y = Map.GetLength(1);
		// Nodes are written column by column; Load2DMap puts each one back by its own x and y, so
		// the order does not matter.
		for (int i = 0; i < Map.GetLength(0); i++)
		{
			for (int j = 0; j < Map.GetLength(1); j++)
			{
				data.Nodes1.Add(Map[i, j]);
			}
		}
		VelroVia.SaveMgr.SaveJson(path, data);
	}
	/// <summary>
	/// 读取寻路图
	/// </summary>
	public Node[,] Load2DMap(int id)
	{
		Node[,] localMap = null;
		string path = PathManager.FindPathMap.GetFullPath();
		path = ChangePath(path, (int)VelroVia.StarMgr.Instance.CurrentStar.StarName, id);
		// Returns null when the file is absent or cannot be read into a MapJson.
		if (!File.Exists(path)) return null;

		MapJson data = VelroVia.SaveMgr.LoadJson<MapJson>(path);
		if (data == null) return null;
		localMap = new Node[data.x, data.y];
		// Each saved node goes back to its own cell; cells with no saved node stay null.
		foreach (var item in data.Nodes1)
		{
			localMap[item.x, item.y] = item;
		}
		// The loaded grid is returned without being assigned to Map, but the ID-indexed arrays are
		// sized for it.
		SetListsSize(data.x * data.y);
		return localMap;
	}

	/// <summary>
	/// Queues a request for Update; listMethod later receives the path, or an empty list when none
	/// is found.
	/// </summary>
	public void InsertInQueue(Vector3 startPos, Vector3 endPos, Action<List<Vector3>> listMethod)
	{
		QueuePath queuePath = new QueuePath(startPos, endPos, listMethod);
		queue.Add(queuePath);
	}

	/// <summary>
	/// Called whenever a grid is built or loaded, so the ID-indexed arrays match its cell count.
	/// </summary>
	protected void SetListsSize(int size)
	{
		openList = new Node[size];
		closedList = new Node[size];
	}

	/// <summary>
	/// Search state shared by FindPath and its helpers: sortedOpenList is a binary min-heap of (ID,
	/// F) entries, openList and closedList hold nodes by ID with null meaning absent, and each open
	/// node's sortedIndex records its heap position.
	/// </summary>
	private List<NodeSearch> sortedOpenList = new List<NodeSearch>();
	private Node[] openList;
	private Node[] closedList;

	/// <summary>
	/// Set by each FindPath call and read by the heuristic and neighbour checks, so one search at a
	/// time uses them.
	/// </summary>
	private Node startNode;
	private Node endNode;
	private Node currentNode;

	/// <summary>
	/// Counts the rings FindEndNode has tried; the loop there compares it against 10 / Tilesize.
	/// </summary>
	private int maxSearchRounds;
	private List<Node> candidates = new List<Node>();
	private List<float> distances = new List<float>();
	private Vector2 candidatePos = Vector2.zero;
	/// <summary>
	/// Half-width of the square FindClosestNode searches around a blocked cell: 2 gives 5 by 5
	/// cells.
	/// </summary>
	private int range = 2;

	private IEnumerator PathHandler(Vector3 startPos, Vector3 endPos, Action<List<Vector3>> listMethod)
	{
		yield return StartCoroutine(SinglePath(startPos, endPos, listMethod));
	}

	//performance vars
	private float overalltimer = 0;
	private int iterations = 0;

	//search the path
	private IEnumerator SinglePath(Vector3 startPos, Vector3 endPos, Action<List<Vector3>> listMethod)
	{
		// The search itself is synchronous; the yield only ends the coroutine on the next frame.
		FindPath(startPos, endPos, listMethod);
		yield return null;
	}

	/// <summary>
	/// Runs one A* search and always reports through listMethod, with an empty list when the start
	/// has no walkable cell nearby, no end cell is found, or the open list runs out.
	/// </summary>
	public void FindPath(Vector3 startPos, Vector3 endPos, Action<List<Vector3>> listMethod)
	{
		List<Vector3> finalPath = new List<Vector3>();
		// True when the end position snapped straight to a cell; only then is the exact end
		// position appended to the path.
		bool endAdded = true;

		SetStartAndEndNode(startPos, endPos);

		if (startNode != null)
		{
			//if endnode wasn't found the first time, search one now
			if (endNode == null)
			{
				endAdded = false;
				// Searches square rings around the end cell for a walkable cell, since
				// FindClosestNode only looks two cells out.
				FindEndNode(endPos);

				if (endNode == null)
				{
					maxSearchRounds = 0;
					listMethod(new List<Vector3>());
					return;
				}
			}

			//prepare
			Array.Clear(openList, 0, openList.Length);
			// Nodes left from the previous search would otherwise count as open or closed.
			Array.Clear(closedList, 0, openList.Length);

			if (sortedOpenList.Count > 0)
			{
				sortedOpenList.Clear();
			}

			//prep here
			openList[startNode.ID] = startNode;
			// The heap entry holds its own copy of F; BHSortNode updates it when a node's F falls.
			BHInsertNode(new NodeSearch(startNode.ID, startNode.F));

			bool targetNodeReached = false;
			while (!targetNodeReached)
			{
				if (sortedOpenList.Count == 0)
				{
					print("Empty Openlist, closedList");
					listMethod(new List<Vector3>());
					return;
				}
				else
				{
					// Pops the open node with the lowest F and moves it to the closed array before
					// the end test.
					int lowestF = BHGetLowest();
					currentNode = openList[lowestF];

					closedList[currentNode.ID] = currentNode;
					openList[lowestF] = null;

					// The search stops when the end cell is popped, not when it is first added.
					if (currentNode.ID == endNode.ID)
					{
						targetNodeReached = true;
					}
					else
					{
						if (MoveDiagonal)
						{
							NeighbourCheck();
						}
						else
						{
							NonDiagonalNeighborCheck();
						}
					}
				}
			}

			// Walks parent links back from the end cell; the start node has no parent, so its cell
			// centre is left out and the exact start position is added instead.
			while (currentNode.parent != null)
			{
				finalPath.Add(new Vector3(currentNode.xCoord, currentNode.yCoord, currentNode.zCoord));
				currentNode = currentNode.parent;
			}
			finalPath.Add(startPos);
			finalPath.Reverse();
			if (endAdded)
			{
				finalPath.Add(endPos);
			}

			//cleanup
			if (finalPath.Count > 2 && endAdded)
			{
				// Drops the end cell centre when the exact end lies nearer the point before it;
				// for example points (0,0), (1,0) and end (0.4,0) give 0.4 < 1, so (1,0) is
				// removed.
				if (Vector3.Distance(finalPath[finalPath.Count - 1], finalPath[finalPath.Count - 3]) < Vector3.Distance(finalPath[finalPath.Count - 3], finalPath[finalPath.Count - 2]))
				{
					finalPath.RemoveAt(finalPath.Count - 2);
				}

				if (Vector3.Distance(finalPath[1], startPos) < Vector3.Distance(finalPath[0], finalPath[1]))
				{
					finalPath.RemoveAt(0);
				}
			}
			// Reset so the next FindEndNode call counts rings from zero.
			maxSearchRounds = 0;
			listMethod(finalPath);
		}
		else
		{
			maxSearchRounds = 0;
			listMethod(new List<Vector3>());
		}
	}

	//set both start and end nodes
	private void SetStartAndEndNode(Vector3 start, Vector3 end)
	{
		// Either may be null when no walkable cell lies within range of the snapped cell.
		startNode = FindClosestNode(start);
		endNode = FindClosestNode(end);
	}

	//find the closest node to a position
	private Node FindClosestNode(Vector3 pos)
	{
		// Both branches compute floor((pos - start) / Tilesize); for example start -10, Tilesize
		// 0.5 and pos 1.3 give floor(22.6) = 22.
		int xp = MapStartPosition.x < 0 ? Mathf.FloorToInt((pos.x + Mathf.Abs(MapStartPosition.x)) / Tilesize) : Mathf.FloorToInt((pos.x - MapStartPosition.x) / Tilesize);
		int zp = MapStartPosition.y < 0 ? Mathf.FloorToInt((pos.y + Mathf.Abs(MapStartPosition.y)) / Tilesize) : Mathf.FloorToInt((pos.y - MapStartPosition.y) / Tilesize);

		Node checkNode = null;

		// Positions outside the grid snap to the nearest edge cell.
		xp = Mathf.Clamp(xp, 0, Map.GetLength(0) - 1);
		zp = Mathf.Clamp(zp, 0, Map.GetLength(1) - 1);

		checkNode = Map[xp, zp];

		if (checkNode.walkable)
		{
			// Returns a fresh node without parent, so search data never lands on the stored grid.
			return new Node(xp, zp, checkNode.yCoord, checkNode.ID, checkNode.xCoord, checkNode.zCoord, checkNode.walkable, null);
		}
		else
		{
			candidates.Clear();
			distances.Clear();

			// Collects walkable cells in the surrounding 5 by 5 square and keeps the one whose
			// centre is nearest pos in x and y; on a tie the first found, lowest row then column,
			// wins.
			for (int j = zp - range; j < zp + range + 1; j++)
			{
				for (int i = xp - range; i < xp + range + 1; i++)
				{
					if (j > -1 && j < Map.GetLength(1) && i > -1 && i < Map.GetLength(0) && Map[i, j].walkable)
					{
						Node checkCandidate = new Node(i, j, Map[i, j].yCoord, Map[i, j].ID, Map[i, j].xCoord, Map[i, j].zCoord, Map[i, j].walkable, null);
						candidates.Add(checkCandidate);
						candidatePos.x = checkCandidate.xCoord;
						candidatePos.y = checkCandidate.yCoord;
						distances.Add(Vector2.Distance(pos, candidatePos));
					}
				}
			}
			if (candidates.Count > 0)
			{
				float bestDistance = distances[0];
				int bestId = 0;
				for (int i = 0; i < distances.Count; i++)
				{
					if (distances[i] < bestDistance)
					{
						bestDistance = distances[i];
						bestId = i;
					}
				}
				return candidates[bestId];
			}
			else
			{
				return null;
			}
		}
	}

	//special method to find an end node. Prepares for a new search
	private void FindEndNode(Vector3 pos)
	{
		// Same snapping and clamping as FindClosestNode.
		int xp = MapStartPosition.x < 0 ? Mathf.FloorToInt((pos.x + Mathf.Abs(MapStartPosition.x)) / Tilesize) : Mathf.FloorToInt((pos.x - MapStartPosition.x) / Tilesize);
		int zp = MapStartPosition.y < 0 ? Mathf.FloorToInt((pos.y + Mathf.Abs(MapStartPosition.y)) / Tilesize) : Mathf.FloorToInt((pos.y - MapStartPosition.y) / Tilesize);
		xp = Mathf.Clamp(xp, 0, Map.GetLength(0) - 1);
		zp = Mathf.Clamp(zp, 0, Map.GetLength(1) - 1);
		Node initNode = Map[xp, zp];
		List<Node> candidateList = new List<Node>();
		int ringRadius = 1;

		// Widens the ring by one cell per round until a walkable cell appears or the round count
		// reaches 10 / Tilesize; with Tilesize 0.5 that allows 20 rounds.
		while (candidateList.Count < 1 && maxSearchRounds < 10f / Tilesize)
		{
			candidateList = EndNodeNeighbourCheck(xp, zp, ringRadius);
			ringRadius++;
			maxSearchRounds++;
		}

		// Picks the ring cell with the lowest heuristic to the snapped cell, keeping the first on
		// ties; endNode stays null if no ring had one.
		if (candidateList.Count > 0)
		{
			int bestH = 99999999;
			Node bestNode = null;
			foreach (Node item in candidateList)
			{
				int h = GetHeuristics(initNode, item);
				if (h < bestH)
				{
					bestH = h;
					bestNode = item;
				}
			}
			endNode = new Node(bestNode.x, bestNode.y, bestNode.yCoord, bestNode.ID, bestNode.xCoord, bestNode.zCoord, bestNode.walkable, null);
		}
	}

	/// <summary>
	/// Returns walkable stored nodes, not copies, on the square ring at distance r around (x, z);
	/// the empty branch skips the inner square, so r = 1 yields up to 8 cells and r = 2 up to 16.
	/// </summary>
	private List<Node> EndNodeNeighbourCheck(int x, int z, int r)
	{
		List<Node> candidateList = new List<Node>();

		for (int j = z - r; j < z + r + 1; j++)
		{
			for (int i = x - r; i < x + r + 1; i++)
			{
				if (j > -1 && i > -1 && i < Map.GetLength(0) && j < Map.GetLength(1))
				{
					if (j >= z - r + 1 && j <= z + r - 1 && i >= x - r + 1 && i <= x + r - 1)
					{
					}
					else if (Map[i, j].walkable)
					{
						candidateList.Add(Map[i, j]);
					}
				}
			}
		}
		return candidateList;
	}

	//find neighbours
	private void NeighbourCheck()
	{
		int curNodeXIndex = currentNode.x;
		int curNodeYIndex = currentNode.y;

		// Visits the eight cells around currentNode, skipping any outside the grid, blocked or
		// already closed.
		for (int j = curNodeYIndex - 1; j < curNodeYIndex + 2; j++)
		{
			for (int i = curNodeXIndex - 1; i < curNodeXIndex + 2; i++)
			{
				if (j > -1 && j < Map.GetLength(1) && i > -1 && i < Map.GetLength(0))
				{
					//avoid the tile itself and allow only walkable tiles
					if (!(j == curNodeYIndex && i == curNodeXIndex))
					{
						if (Map[i, j].walkable && !OnClosedList(Map[i, j].ID))
						{
							if (!OnOpenList(Map[i, j].ID))
							{
								// A newly opened node is a copy of the grid cell with currentNode
								// as parent; G adds 10 for a straight step or 14 for a diagonal
								// one.
								Node node = new Node(Map[i, j].x, Map[i, j].y, Map[i, j].yCoord, Map[i, j].ID, Map[i, j].xCoord, Map[i, j].zCoord, Map[i, j].walkable, currentNode);

								// For example with HeuristicAggression 0, a cell at (2, 3) and end
								// at (5, 7) gets H = 3 * 10 + 4 * 10 = 70.
								node.H = GetHeuristics(Map[i, j].x, Map[i, j].y);
								node.G = GetMovementCost(curNodeXIndex, curNodeYIndex, i, j) + currentNode.G;
								node.F = node.H + node.G;

								openList[node.ID] = node;

								BHInsertNode(new NodeSearch(node.ID, node.F));
							}
							else
							{
								Node n = GetNodeFromOpenList(Map[i, j].ID);
								// Already open: if reaching it through currentNode costs less, it
								// is reparented and its lowered F moves up the heap.
								if (currentNode.G + GetMovementCost(curNodeXIndex, curNodeYIndex, i, j) < openList[Map[i, j].ID].G)
								{
									n.parent = currentNode;
									n.G = currentNode.G + GetMovementCost(curNodeXIndex, curNodeYIndex, i, j);
									n.F = n.G + n.H;

									BHSortNode(n.ID, n.F);
								}
							}
						}
					}
				}
			}
		}
	}

	//find neighbours without diagonal movement
	private void NonDiagonalNeighborCheck()
	{
		int curNodeXIndex = currentNode.x;
		int curNodeYIndex = currentNode.y;

		for (int j = curNodeYIndex - 1; j < curNodeYIndex + 2; j++)
		{
			for (int i = curNodeXIndex - 1; i < curNodeXIndex + 2; i++)
			{
				if (j > -1 && j < Map.GetLength(1) && i > -1 && i < Map.GetLength(0))
				{
					//avoid the tile itself and allow only walkable tiles
					if (!(j == curNodeYIndex && i == curNodeXIndex))
					{
						// Cost 14 marks a diagonal, so only the four straight neighbours pass.
						if (GetMovementCost(curNodeXIndex, curNodeYIndex, i, j) < 14 && Map[i, j].walkable && !OnClosedList(Map[i, j].ID))
						{
							if (!OnOpenList(Map[i, j].ID))
							{
								Node node = new Node(Map[i, j].x, Map[i, j].y, Map[i, j].yCoord, Map[i, j].ID, Map[i, j].xCoord, Map[i, j].zCoord, Map[i, j].walkable, currentNode);

								node.H = GetHeuristics(Map[i, j].x, Map[i, j].y);
								node.G = GetMovementCost(curNodeXIndex, curNodeYIndex, i, j) + currentNode.G;
								node.F = node.H + node.G;

								openList[node.ID] = node;
								BHInsertNode(new NodeSearch(node.ID, node.F));
							}
							else
							{
								Node n = GetNodeFromOpenList(Map[i, j].ID);
								if (currentNode.G + GetMovementCost(curNodeXIndex, curNodeYIndex, i, j) < openList[Map[i, j].ID].G)
								{
									n.parent = currentNode;
									n.G = currentNode.G + GetMovementCost(curNodeXIndex, curNodeYIndex, i, j);
									n.F = n.G + n.H;

									BHSortNode(n.ID, n.F);
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Sets F on every heap entry with this ID without reordering the heap.
	/// </summary>
	private void ChangeFValue(int id, int F)
	{
		foreach (NodeSearch item in sortedOpenList)
		{
			if (item.ID == id)
			{
				item.F = F;
			}
		}
	}

	//check the openlist for node and return t/f
	private bool OnOpenList(int id)
	{
		// A null slot at the ID means the node is not on the list.
		return openList[id] != null;
	}

	//check the closedlist for node and return t/f
	private bool OnClosedList(int id)
	{
		return closedList[id] != null;
	}

	//find the heuristic value to be used for sorting
	private int GetHeuristics(int x, int y)
	{
		// Negative aggression counts as 0; each unit adds 10 per cell, so aggression 1 weighs each
		// cell of Manhattan distance at 20 instead of 10.
		int tempHeuristicAggression = HeuristicAggression < 0 ? 0 : HeuristicAggression;
		return (Mathf.Abs(x - endNode.x) * (10 + (10 * tempHeuristicAggression))) + (Mathf.Abs(y - endNode.y) * (10 + (10 * tempHeuristicAggression)));
	}

	//find the heuristic value between two nodes
	private int GetHeuristics(Node a, Node b)
	{
		int tempHeuristicAggression = HeuristicAggression < 0 ? 0 : HeuristicAggression;
		return (Mathf.Abs(a.x - b.x) * (10 + (10 * tempHeuristicAggression))) + (Mathf.Abs(a.y - b.y) * (10 + (10 * tempHeuristicAggression)));
	}

	//distance between two nodes
	private int GetMovementCost(int x, int y, int j, int i)
	{
		// 14 when both coordinates change, a diagonal step of about 10 times the square root of 2;
		// otherwise 10.
		if (x != j && y != i)
			return 14;
		else
			return 10;
	}

	//After checking if node actually exists in openlist, retrieve the node
	private Node GetNodeFromOpenList(int id)
	{
		return openList[id] != null ? openList[id] : null;
	}

	//Insert a node in correct order to the sorted list, based on the F values in binary heap.
	private void BHInsertNode(NodeSearch ns)
	{
		// The node must already sit in openList under its ID, since its sortedIndex is written
		// there. The entry is appended and sifts up while its F is strictly lower than its
		// parent's at (i - 1) / 2, for example 5 or 6 to 2; equal F values stay put.
		if (sortedOpenList.Count == 0)
		{
			sortedOpenList.Add(ns);
			openList[ns.ID].sortedIndex = 0;
		}
		else
		{
			sortedOpenList.Add(ns);

			bool swap = true;
			int currentIndex = sortedOpenList.Count - 1;
			openList[ns.ID].sortedIndex = currentIndex;

			while (swap)
			{
				int parentIndex = Mathf.FloorToInt((currentIndex - 1) / 2);

				if (currentIndex == 0)
				{
					swap = false;
					openList[sortedOpenList[currentIndex].ID].sortedIndex = 0;
				}
				else
				{
					if (sortedOpenList[currentIndex].F < sortedOpenList[parentIndex].F)
					{
						NodeSearch temp = sortedOpenList[parentIndex];
						sortedOpenList[parentIndex] = sortedOpenList[currentIndex];
						sortedOpenList[currentIndex] = temp;

						openList[sortedOpenList[currentIndex].ID].sortedIndex = currentIndex;
						openList[sortedOpenList[parentIndex].ID].sortedIndex = parentIndex;

						currentIndex = parentIndex;
					}
					else
					{
						swap = false;
					}
				}
			}
		}
	}

	//after a node has been sorted we will need to sort the list again
	private void BHSortNode(int id, int F)
	{
		bool swap = true;
		// Finds the node's heap position through sortedIndex and sifts it up; only a lowered F is
		// handled, which is the only change the neighbour checks make.
		int currentIndex = openList[id].sortedIndex;
		sortedOpenList[currentIndex].F = F;

		while (swap)
		{
			int parentIndex = Mathf.FloorToInt((currentIndex - 1) / 2);

			if (currentIndex == 0)
			{
				swap = false;
				openList[sortedOpenList[currentIndex].ID].sortedIndex = 0;
			}
			else
			{
				if (sortedOpenList[currentIndex].F < sortedOpenList[parentIndex].F)
				{
					NodeSearch temp = sortedOpenList[parentIndex];
					sortedOpenList[parentIndex] = sortedOpenList[currentIndex];
					sortedOpenList[currentIndex] = temp;

					openList[sortedOpenList[currentIndex].ID].sortedIndex = currentIndex;
					openList[sortedOpenList[parentIndex].ID].sortedIndex = parentIndex;

					currentIndex = parentIndex;
				}
				else
				{
					swap = false;
				}
			}
		}
	}

	//pick the node with the lowest F value
	private int BHGetLowest()
	{
		// Removes and returns the root ID; with more entries, the last one moves to the root and
		// sinks, swapping with the smaller child at 2i + 1 or 2i + 2 (left on ties) while that
		// child's F is lower. FindPath checks the count first, so -1 is not returned to it.
		if (sortedOpenList.Count == 1)
		{
			int id = sortedOpenList[0].ID;
			sortedOpenList.RemoveAt(0);
			return id;
		}
		else if (sortedOpenList.Count > 1)
		{
			int id = sortedOpenList[0].ID;
			sortedOpenList[0] = sortedOpenList[sortedOpenList.Count - 1];
			sortedOpenList.RemoveAt(sortedOpenList.Count - 1);

			openList[sortedOpenList[0].ID].sortedIndex = 0;

			int lowest = 0;
			bool swap = true;
			while (swap)
			{
				int leftChild = (lowest * 2) + 1;
				int rightChild = (lowest * 2) + 2;

				int swapCandidate = -1;

				if (leftChild < sortedOpenList.Count)
				{
					swapCandidate = leftChild;
				}
				else
				{
					break;
				}

				if (rightChild < sortedOpenList.Count)
				{
					if (sortedOpenList[rightChild].F < sortedOpenList[leftChild].F)
					{
						swapCandidate = rightChild;
					}
				}

				if (sortedOpenList[lowest].F > sortedOpenList[swapCandidate].F)
				{
					NodeSearch temp = sortedOpenList[lowest];
					sortedOpenList[lowest] = sortedOpenList[swapCandidate];
					sortedOpenList[swapCandidate] = temp;

					openList[sortedOpenList[lowest].ID].sortedIndex = lowest;
					openList[sortedOpenList[swapCandidate].ID].sortedIndex = swapCandidate;

					lowest = swapCandidate;
				}
				else
				{
					break;
				}
			}
			return id;
		}
		else
		{
			return -1;
		}
	}

	private void OnDrawGizmosSelected()
	{
	}

	/// <summary>
	/// 画出寻路范围
	/// </summary>
	private void DrawMapLines()
	{
		if (DrawMapInEditor && Map != null)
		{
			for (int y = 0; y < Map.GetLength(1); y++)
			{
				for (int x = 0; x < Map.GetLength(0); x++)
				{
					for (int j = y - 1; j < y + 2; j++)
					{
						for (int i = x - 1; i < x + 2; i++)
						{
							if (j > -1 && i > -1 && i < Map.GetLength(0) && j < Map.GetLength(1))
							{
								if (Map[i, j].walkable)
								{
									Vector3 pointOne = new Vector3(Map[x, y].xCoord, Map[x, y].yCoord, Map[x, y].zCoord - 0.1f);
									Vector3 pointTwo = new Vector3(Map[i, j].xCoord, Map[i, j].yCoord, Map[i, j].zCoord - 0.1f);
									UnityEngine.Debug.DrawLine(pointOne, pointTwo, Color.green);
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Blocks the cells under the given points in Map, which is also the cached grid, and passes
	/// their grid coordinates to listMethod for DynamicRedoMapEdit.
	/// </summary>
	public void DynamicMapEdit(List<Vector3> checkList, Action<List<Vector2>> listMethod)
	{
		listMethod(DynamicFindClosestNodes(checkList));
	}

	public void DynamicRedoMapEdit(List<Vector2> ids)
	{
		foreach (var item in ids)
		{
			// Only cells that were walkable when blocked get recorded, so reopening them leaves
			// original obstacles blocked.
			Map[(int)item.x, (int)item.y].walkable = true;
		}
	}

	private List<Vector2> DynamicFindClosestNodes(List<Vector3> vList)
	{
		List<Vector2> retList = new List<Vector2>();
		foreach (var vector in vList)
		{
			int xp = MapStartPosition.x < 0 ? Mathf.FloorToInt((vector.x + Mathf.Abs(MapStartPosition.x)) / Tilesize) : Mathf.FloorToInt((vector.x - MapStartPosition.x) / Tilesize);
			int zp = MapStartPosition.y < 0 ? Mathf.FloorToInt((vector.y + Mathf.Abs(MapStartPosition.y)) / Tilesize) : Mathf.FloorToInt((vector.y - MapStartPosition.y) / Tilesize);
			// Unlike FindClosestNode, points outside the grid are skipped rather than clamped, and
			// cells already blocked are not recorded.
			if (xp >= 0 && xp < Map.GetLength(0) && zp >= 0 && zp < Map.GetLength(1) && Map[xp, zp].walkable)
			{
				Map[xp, zp].walkable = false;
				retList.Add(new Vector2(xp, zp));
			}
		}
		return retList;
	}
}

//assistant classes
public class NodeSearch
{
	/// <summary>
	/// Heap entry pairing a node ID with the F it is ordered by.
	/// </summary>
	public int ID;
	public int F;
	public int sortedIndex;

	public NodeSearch(int id, int f)
	{
		ID = id;
		F = f;
	}
}

/// <summary>
/// Request held in the queue until Update serves it; storeRef receives the path.
/// </summary>
public class QueuePath
{
	public Vector3 startPos;
	public Vector3 endPos;
	public Action<List<Vector3>> storeRef;

	public QueuePath(Vector3 startP, Vector3 endP, Action<List<Vector3>> lmethod)
	{
		startPos = startP;
		endPos = endP;
		storeRef = lmethod;
	}
}
