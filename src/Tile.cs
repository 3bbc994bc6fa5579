/*
 * Holds one map cell: its tile type and picture, an optional graphic object, the charakter
 * standing on it, a map event, a living decoration and per-team visibility. Both constructors
 * start with no event, no decoration and all four seen counters at 0. They differ only in how
 * visited is set.
 */
namespace PoRoBa
{
    public class Tile
    {

        public GAPIimage pic;
        public Charakter charakter;
        /// <summary>
        /// Indexed by team like seen, with room for four teams.
        /// </summary>
        public bool[] visited;
        public MapEvent mapEvent;
        public GraphicObject graphicObject;
        public short tileTypeID;
        public byte[] seen; //greater than 0 if seen (by team)
        public DecoLiving decoLiving;

        public Tile(short tileTypeID, GAPIimage pic, GraphicObject graphicObject)
        {
            this.tileTypeID = tileTypeID;
            this.pic = pic;
            this.graphicObject = graphicObject;
            this.visited = new bool[4];
            this.visited[0] = false;
            this.visited[1] = false;
            this.visited[2] = false;
            this.visited[3] = false;
            this.seen = new byte[4];
            this.seen[0] = 0;
            this.seen[1] = 0;
            this.seen[2] = 0;
            this.seen[3] = 0;
            this.mapEvent = null;
            this.decoLiving = null;
        }

        public Tile(short tileTypeID, GAPIimage pic, GraphicObject graphicObject, bool[] visited)
        {
            this.tileTypeID = tileTypeID;
            this.pic = pic;
            this.graphicObject = graphicObject;
            // Stores the caller's array itself, not a copy, so tiles built from the same array
            // share their visited flags.
            this.visited = visited;
            this.seen = new byte[4];
            this.seen[0] = 0;
            this.seen[1] = 0;
            this.seen[2] = 0;
            this.seen[3] = 0;
            this.mapEvent = null;
            this.decoLiving = null;
        }

    }
}
