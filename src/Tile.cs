/*
 * A grid cell that holds passability flags, its grid coordinates and the entity standing on it.
 * Entity entry and exit are forwarded to an optional SpecialTile on the same object.
 */
using UnityEngine;

public class Tile : MonoBehaviour {

	public int id;
	
	public bool seeThrough = true;
	public bool shootThrough = true;
	public bool walkable;
	
	/// <summary>
	/// Grid coordinates set only through SetPosition, not read from the transform.
	/// </summary>
	private int _x;
	private int _y;
	private Color originalColor;
	private SpecialTile specialTile;
	
	private Entity _entityOnTile;
	
	public Entity entityOnTile {
		get { return _entityOnTile; }
	}
	
	public int x {
		get { return _x; }
	}
	
	public int y {
		get { return _y; }
	}
	
	void Start() {
		// Looked up in Start, so entry or exit events that arrive before Start are not forwarded.
		specialTile = (SpecialTile)GetComponent(typeof(SpecialTile));
	}

	public void SetPosition(int x, int y) {
		_x = x;
		_y = y;
	}
	
	public void Raise(bool b) {
		var pos = transform.position;
		if (b) {
			pos.y = 0.5f;
		} else {
			pos.y = 0;
		}
		transform.position = pos;
	}
	
	public Vector2 position {
		get { return new Vector2(_x, _y); }
	}
	
	/// <summary>
	/// Only one entity is tracked, so a later arrival replaces the earlier one.
	/// </summary>
	public void EntityEnteredTile(Entity entity) {
		_entityOnTile = entity;
		
		if (specialTile != null) {
			specialTile.EntityEntered(entity);
		}
	}
	
	/// <summary>
	/// Clears the occupant whichever entity is passed in.
	/// </summary>
	public void EntityExitedTile(Entity entity, bool destroyed) {
		_entityOnTile = null;
		
		if (specialTile != null) {
			specialTile.EntityExited(entity, destroyed);
		}
	}
}
