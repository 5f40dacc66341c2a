/*
 * Finds a route across a grid of tiles with A* search and returns it as an array of points.
 * FindPath sets the shared `end` and `diagonal` fields, empties and reuses the open and closed
 * lists, and seeds the open list with the start node. It then calls Traverse repeatedly. Each
 * Traverse call takes the cheapest open node, stops on the end, or else closes that node and
 * expands its neighbours through AddTile. Every step costs 10, and the heuristic is 10 times the
 * Manhattan distance. Once the end is reached, the parent links are walked back and reversed into
 * the result.
 */
using System.Collections;
using UnityEngine;

public class PathFinder {
	
	private class Node {
		public Node parent;
		public PointStruct position;
		
		/// <summary>
		/// F is the value the search ranks nodes by: G, the cost from the start along the parent
		/// chain, plus H, the estimate to the end.
		/// </summary>
		public int F;
		public int G;
		public int H;

		public Node(Node parent, PointStruct position, int G, int H) {
			this.parent = parent;
			this.position = position;
			F = G + H;
			this.G = G;
			this.H = H;
		}
	}

	private Tile[,] map;
	private ArrayList openList;
	private ArrayList closedList;

	private PointStruct end;
	private Node target;
	private bool pathFound;
	private bool diagonal;

	public PathFinder(Tile[,] map) {
		this.map = map;
		openList = new ArrayList();
		closedList = new ArrayList();
	}

	/// <summary>
	/// Searches only the open list, scanning it linearly, and returns the first node at that
	/// position or null.
	/// </summary>
	private Node FindNodeAt(PointStruct pos) {
		foreach (Node node in openList) {
			if (node.position == pos) {
				return node;
			}
		}

		return null;
	}

	private bool IsAlreadyClosed(PointStruct p) {
		foreach (Node node in closedList) {
			if (node.position == p) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// The offset is added to the node's position, and cells outside the map bounds are dropped
	/// before any lookup.
	/// </summary>
	private void AddTile(Node node, int x, int y) {
		PointStruct p = new PointStruct(node.position.x + x, node.position.y + y);

		if (p.x < 0 || p.y < 0 || p.x > map.GetUpperBound(0) || p.y > map.GetUpperBound(1)) {
			return;
		}

		// Worked example with p = (2,3) and end = (5,1): 10 * (3 + 2) = 50.
		int H = 10 * (Mathf.Abs(p.x - end.x) + Mathf.Abs(p.y - end.y));
		// A node that is already open is only relinked when the route through it is cheaper; its
		// walkability is not checked again. Closed nodes are never reopened.
		Node onNode = FindNodeAt(p);
		if (onNode != null) {
			// A cheaper route relinks the parent and takes over its cost.
			if (node.G + 10 < onNode.G) {
				onNode.parent = node;
				onNode.G = node.G + 10;
				onNode.F = onNode.G + onNode.H;
			}
		}
		else if (map[p.x, p.y] != null) {
			if (map[p.x, p.y].walkable || p == end) {
				if (!IsAlreadyClosed(p)) {
					openList.Add(new Node(node, p, node.G + 10, H));
				}
			}
		}
	}

	/// <summary>
	/// Diagonal steps also cost 10, the same as orthogonal steps.
	/// </summary>
	private void AddNeighbours(Node node) {
		AddTile(node, 0, 1);
		AddTile(node, 0, -1);
		AddTile(node, 1, 0);
		AddTile(node, -1, 0);

		if (diagonal) {
			AddTile(node, 1, 1);
			AddTile(node, 1, -1);
			AddTile(node, -1, 1);
			AddTile(node, -1, -1);
		}
	}

	private void MoveToClosed(Node node) {
		openList.Remove(node);
		closedList.Add(node);
	}

	/// <summary>
	/// The strict `&lt;` keeps the earliest-added node when several have the same F, so neighbour
	/// order decides ties. An empty open list returns null, and that ends the search.
	/// </summary>
	private Node FindNextNode() {
		Node best = null;

		foreach (Node node in openList) {
			if (best == null) {
				best = node;
			} else if (node.F < best.F) {
				best = node;
			}
		}

		return best;
	}

	public Point[] FindPath(Point start, Point end) 
	{
		return FindPath(start, end, false);
	}
	
	/// <summary>
	/// Returns null when either point is null, when no path exists, or when the iteration cap stops
	/// the search first.
	/// </summary>
	public Point[] FindPath(Point startP, Point endP, bool diagonal) {
		if (startP == null) {
			return null;
		}
		
		if (endP == null) {
			return null;
		}
		
		Point[] result = null;
		var start = new PointStruct(startP.x, startP.y);
		var end = new PointStruct(endP.x, endP.y);
		
		this.diagonal = diagonal;
		this.end = end;

		// The lists persist on the instance, so results from a previous call must be cleared here.
		openList.Clear();
		closedList.Clear();
		int h = 10 * (Mathf.Abs(start.x - end.x) + Mathf.Abs(start.y - end.y));
		Node startNode = new Node(null, start, 0, h);

		if (openList == null) {
			Debug.LogError("Open list is null!");
			return null;
		}
		
		if (startNode == null) {
			Debug.LogError("Start node is null!");
			return null;
		}

		openList.Add(startNode);

		int iterations = 0;
		pathFound = false;
		// Traverse runs before the counter check, so it is called at most 1001 times. If the end
		// has not been reached by then, pathFound stays false.
		while (Traverse() && iterations++ < 1000) {
			if (iterations == 1000) {
				Debug.Log("lol");
			}
		}

		// rev runs from the end back to the start. With start (0,0) and end (0,2), rev is
		// [(0,2),(0,1),(0,0)] and the result is [(0,0),(0,1),(0,2)]. When start equals end, the
		// result holds one point.
		if (pathFound) {
			ArrayList rev = new ArrayList();

			Node currentNode = target;
			rev.Add(currentNode);

			while ((currentNode = currentNode.parent) != null) {
				rev.Add(currentNode);
			}

			result = new Point[rev.Count];

			for (int i = 0; i < result.Length; i++) {
				PointStruct newPoint = ((Node)rev[result.Length - i - 1]).position;
				result[i] = new Point(newPoint.x, newPoint.y);
			}
		}

		return result;
	}

	/// <summary>
	/// Depends on FindPath having already set `end` and seeded the open list. It returns false both
	/// on success and on a dead end, and pathFound tells the two apart. The goal test happens when
	/// a node is selected, not when it is added.
	/// </summary>
	public bool Traverse() {
		Node node = FindNextNode();

		// Could not find a next node, exit the method.
		if (node == null) {
			return false;
		}

		if (node.position == end) {

			// Target reached, set a result and exit the method.
			target = node;
			pathFound = true;

			return false;
		}

		MoveToClosed(node);
		AddNeighbours(node);
		return true;
	}
}
