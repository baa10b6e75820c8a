/*
 * A mutable integer pair; GameSys negates its fields in place.
 */
namespace Pnt
{
	public class Point2D
	{
		public int x;
		public int y;

		public Point2D(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}
}
