/*
 * An objective that is met when a charakter of the given team stands on a waypoint tile. buildUp
 * must run first to turn the waypoint number into a coordinate. testIfFinished then returns true
 * once, on the first check that finds the team there, and false on every later check.
 */
namespace PoRoBa
{
    public class TileObjective:Objective
    {
        private byte targetWayPoint;
        private Coordinate targetCoordinate;
        /// <summary>the team that should occupy one of the tiles</summary>
        private byte team;

        public TileObjective(string description, string finishedMessage, Reward reward, byte targetWayPoint, byte team, bool sufficient, bool hidden)
        {
            this.description = description;
            this.finishedMessage = finishedMessage;
            this.reward = reward;
            this.targetWayPoint = targetWayPoint;
            this.team = team;
            this.sufficient = sufficient;
            this.hidden = hidden;
            this.accomplished = false;
        }

        public override bool testIfFinished(Map map, Charakter[] allChars, byte activeTeam, uint worldTime)
        {
            if (!accomplished && map.getCharakterAt(this.targetCoordinate) != null && map.getCharakterAt(this.targetCoordinate).Team == this.team)
            {
                accomplished = true;
                return true;
            }
            return false;
        }

        public override void buildUp(Map map)
        {
            // The coordinate comes from the map passed here, so the objective has to be built up
            // again for another map.
            this.targetCoordinate = map.getWayPoint(this.targetWayPoint);
        }
    }
}
