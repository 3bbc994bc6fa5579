/*
 * A mutable integer grid position with Manhattan distance, a four-way direction test and a
 * sentinel value for no coordinate.
 */
using System;

namespace PoRoBa
{
	public struct Coordinate
	{
        /// <summary>
        /// Both parts are int.MinValue; isValid fails when either part equals int.MinValue, so this
        /// value fails it.
        /// </summary>
        public static Coordinate invalidCoord = new Coordinate(int.MinValue,int.MinValue);
		public Coordinate(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
        private int x;
        public int X
        {
            get
            {
                return x;
            }
            set
            {
                x = value;
            }
        }
        private int y;
        public int Y
        {
            get
            {
                return y;
            }
            set
            {
                y = value;
            }
        }
        public int getX()
        {
            return x;
        }
        public int getY()
        {
            return Y;
        }
        public void setX(int nuX)
        {
            x = nuX;
        }
        public void setY(int nuY)
        {
            y = nuY;
        }
        public bool equals(Coordinate coord)
        {
            return (x == coord.X)&&(y == coord.Y);
        }
        /// <summary>
        /// dx and dy are this minus target, so a positive dx means the target lies at smaller x
        /// (left) and a positive dy at smaller y (up).
        /// </summary>
        public Direction directionTo(Coordinate target)
        {
            int dx = x-target.X;
            int dy = y-target.Y;
            if ((dx==0)&&(dy==0))
                return Direction.none;
            // dy==0 is tested first so the division never divides by zero. Integer division makes
            // Math.Abs(dx/dy)>0 true when |dx| >= |dy|, so ties go horizontal: dx=2, dy=-2 gives
            // -1, left; dx=1, dy=2 gives 0, vertical, up.
            if ((dy==0)||(Math.Abs(dx/dy)>0))
            {
                if (dx>0)
                    return Direction.left;
                else return Direction.right;
            }
            else
            {
                if (dy>0)
                    return Direction.up;
                else return Direction.down;
            }
        }
        /// <summary>
        /// Manhattan distance; a sum above 65535 wraps in the ushort cast.
        /// </summary>
        public ushort distanceTo(Coordinate coord)
        {
            return (ushort)(Math.Abs(x-coord.X) + Math.Abs(y-coord.Y));
        }
		public override string ToString()
		{
			return "(" + x + ", " + y + ")";
		}
        public Coordinate clone()
        {
            return new Coordinate(x,y);
        }
        public bool equals(object obj)
        {
            if (obj is Coordinate)
            {
                return ((Coordinate)obj).X == x
                    && ((Coordinate)obj).Y == y;
            } else
                return false;
        }
        public bool isValid()
        {
            return this.x != Int32.MinValue
                && this.y != Int32.MinValue;
        }
	}
}
