// A tile position compared by value, used inside the path search.
public struct PointStruct
{
	public int x, y;
	
	public PointStruct(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
	
	public static bool operator ==(PointStruct a, PointStruct b)
	{
		return a.x == b.x && a.y == b.y;
	}
	
	public static bool operator !=(PointStruct a, PointStruct b)
	{
		return !(a == b);
	}
	
	public override bool Equals(object obj)
	{
		return obj is PointStruct && this == (PointStruct)obj;
	}
	
	public override int GetHashCode()
	{
		return x * 31 + y;
	}
}
