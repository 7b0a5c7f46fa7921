// A map coordinate (x, y).
public class Coord
{
	public int m_x;
	public int m_y;
}
