using UnityEngine;

public class Tilemap : MonoBehaviour {
	
	public class EditorSettings {
		public string lastUsedTileSet;
		public float tileLevel;
	}
	
	public string lastUsedTileSet;
	
	[SerializeField]
	private EditorSettings _editorSettings;
	public EditorSettings editorSettings {
		get {
			if (_editorSettings == null) {
				_editorSettings = new EditorSettings();
			}
			return _editorSettings;
		}
	}
	
	public int tileSize = 1;
	
	public GameObject[] tileObjects;
	
	/// <summary>
	/// Flag values are powers of two, so they can be combined as bit masks.
	/// </summary>
	public const int DOOR = 1;
	public const int USED_ENTITY = 2;
	public const int CHEST = 4;
	
	public const int EVENT_DISPOSED = 64;
	
	
	// Private

	private Tile[,] tiles;
	
	private int width;
	private int height;
	
	private static Tilemap _instance;
	
	// Getter for the tilemap for other scripts to use.
	public static Tilemap instance {
		get { return _instance; }
	}
	
	private int minX;
	private int minY;
	
	// Materials

	public Material[] tileMaterials;
	
	public Material GetMaterial(string materialName) {
		if (tileMaterials != null) {
			foreach (var mat in tileMaterials) {
				if (mat.name == materialName) {
					return mat;
				}
			}
		}
		return null;
	}
	
	// Check to see if the tile at a given position is visually clear.
	public bool IsLOS(Vector2 start, Vector2 end) {
		// Walks from start toward end in half-tile steps and fails on the first tile that cannot
		// be seen through.
		var direction = (end - start);
		direction = direction.normalized;
		
		// Ends only when the rounded position equals end exactly, so end should hold whole-tile
		// values.
		while (Mathf.Round(start.x) != end.x || Mathf.Round(start.y) != end.y) {
			start += direction * 0.5f;
			
			var tile = GetTileAt(start);
			if (tile != null && !tile.seeThrough) {
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Counts single-tile steps along the larger axis; returns -1 when a tile blocks shooting, or
	/// sight when compareShoot is false.
	/// </summary>
	public int DistanceBetween(Vector2 start, Vector2 end, bool compareShoot) {
		var pos = start;
		var distance = 0;
		// Exact equality works because each step moves by whole units from a whole-number start.
		while (pos != end) {
			var direction = (end - pos);
			direction = direction.normalized;
			
			if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y)) {
				pos.x += direction.x > 0 ? 1 : -1;
			} else {
				pos.y += direction.y > 0 ? 1 : -1;
			}
			
			Tile tile = GetTileAt(pos);
			
			if (tile != null) {
				if (compareShoot && !tile.shootThrough) {
					return -1;
				}
				if (!compareShoot && !tile.seeThrough) {
					return -1;
				}
			}
			
			distance++;
		}
		
		return distance;
	}
	
	public bool IsShootThrough(Vector2 position) {
		var t = GetTileAt(position);
		// Positions with no tile count as shoot-through.
		return t == null || t.shootThrough;
	}
	
	/// <summary>
	/// Tiles are the transform's children; x and y come from rounded world x and z.
	/// </summary>
	private void GenerateMap() {
		// Assign correct x,y positions
		// Min starts at 0, so the origin always lies inside the grid even if every tile is offset
		// from it.
		minX = 0;
		minY = 0;
		int maxX = 0;
		int maxY = 0;
		foreach (Transform child in transform) {
			var t = (Tile)child.GetComponent(typeof(Tile));
			if (t != null) {
				t.SetPosition((int)Mathf.Round(child.position.x), (int)Mathf.Round(child.position.z));
				if (t.x < minX) minX = t.x;
				if (t.y < minY) minY = t.y;
				
				if (t.x > maxX) maxX = t.x;
				if (t.y > maxY) maxY = t.y;
			}
		}
		width = maxX - minX + 1;
		height = maxY - minY + 1;
		// Cells with no tile stay null, and those positions count as unwalkable.
		tiles = new Tile[width,height];
		
		foreach (Transform child in transform) {
			var t = (Tile)child.GetComponent(typeof(Tile));
			if (t != null) {
				// Shifted so the minimum is 0; with minX = -3, a tile at x = -1 goes to column 2.
				int newX = t.x - minX;
				int newY = t.y - minY;
				
				t.SetPosition(newX, newY);
				tiles[newX, newY] = t;
			}
		}
	}
	
	// Check to see if the tile at a given position is passable.
	public bool IsWalkable(Vector2 pos) {
		if (GetTileAt(pos) == null) {
			return false;
		}
		
		return GetTileAt(pos).walkable;
	}
	
	// Called when the game is started.
	protected void Awake() {
		_instance = this;
		GenerateMap();
	}
	
	public Vector2 GetWorldToMapPosition(Vector3 pos) {
		// Applies the same offset GenerateMap used, so world and grid coordinates line up.
		float x = Mathf.Round(pos.x) - minX;
		float y = Mathf.Round(pos.z) - minY;
		
		return new Vector2(x, y);
	}
	
	public Vector3 GetWorldPosition(Vector2 pos) {
		if (GetTileAt(pos) != null) {
			return GetTileAt(pos).transform.position;
		}

		// With no tile there, the grid position is turned back into world space with the min offset.
		return new Vector3(pos.x + minX, 0, pos.y + minY);
	}
	
	public Tile GetTileAt(Vector2 pos) {
		// Rounds to the nearest cell; out-of-range positions and positions before map generation
		// give null.
		int tileX = Mathf.RoundToInt(pos.x);
		int tileY = Mathf.RoundToInt(pos.y);
		if (tiles == null || tileX < 0 || tileY < 0 || tileX >= width || tileY >= height) {
			return null;
		} else {
			return tiles[tileX, tileY];
		}
	}
	
	// Check if the tilemap has a walkable position around 'pos',
	// and if so, assigns that to the result and returns true.
	public bool FindAdjacentPosition(Vector2 pos, Vector2 orig, out Vector2 result) {
		// Check the surrounding area - the closest tile to the original position is set as result
		// Returns false if there is no walkable space around the spot the player clicked
		float tempDistance = float.MaxValue;
		bool found = false;
		result = Vector2.zero;
		
		// Checks the 3x3 block including pos itself, keeping the walkable cell closest to orig; on
		// ties the first found wins.
		for (int x = -1; x < 2; ++x)
			for (int y = -1; y < 2; ++y) {
				Vector2 tempPosition = pos + new Vector2(x, y);
				if (IsWalkable(tempPosition) && Vector2.Distance(tempPosition, orig) < tempDistance) {
					tempDistance = Vector2.Distance(tempPosition, orig);
					result = tempPosition;
					found = true;
				}
			}
		
		return found;
	}
	
	public int Width {
		get { return width; }
	}
	
	public int Height {
		get { return height; }
	}
	
	/// <summary>
	/// Keeps the overlapping region and drops cells outside the new size; new cells are null.
	/// </summary>
	public void Resize(int width, int height) {
		Tile[,] newTiles = new Tile[width,height];
		for (int i = 0; i < (width < this.width ? width : this.width); ++i)
			for (int j = 0; j < (height < this.height ? height : this.height); ++j)
				newTiles[i,j] = tiles[i,j];
		tiles = newTiles;
		this.width = width;
		this.height = height;
	}
	
	public bool IsBlocked(Vector2 pos) {
		var tile = GetTileAt(pos);
		// Missing tiles count as blocked.
		return tile == null || !tile.walkable;
	}
}
