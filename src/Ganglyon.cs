/*
 * Holds a creature's behaviour settings, its current order and a short combat memory. The numbers
 * set at construction (flee threshold, action range and the egoism, comradeship, fierceness and
 * objective weights) are only read afterwards. setOrders replaces the order, pivot position, roam
 * range and waypoint list. getCurrentWayPoint and procedeToNextWayPoint then walk the waypoints as
 * a loop. clone copies the settings and order state but resets the combat memory of last attacker,
 * last attacked and warning position.
 */
using System;

namespace PoRoBa
{
    /// <summary>
    /// Ganglyon is the pesonality of a humanoid creature.
    /// </summary>
    public class Ganglyon
    {
        #region Enumerations

        /// <summary>
        /// The order kind stored by setOrders; a new instance starts with roam.
        /// </summary>
        public enum OrderType { block, guard, roam, patrol, explore };

        #endregion

        #region Constants

        /// <summary>
        /// Initial value of roamMaxRange, used until setOrders supplies another range.
        /// </summary>
        private static byte DEFAULT_ROAM_RANGE = 2;

        #endregion

        #region Constructor

        /// <summary>
        /// The warning position (-1, -1) is the value clone also uses for a fresh warning position.
        /// The empty waypoint array lets NextWayPointIndex read Length before any orders are set.
        /// </summary>
        public Ganglyon()
        {
            warningPosition = new Coordinate(-1, -1);
            wayPoints = new byte[0];
        }

        /// <summary>
        /// Leaves warningPosition and pivotPosition null until they are assigned through their
        /// properties or setOrders.
        /// </summary>
        public Ganglyon(bool warnable, bool warns, byte fleeBorder, byte maxActionRange, float egoism, float comradeship, float fierceness, float objectiveFactor)
        {
            this.warns = warns;
            this.warnable = warnable;
            this.fleeBorder = fleeBorder;
            this.maxActionRange = maxActionRange;
            this.egoism = egoism;
            this.comradeship = comradeship;
            this.fierecness = fierceness;
            this.objectiveFactor = objectiveFactor;
            wayPoints = new byte[0];
        }

        #endregion

        /// <summary>
        /// Indexes the array directly, so an empty waypoint list throws IndexOutOfRangeException
        /// here.
        /// </summary>
        public byte getCurrentWayPoint()
        { 
            return wayPoints[nextWayPointIndex];
        }

        /// <summary>
        /// Wraps around to the first waypoint; with three waypoints, index 2 becomes 3 and then
        /// resets to 0.
        /// </summary>
        public void procedeToNextWayPoint()
        {
            nextWayPointIndex++;
            if (nextWayPointIndex >= wayPoints.Length)
                nextWayPointIndex = 0;
        }

        /// <summary>
        /// Calls clone on the pivot position, so pivotPosition must have been set before this is
        /// called.
        /// </summary>
        public Ganglyon clone()
        {
            Ganglyon g = new Ganglyon();
            g.comradeship = this.comradeship;
            g.egoism = this.egoism;
            g.fierecness = this.fierecness;
            g.fleeBorder = this.fleeBorder;
            // The copy starts with no remembered attacker, target or sighting, whatever this
            // instance holds.
            g.lastAttacked = null;
            g.lastAttacker = null;
            g.maxActionRange = this.maxActionRange;
            // The waypoint index is carried over, so the copy continues the patrol from the same
            // point.
            g.nextWayPointIndex = this.nextWayPointIndex;
            g.objectiveFactor = this.objectiveFactor;
            g.orders = this.orders;
            g.pivotPosition = this.pivotPosition.clone();
            g.roamMaxRange = this.roamMaxRange;
            g.warnable = this.warnable;
            g.warningPosition = new Coordinate(-1, -1);
            g.warns = this.warns;
            if (this.wayPoints != null)
            {
                // Copies the byte array so that changing one creature's waypoint values does not
                // change the other's.
                g.wayPoints = (byte[])this.wayPoints.Clone();
            }
            else
                g.wayPoints = null;
            return g;
        }

        #region Methoden

        /// <summary>
        /// Copies the pivot but stores the caller's waypoint array itself, so later changes to that
        /// array affect this creature. It does not reset nextWayPointIndex, so an index beyond a
        /// shorter new array makes getCurrentWayPoint throw until procedeToNextWayPoint or
        /// NextWayPointIndex brings it back in range.
        /// </summary>
        public void setOrders(OrderType typ, Coordinate pivotPosition, byte roamMaxRange, byte[] wayPoints)
        {
            this.orders = typ;
            this.pivotPosition = pivotPosition.clone();
            this.roamMaxRange = roamMaxRange;
            this.wayPoints = wayPoints;
        }

        #endregion

        #region Attribute

        private Charakter lastAttacker;
        private Coordinate warningPosition; //the position on the combat ground at which the last enemy was seen
        private Charakter lastAttacked;
        private Coordinate pivotPosition;
        private int nextWayPointIndex = 0;
        private byte[] wayPoints;

        private bool warns = true;
        private bool warnable = true;
        private byte maxActionRange = 10; //how high is the maximum difference in the x or y coordinates before this creature is likeley to take any action at all
        private byte fleeBorder = 20; // how low can the health of this creature drop before it will try to escape the fight
        private float egoism = 1f; //less self-regarding actions for lower values of egoism
        private float comradeship = 1f; //dislike of untargettable (for this creature) characters - makes action less likely
        private float fierecness = 1f; //aggressivness towards creatures belonging to other factions
        private float objectiveFactor = 1.5f; //how much credit will be given to foes which are currently attacking this creature

        private OrderType orders = OrderType.roam;
        private byte roamMaxRange = DEFAULT_ROAM_RANGE; //orders

        #region Getter/Setter

        public Charakter LastAttacker
        {
            get { return lastAttacker; }
            set { lastAttacker = value; }
        }

        public Charakter LastAttacked
        {
            get { return lastAttacked; }
            set { lastAttacked = value; }
        }

        public OrderType Orders
        {
            get { return orders; }
        }

        public byte RoamMaxRange
        {
            get { return roamMaxRange; }
        }

        public byte FleeBorder
        {
            get { return fleeBorder; }
        }

        public byte MaxActionRange
        {
            get { return maxActionRange; }
        }

        public bool Warns
        {
            get { return warns; }
        }

        public bool Warnable
        {
            get { return warnable; }
        }

        public float Egoism
        {
            get { return egoism; }
        }

        public float Comradeship
        {
            get { return comradeship; }
        }

        public float Fierceness
        {
            get { return fierecness; }
        }

        public float ObjectiveFactor
        {
            get { return objectiveFactor; }
        }

        public Coordinate PivotPosition
        {
            get { return pivotPosition; }
            set { pivotPosition = value; }
        }

        public Coordinate WarningPosition
        {
            get { return warningPosition; }
            set { warningPosition = value; }
        }

        public byte[] WayPoints
        {
            get { return wayPoints; }
        }

        /// <summary>
        /// The getter returns the stored index unchanged.
        /// </summary>
        public int NextWayPointIndex
        {
            get { return nextWayPointIndex; }
            set
            {
                // Clamps instead of wrapping: -3 becomes 0, and 5 with three waypoints becomes 2.
                // With no waypoints the index is 0, and reading the current waypoint still throws.
                if (value < 0)//less than 0
                    nextWayPointIndex = 0;
                else if (value >= wayPoints.Length)//higher or equal than length
                {
                    if (wayPoints.Length > 0)
                        nextWayPointIndex = wayPoints.Length - 1;
                    else
                        nextWayPointIndex = 0;
                }
                else
                {
                    nextWayPointIndex = value;
                }
            }
        }

        #endregion

        #endregion
    }
}
