/*
 * Computes which grid fields around a start position an action can reach or a viewer can see, and
 * lists fields ring by ring of Manhattan distance. The constructor builds a fixed tree of offsets
 * lying in one octant, 0 <= x <= y, where each root-to-node chain is a path fanning outward from
 * the start. getReachableFields and getSeenFields walk that tree once for each of the eight sign
 * and swap mirrorings, collecting map coordinates into one list and cutting off a branch when a
 * node is out of range, off the map or blocked. getSurroundingFields does not use the tree and
 * instead traces diamond rings around a position.
 */
using System;
using System.Collections;

namespace PoRoBa
{
	/// <summary>
	/// The tree is built in the constructor and only read afterwards, so one instance can serve any
	/// number of queries.
	/// </summary>
	public class ReachTree
	{
		/// <summary>
		/// Children keep insertion order, so gSN(0) is the first child added to a node and gSN(1)
		/// the second; every chained gSN call below depends on that order, and moving an addNode
		/// call shifts where a later chain lands.
		/// </summary>
		public ReachTree()
		{
            ReachNode current;
            
            // The root is offset (0,0), the start itself; walks begin at its children, so the root
            // is never tested.
            root = new ReachNode(new Coordinate(0,0));
            // The first root child starts the straight ray along y, running from (0,1) to (0,20).
            root.addNode(new ReachNode(new Coordinate(0,1)));
            current = root.gSN(0);
            current.addNode(new ReachNode(new Coordinate(0,2)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(0,3)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(0,4)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(0,5)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(0,6)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(0,7)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(0,8)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(0,9)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(0,10)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(0,11)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(0,12)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(0,13)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(0,14)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(0,15)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(0,16)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(0,17)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(0,18)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(0,19)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(0,20)));
            // Returns to (0,7) on the straight ray; that node already holds the ray's continuation
            // as child 0, so the branch added next becomes child 1, hence gSN(1) right after.
            // Child offsets need not touch their parent: the parent only decides whether the child
            // is visited.
            current = root.gSN(0).gSN(0).gSN(0).gSN(0).gSN(0).gSN(0).gSN(0); //x=0;y=7
            current.addNode(new ReachNode(new Coordinate(1,10)));
            current = current.gSN(1);
            current.addNode(new ReachNode(new Coordinate(1,11)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(1,12)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(1,13)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(1,14)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(1,15)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(1,16)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(1,17)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(1,18)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(1,19)));
            // Branch from (0,5) as its child 1; the path moves from column 1 to column 2 after
            // (1,13).
            current = root.gSN(0).gSN(0).gSN(0).gSN(0).gSN(0); //x=0;y=5
            current.addNode(new ReachNode(new Coordinate(1,7)));
            current = current.gSN(1);
            current.addNode(new ReachNode(new Coordinate(1,8)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(1,9)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(1,10)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(1,11)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(1,12)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(1,13)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(2,15)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(2,16)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(2,17)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(2,18)));
            // The branches from (0,3) and (0,2) follow the same scheme, each starting nearer the
            // start and drifting further in x.
            current = root.gSN(0).gSN(0).gSN(0);//x=0;y=3
            current.addNode(new ReachNode(new Coordinate(1,5)));
            current = current.gSN(1);
            current.addNode(new ReachNode(new Coordinate(1,6)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(1,7)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(1,8)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(2,9)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(2,10)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(2,11)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(2,12)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(2,13)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(2,14)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(3,15)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(3,16)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(3,17)));
            current = root.gSN(0).gSN(0); //x=0;y=2
            current.addNode(new ReachNode(new Coordinate(1,3)));
            current = current.gSN(1);
            current.addNode(new ReachNode(new Coordinate(1,4)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(1,5)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(2,6)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(2,7)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(2,8)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(2,9)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(3,10)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(3,11)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(3,12)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(3,13)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(3,14)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(4,14)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(4,15)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(4,16)));
            // (0,1) gets a branch ending at (5,15), so it now holds two children, the ray and this
            // branch.
            current = root.gSN(0);//x=0;y=1
            current.addNode(new ReachNode(new Coordinate(1,2)));
            current = current.gSN(1);
            current.addNode(new ReachNode(new Coordinate(1,3)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(1,4)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(2,5)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(2,6)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(2,7)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(3,8)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(3,9)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(3,10)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(4,11)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(4,12)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(4,13)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(5,14)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(5,15)));
            // This chain resolves to (1,3) on the branch just built; its new child (2,4) becomes
            // its child 1.
            current = root.gSN(0).gSN(1).gSN(0);
            current.addNode(new ReachNode(new Coordinate(2,4)));
            current = current.gSN(1);
            current.addNode(new ReachNode(new Coordinate(2,5)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(3,6)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(3,7)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(3,8)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(4,10)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(5,11)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(5,12)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(5,13)));
            // (5,12) receives a second child (6,13), forking the path; gSN(1) then follows the
            // fork on to (6,14).
            current.addNode(new ReachNode(new Coordinate(6,13)));
            current = current.gSN(1);
            current.addNode(new ReachNode(new Coordinate(6,14)));

            // The second root child (1,1) starts the diagonal paths; every later root.gSN(1) chain
            // walks from here.
            root.addNode(new ReachNode(new Coordinate(1,1)));
            current = root.gSN(1);
            current.addNode(new ReachNode(new Coordinate(1,2)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(2,3)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(2,4)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(3,5)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(3,6)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(4,7)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(4,8)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(5,9)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(5,10)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(6,10)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(6,11)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(6,12)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(7,12)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(7,13)));
            // (1,1) gains (2,2) as child 1, so root.gSN(1).gSN(1) below names (2,2).
            current = root.gSN(1);
            current.addNode(new ReachNode(new Coordinate(2,2)));
            current = current.gSN(1);
            current.addNode(new ReachNode(new Coordinate(2,3)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(3,4)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(3,5)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(4,5)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(4,6)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(5,7)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(5,8)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(6,8)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(6,9)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(7,10)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(7,11)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(8,11)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(8,12)));
            // (2,2) gains (3,3) as its child 1.
            current = root.gSN(1).gSN(1);
            current.addNode(new ReachNode(new Coordinate(3,3)));
            current = current.gSN(1);
            current.addNode(new ReachNode(new Coordinate(3,4)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(4,4)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(4,5)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(5,6)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(6,7)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(6,8)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(7,8)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(7,9)));
            current = current.gSN(0);
            // (7,9) gets two children, (8,9) and (9,10); the walk continues from the first.
            current.addNode(new ReachNode(new Coordinate(8,9)));
            current.addNode(new ReachNode(new Coordinate(9,10)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(8,10)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(9,11)));

            // (3,3) gains (4,4) as child 1, and the chain from it follows the exact diagonal out
            // to (10,10).
            root.gSN(1).gSN(1).gSN(1).addNode(new ReachNode(new Coordinate(4,4)));
            current = root.gSN(1).gSN(1).gSN(1);
            current = current.gSN(1);
            current.addNode(new ReachNode(new Coordinate(5,5)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(6,6)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(7,7)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(8,8)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(9,9)));
            current = current.gSN(0);
            current.addNode(new ReachNode(new Coordinate(10,10)));
		}

        /// <summary>
        /// Tree node: relCoord is an offset in the base octant, not a map position, and subNodes
        /// holds children in the order they were added.
        /// </summary>
        private class ReachNode
        {
            public Coordinate relCoord;
            public ArrayList subNodes;
            public ReachNode(Coordinate relCoord)
            {
                this.relCoord = relCoord;
                subNodes = new ArrayList(2);
            }
            public void addNode(ReachNode toAdd)
            {
                subNodes.Add(toAdd);
            }
            /// <summary>
            /// Casts the stored entry back to ReachNode; an index past the child count throws
            /// ArgumentOutOfRangeException, so each chained gSN(1) in the constructor needs a node
            /// that already has two children.
            /// </summary>
            public ReachNode gSN(int index)
            {
                return (ReachNode)subNodes[index];
            }
        }
        private ReachNode root;

        /// <summary>
        /// The list starts with start, so the origin is always in the result and never added again.
        /// For each root child the helper runs once per combination of the three flags, mapping the
        /// base octant onto all eight octants around start; the result holds boxed Coordinate
        /// values in discovery order.
        /// </summary>
        public ArrayList getReachableFields(Map map, Coordinate start, Action action)
        {
            ArrayList found = new ArrayList(10);
            found.Add(start);

            for(int i = 0;i<root.subNodes.Count;i++)
            {
                gRFHelp(root.gSN(i), found, map, start, action, false, false, false);
                gRFHelp(root.gSN(i), found, map, start, action, false, true, false);
                gRFHelp(root.gSN(i), found, map, start, action, true, false, false);
                gRFHelp(root.gSN(i), found, map, start, action, true, true, false);
                    
                gRFHelp(root.gSN(i), found, map, start, action, false, false, true);
                gRFHelp(root.gSN(i), found, map, start, action, false, true, true);
                gRFHelp(root.gSN(i), found, map, start, action, true, false, true);
                gRFHelp(root.gSN(i), found, map, start, action, true, true, true);
            }
            return found;
        }
        /// <summary>
        /// Visits one node under one mirroring, adds its map coordinate to found if it passes, then
        /// recurses into the node's children with the same flags. A return at any check also skips
        /// the whole subtree, which is how range, map edges and obstacles cut a path short.
        /// </summary>
        private void gRFHelp(ReachNode node,
                             ArrayList found,
                             Map map,
                             Coordinate start,
                             Action action,
                             bool xNegative,
                             bool yNegative,
                             bool xySwitch)
        {
            int relX = node.relCoord.X;
            int relY = node.relCoord.Y;
            // Tested before mirroring, while both parts are non-negative, so relX+relY is the
            // offset's Manhattan distance: with range 3, node (1,2) passes and (1,3) is cut off
            // together with its children.
            if (relX+relY>action.getRange())
                return;
            if (xNegative)
                relX = -relX;
            if (yNegative)
                relY = -relY;
            // Negation happens before the swap: node (1,3) with xNegative and xySwitch becomes
            // (-1,3), then (3,-1).
            if (xySwitch)
            {
                int third = relX;
                relX = relY;
                relY = third;
            }
            int x = relX+start.X;
            int y = relY+start.Y;
            // getLowerRight acts as an exclusive bound, so a field counts only if 0 <= x <
            // lowerRight.X and 0 <= y < lowerRight.Y.
            if ((x<0)||(y<0)||(x>=map.getLowerRight().X)||(y>=map.getLowerRight().Y))
                return;
            // Linear duplicate scan. Offsets on an axis or the diagonal land on the same field
            // under several mirrorings, e.g. (0,2) is unchanged by xNegative, and separate
            // branches share fields such as (1,10); a duplicate still continues its path, so each
            // branch is walked on its own.
            bool alreadyFound = false;
            for (int i = 0;i<found.Count;i++)
            {
                if ((x==((Coordinate)found[i]).X)&&(y==((Coordinate)found[i]).Y))
                {
                    alreadyFound = true;
                    break;
                }
            }
            // Checked before adding: a field holding a graphic object is neither reported nor
            // passed through unless the action ignores landscape.
            if ((!action.getIgnoresLandscape())&&(map.getGraphicObject(x,y)!=null))
                return;
            if (!alreadyFound)
                found.Add(new Coordinate(x,y));
            // Checked after adding: a field with a character is reported but ends the path beyond
            // it unless the action ignores characters.
            if ((!action.getIgnoresCharakters())&&(map.getCharakterAt(x,y)!=null))
                return;
            for (int i = 0;i<node.subNodes.Count;i++)
            {
                gRFHelp(node.gSN(i), found, map, start, action, xNegative, yNegative, xySwitch);
            }
        }

        /// <summary>
        /// Takes the free fields within range from the freesOnly overload and keeps those whose
        /// trespass cost is at most maxTrespassCost, preserving ring order.
        /// </summary>
        public ArrayList getSurroundingFields(Map map, Coordinate position, byte range, int maxTrespassCost)
        {
            ArrayList possibilities = this.getSurroundingFields(map, position, range, true);
            ArrayList result = new ArrayList(possibilities.Count);
            for (int i = 0;i<possibilities.Count;i++)
            {
                if (map.getTrespassCost((Coordinate)possibilities[i])<=maxTrespassCost)
                    result.Add(possibilities[i]);
            }
            return result;
        }
        /// <summary>
        /// Lists position, then for dist = 1..range the ring at exactly that Manhattan distance.
        /// Each ring is four sides of dist fields, each starting on a corner and stopping before
        /// the next, so a ring has 4*dist fields without repeats and the full list 1 +
        /// 2*range*(range+1); range 0 yields only position. With freesOnly false nothing is
        /// filtered, not even coordinates off the map.
        /// </summary>
        public ArrayList getSurroundingFields(Map map, Coordinate position, byte range, bool freesOnly)
        {
            ArrayList retVal = new ArrayList(12);
            //die eigene Stelle
            Coordinate aux = position.clone();
            // Adding the struct to the ArrayList boxes a copy, so later changes to aux leave the
            // stored entry untouched.
            if (!freesOnly || this.freeCoordinate(aux,map))
                retVal.Add(aux);
            for (int dist = 1;dist<=range;dist++)
            {
                //alle in der gleichen Entfernung an einer Seite
                aux.X = position.X;
                // Worked ring for position (5,5), dist 2: this side gives (5,3),(6,4); the next
                // (7,5),(6,6); then (5,7),(4,6); then (3,5),(4,4).
                aux.Y = position.Y-dist;
                for (int j = 0;j<dist;j++)
                {
                    if (!freesOnly || this.freeCoordinate(aux,map))
                        retVal.Add(aux.clone());
                    aux.X = aux.X+1;
                    aux.Y = aux.Y+1;
                }//alle in der gleichen Entfernung an einer Seite
                aux.X = position.X+dist;
                aux.Y = position.Y;
                for (int j = 0;j<dist;j++)
                {
                    if (!freesOnly || this.freeCoordinate(aux,map))
                        retVal.Add(aux.clone());
                    aux.X = aux.X-1;
                    aux.Y = aux.Y+1;
                }
                //alle in der gleichen Entfernung an einer Seite
                aux.X = position.X;
                aux.Y = position.Y+dist;
                for (int j = 0;j<dist;j++)
                {
                    if (!freesOnly || this.freeCoordinate(aux,map))
                        retVal.Add(aux.clone());
                    aux.X = aux.X-1;
                    aux.Y = aux.Y-1;
                }//alle in der gleichen Entfernung an einer Seite
                aux.X = position.X-dist;
                aux.Y = position.Y;
                for (int j = 0;j<dist;j++)
                {
                    if (!freesOnly || this.freeCoordinate(aux,map))
                        retVal.Add(aux.clone());
                    aux.X = aux.X+1;
                    aux.Y = aux.Y-1;
                }
            }
            return retVal;
        }

        /// <summary>
        /// With &amp;&amp;, getCharakterAt and getGraphicObject are only asked about coordinates
        /// that isValidCoordinate accepts.
        /// </summary>
        private bool freeCoordinate(Coordinate coord, Map map)
        {
            return (map.isValidCoordinate(coord)&&map.getCharakterAt(coord)==null&&map.getGraphicObject(coord)==null);
        }

        /// <summary>
        /// Same eight-mirroring walk as getReachableFields, but range is passed in and no action
        /// flags apply.
        /// </summary>
        public ArrayList getSeenFields(Map map, Coordinate start, byte range)
        {
            ArrayList seen = new ArrayList(15);
            seen.Add(start);

            for (int i = 0;i<root.subNodes.Count;i++)
            {
                gSFHelp(root.gSN(i), seen, map, start, range, false, false, false);
                gSFHelp(root.gSN(i), seen, map, start, range, false, true, false);
                gSFHelp(root.gSN(i), seen, map, start, range, true, false, false);
                gSFHelp(root.gSN(i), seen, map, start, range, true, true, false);

                gSFHelp(root.gSN(i), seen, map, start, range, false, false, true);
                gSFHelp(root.gSN(i), seen, map, start, range, false, true, true);
                gSFHelp(root.gSN(i), seen, map, start, range, true, false, true);
                gSFHelp(root.gSN(i), seen, map, start, range, true, true, true);
            }
            return seen;
        }
        /// <summary>
        /// Differs from gRFHelp only in where range comes from and in treating graphic objects and
        /// characters alike as blocking.
        /// </summary>
        private void gSFHelp(ReachNode node,
                             ArrayList seen,
                             Map map,
                             Coordinate start,
                             byte range,
                             bool xNegative,
                             bool yNegative,
                             bool xySwitch)
        {
            int relX = node.relCoord.X;
            int relY = node.relCoord.Y;
            if (relX+relY>range)
                return;
            if (xNegative)
                relX = -relX;
            if (yNegative)
                relY = -relY;
            if (xySwitch)
            {
                int third = relX;
                relX = relY;
                relY = third;
            }
            int x = relX+start.X;
            int y = relY+start.Y;
            if ((x<0)||(y<0)||(x>=map.getLowerRight().X)||(y>=map.getLowerRight().Y))
                return;
            bool alreadyFound = false;
            for (int i = 0;i<seen.Count;i++)
            {
                if ((x==((Coordinate)seen[i]).X)&&(y==((Coordinate)seen[i]).Y))
                {
                    alreadyFound = true;
                    break;
                }
            }
            // Added before the blocker test, so an obstacle or character is itself seen while
            // hiding everything behind it on this path.
            if (!alreadyFound)
                seen.Add(new Coordinate(x,y));
            if ((map.getGraphicObject(x,y)!=null)||(map.getCharakterAt(x,y)!=null))
                return;
            for (int i = 0;i<node.subNodes.Count;i++)
            {
                gSFHelp(node.gSN(i), seen, map, start, range, xNegative, yNegative, xySwitch);
            }
        }
	}
}
