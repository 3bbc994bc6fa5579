/*
 * Picks and carries out a turn for a computer-controlled character. prepareData gathers the legal
 * move targets, remaining action points, seen allies and enemies, and a per-tile threat map. One
 * of flee, pursuit, fight or followOrders then scores every move target. letMove moves to the
 * best-rated target, then either calls itself again, runs the action chosen for that target and
 * calls itself again, or turns the character through endLook. All state sits in static fields that
 * letMove and prepareData overwrite, so the class handles one character at a time and every helper
 * needs prepareData to have run first.
 */
using System;
using System.Collections;
namespace PoRoBa
{
	public class DrCox
	{
		private static Game game;
		private static Map map;
		private static Charakter charak;
		private static Ganglyon ganglyon;
		/// <summary>
		/// Index 0 holds the target Coordinates and index 1 holds one byte per target. As read by
		/// computeThreat and computeActionEffect, that byte means 0 for no action, 1 for the first
		/// action only, 2 for the second only, and 3 for either.
		/// </summary>
		private static ArrayList[] possibleMoveTargets;
		/// <summary>
		/// Remaining action points for each move target, read as int, in the same order as
		/// possibleMoveTargets[0].
		/// </summary>
		private static ArrayList restAPs;
		/// <summary>
		/// Indexed [X,Y]; an entry stays null when no seen enemy can hit that tile.
		/// </summary>
		private static ThreatTile[,] threatMap;
		private static ArrayList seenEnemies;
		private static ArrayList seenAllies;
		/// <summary>
		/// ratings, bestActionNumber and bestActionTargets are parallel to the move targets;
		/// bestActionNumber is 0 for no action, otherwise the action index plus one.
		/// </summary>
		private static Coordinate[] bestActionTargets;
		private static byte[] bestActionNumber;
		private static short[] ratings;
		
		/// <summary>
		/// Fills every static field for the current character; later steps depend on this order,
		/// because computeTileThreats needs the full enemy list.
		/// </summary>
		private static void prepareData()
		{
			ganglyon = charak.Ganglyon;
			possibleMoveTargets = charak.getLegalTargets(map);
			restAPs = charak.getRestAPs();
			seenAllies = charak.getSeenAllies(map);
			seenEnemies = charak.getSeenEnemies(map);
			// A Warnable character also adds the enemies seen by teammates within MaxActionRange
			// whose ganglyon Warns, so seenEnemies may list an enemy more than once.
			if (ganglyon.Warnable) {
				ArrayList helper = new ArrayList(2);
				ArrayList around = Constants.reachTree.getSurroundingFields(map, charak.getPosition(), ganglyon.MaxActionRange, false);
				for (int i=0; i<around.Count; i++) {
					Charakter c = map.getCharakterAt((Coordinate) around[i]);
					if (c!=null && c.Team==charak.Team && c!=charak) {
						helper.Add(c);
					}
				}
				for (int i=0; i<helper.Count; i++) {
					if (((Charakter) helper[i]).Ganglyon.Warns) {
						seenEnemies.AddRange(((Charakter) helper[i]).getSeenEnemies(map));
					}
				}
			}
			// Runs only after the warned enemies have been merged, so those enemies also feed the
			// threat map.
			computeTileThreats();
			
			// just in case...
			if (ganglyon.LastAttacker == null || !ganglyon.LastAttacker.isLiving() || ganglyon.LastAttacker.getPosition().distanceTo(charak.getPosition())>ganglyon.MaxActionRange) ganglyon.LastAttacker = null;
			// Like the line above, this drops a dead or out-of-range reference, so later code can
			// read non-null as "alive and within MaxActionRange".
			if (ganglyon.LastAttacked == null || !ganglyon.LastAttacked.isLiving() || ganglyon.LastAttacked.getPosition().distanceTo(charak.getPosition())>ganglyon.MaxActionRange) ganglyon.LastAttacked = null;
			
			// Fresh zeroed arrays on every call, because flee, fight and followOrders add to
			// ratings with += and would otherwise carry scores over from an earlier pass.
			ratings = new short[restAPs.Count];
			bestActionTargets = new Coordinate[restAPs.Count];
			bestActionNumber = new byte[restAPs.Count];
		}
		
		/// <summary>
		/// Records, per tile, the highest threat each seen enemy could deal there. The character is
		/// taken off the map while enemy options are computed and put back at the end, so its own
		/// tile counts as empty for them.
		/// </summary>
		private static void computeTileThreats() 
		{
			threatMap = new ThreatTile[map.getLowerRight().X,map.getLowerRight().Y];
			map.setCharakter(charak.getPosition(), null);
			for (int i=0; i<seenEnemies.Count; i++) {
				Charakter enemy = (Charakter) seenEnemies[i];
				ArrayList[] targets = enemy.getPotentialLegalTargets(map);
				for (int p=0; p<targets[0].Count; p++) {
					if ((byte)targets[1][p]==0) continue; // no action possible
					// Action index a is tried only if the target's byte allows it: byte 3 allows
					// both, byte 1 only a=0, and byte 2 only a=1.
					for (int a=0; a<2; a++) {
						if ((byte) targets[1][p]!=3 && (byte) targets[1][p]!=a+1) continue; // wrong action type
						ArrayList reachable = Constants.reachTree.getReachableFields(map, (Coordinate) targets[0][p], enemy.getAction(a));
						for (int r=0; r<reachable.Count; r++) {
							Coordinate[] hitCoords = enemy.getAction(a).getHitCoords(map, (Coordinate) targets[0][p], (Coordinate) reachable[r]);
							for (int c=0; c<hitCoords.Length; c++) {
								Coordinate toRate = hitCoords[c];
								// Hit coordinates outside the array bounds are skipped rather than
								// indexed.
								if (toRate.X < 0 || toRate.Y <0 || toRate.X >= threatMap.GetLength(0) || toRate.Y >= threatMap.GetLength(1)) continue;
								if (threatMap[toRate.X,toRate.Y] == null) {
									threatMap[toRate.X,toRate.Y] = new ThreatTile();
								}
								// ThreatTile keeps only the largest value per enemy, so an enemy
								// listed twice or reaching a tile in several ways is counted once.
								threatMap[toRate.X,toRate.Y].threats(enemy, computeThreat(enemy.getAction(a), (Coordinate) targets[0][p], toRate), (Coordinate) targets[0][p]);
							}
						}
					}
				}
			}
			map.setCharakter(charak.getPosition(), charak);
		}
		
		/// <summary>
		/// Expected harm to this character from act used from 'from' onto 'to'. hitRate is
		/// 5*att/(6*evs), capped at 1; for example, attack 6 against evasion 10 gives 30/60 = 0.5.
		/// Crit chance is per mille. Each of the four damage types uses the average of its two
		/// attack values, with separate normal and critical parts reduced by armor.
		/// </summary>
		private static short computeThreat(Action act, Coordinate from, Coordinate to) 
		{
			float attPoints = act.getAttackPoints() + map.getTileType(from).attackPointModifier;
			float evsPoints = charak.EvasionPoints + map.getTileType(to).attackPointModifier;
			float hitRate = (5*attPoints/(6*evsPoints));
			if (hitRate <= 0) return 0;
			if (hitRate >= 1f) hitRate = 1f;
			
			float threat = 0f;
			if (act.hasAttack()) {
				for (int t=0; t<4; t++) {
					float newdamage = (act.getAttack((enmActionTypes) t)[0] + act.getAttack((enmActionTypes) t)[1])/2f;
					threat += (1-act.getCriticalHitPossibility()/1000f) * Math.Max(0f, newdamage*Constants.RESISTENCY_EFFECT_FACTORS[(byte) charak.getResistency(t)] - charak.BasicArmor*Constants.RESISTENCY_ARMOR_FACTORS[(byte) charak.getResistency(t)]);
					threat += act.getCriticalHitPossibility()/1000f * Math.Max(0f, newdamage*Constants.CRITICAL_HIT_DAMAGE_FACTOR*Constants.RESISTENCY_EFFECT_FACTORS[(byte) charak.getResistency(t)] - charak.BasicArmor*Constants.CRITICAL_HIT_ARMOR_FACTOR*Constants.RESISTENCY_ARMOR_FACTORS[(byte) charak.getResistency(t)]);
				}
			}
			if (act.hasTemporaryEffect()) {
				// A negative ArmorChange counts twice its size toward the threat.
				if (act.getTempEffect().ArmorChange<0) threat += -act.getTempEffect().ArmorChange * 2f;
				threat += act.getTempEffect().HpRoundChange;
				float mod = Constants.RESISTENCY_EFFECT_FACTORS[(byte) charak.getResistency(act.getTempEffectType())];
				float modValue = act.getTempEffect().HpRoundChange * mod;
				threat -= (short) (modValue);
				threat -= (short) (act.getTempEffect().Duration*modValue*0.5f);
			}
			// A negative total becomes 0 before scaling. Otherwise the result is scaled by hitRate
			// and capped at current HP; for example, 40 * 0.5 = 20 with 15 HP gives 15.
			if (threat < 0f) return 0;
			threat *= hitRate;
			return cutTo((short) threat, 0, (short) charak.HP);
		}
		
		/// <summary>
		/// Entry point for one character's turn. Each call rebuilds all data, and the recursion
		/// ends only when the move returns a negative coordinate and no action is chosen.
		/// </summary>
		public static void letMove(Game g, Map m, Charakter c) 
		{	
			game = g;
			map = m;
			charak = c;
			
			writeOutput("## LET MOVE ##");
			prepareData();
			warn();
			
			// Flee when not roaming and HP falls below FleeBorder percent of MaxHP; for example,
			// HP 20, MaxHP 100 and FleeBorder 25 give 2000 < 2500.
			if (ganglyon.Orders != Ganglyon.OrderType.roam && charak.HP*100 < charak.MaxHP*ganglyon.FleeBorder) {
				flee();
			} else if (!(seenEnemies.Count > 0 || ganglyon.Orders == Ganglyon.OrderType.roam || !((ganglyon.WarningPosition.X != -1 && charak.getPosition().distanceTo(ganglyon.WarningPosition) <= ganglyon.MaxActionRange) || (ganglyon.LastAttacker != null || ganglyon.LastAttacked != null)))) {
				pursuit();
			} else if (seenEnemies.Count > 0) {
				fight();
			} else {
				followOrders();
			}
			
			short bestMove = short.MinValue;
			int bestIndex = -1;
			// Strict > keeps the first of equally rated targets.
			for (int i=0; i<ratings.Length; i++) {
				if (ratings[i]>bestMove) {
					bestMove = ratings[i];
					bestIndex = i;
				}
			}
			writeOutput(".. moving ..");
			Coordinate newPos = game.moveMe(charak, (Coordinate) possibleMoveTargets[0][bestIndex]);
			writeOutput("== moved ==");
			
			// A non-negative result means a new turn pass starts from the new position with fresh
			// data.
			if (newPos.X >= 0 && newPos.Y >= 0) {
				letMove(game, map, charak);
			} else {
				// bestActionNumber is one-based, so subtracting 1 gives the action index passed to
				// getAction.
				if (bestActionNumber[bestIndex] != 0) {
					game.executeAction(charak, bestActionTargets[bestIndex], charak.getAction((byte) (bestActionNumber[bestIndex]-1)));
					letMove(game, map, charak); // going on coz (s)he may have moved
				} else {
					endLook();
				}
			}
		}
		
		/// <summary>
		/// Tells every seen ally the position of every seen enemy, only for a character whose
		/// ganglyon Warns.
		/// </summary>
		private static void warn() 
		{	
			if (!ganglyon.Warns || seenEnemies.Count <= 0) return;
			for (int i=0; i<seenAllies.Count; i++) {
				for (int j=0; j<seenEnemies.Count; j++) {
					((Charakter) seenAllies[i]).warn(((Charakter) seenEnemies[j]).getPosition());
				}
			}
		}
			
		private static void flee() 
		{
			writeOutput("* fleeing *");
			// && binds tighter than ||, so this reads: no enemies seen, and none of last attacked,
			// last attacker or warning position lies within MaxActionRange. In that case the
			// character rests and heals; otherwise it withdraws.
			if (seenEnemies.Count <= 0 && !(ganglyon.LastAttacked != null && ganglyon.LastAttacked.getPosition().distanceTo(charak.getPosition())<=ganglyon.MaxActionRange || ganglyon.LastAttacker != null && ganglyon.LastAttacker.getPosition().distanceTo(charak.getPosition())<=ganglyon.MaxActionRange || ganglyon.WarningPosition.X != -1 && ganglyon.WarningPosition.distanceTo(charak.getPosition())<=ganglyon.MaxActionRange)) {
				short bonusForHere = map.getTileType(charak.getPosition()).effectModifier;
				short healingHere = computeHpHealing(charak.getAction(0));
				short newHealingHere = computeHpHealing(charak.getAction(1));
				for (int i=0; i<possibleMoveTargets[0].Count; i++) {
					// Tile effect difference against the current tile, clamped to -2..2; for
					// example, 5 - 1 = 4 becomes 2.
					ratings[i] += cutTo((short) (map.getTileType((Coordinate) possibleMoveTargets[0][i]).effectModifier - bonusForHere), -2, 2);
					
					short healingThERe = computeHpRegeneration((short) (int)restAPs[i]);
					byte kind = (byte) possibleMoveTargets[1][i];
					bool dontUseIT = false;
					// Use the first action on the target tile itself when its healing beats plain
					// regeneration there and the target allows it: byte 1, or byte 3 with the
					// first action healing more than the second. Regeneration from the APs left
					// after the action's cost is added too.
					if ((healingHere > healingThERe) && (kind == 1 || (kind == 3 && (healingHere > newHealingHere)))) {
						dontUseIT = true;
						bestActionNumber[i] = 1;
						bestActionTargets[i] = (Coordinate) possibleMoveTargets[0][i];
						ratings[i] += healingHere;
						ratings[i] += computeHpRegeneration((short) ((int)restAPs[i] - charak.getAction(0).getApCost()));
					} else if ((newHealingHere > healingThERe)  && (kind == 2 || (kind == 3  && (newHealingHere > healingHere)))) {
						dontUseIT = true;
						bestActionNumber[i] = 2;
						bestActionTargets[i] = (Coordinate) possibleMoveTargets[0][i];
						ratings[i] += newHealingHere;
						ratings[i] += computeHpRegeneration((short) ((int)restAPs[i] - charak.getAction(1).getApCost()));
					}
					
					// With no healing action chosen, the target earns only the regeneration from
					// its remaining APs.
					if (!dontUseIT) {
						bestActionNumber[i] = 0;
						ratings[i] += healingThERe;
					}
				}
			} else {
				writeOutput("* really withdrawing *");
				short bonusForHere = map.getTileType(charak.getPosition()).effectModifier;
				for (int i=0; i<possibleMoveTargets[0].Count; i++) {
					ratings[i] += cutTo((short) (map.getTileType((Coordinate) possibleMoveTargets[0][i]).effectModifier - bonusForHere), -2, 2);
					Coordinate newPos = (Coordinate) possibleMoveTargets[0][i];
					// The target coordinate indexes threatMap directly; null means no threat to
					// subtract.
					if (threatMap[newPos.X,newPos.Y] != null) {
						ratings[i] -= (short) threatMap[newPos.X,newPos.Y].combinedThreats();
					}
					for (int e=0; e<seenEnemies.Count; e++) {
						Coordinate enemyPos = ((Charakter) seenEnemies[e]).getPosition();
						int oldDis = charak.getPosition().distanceTo(enemyPos);
						// Two points per step gained away from each seen enemy, and two lost per
						// step toward one.
						ratings[i] += (short) (2*(newPos.distanceTo(enemyPos) - oldDis));
					}
					if (ganglyon.LastAttacker != null) {
						ratings[i] += (short) (ganglyon.LastAttacker.getPosition().distanceTo((Coordinate) possibleMoveTargets[0][i])-ganglyon.LastAttacker.getPosition().distanceTo(charak.getPosition()));
					}
					for (int f=0; f<seenAllies.Count; f++) {
						Coordinate friendPos = ((Charakter) seenAllies[f]).getPosition();
						int oldDis = charak.getPosition().distanceTo(friendPos);
						// Half a point per step closer to an ally; integer division truncates, so
						// (5 - 4)/2 adds 0 and (5 - 3)/2 adds 1.
						ratings[i] += (short) ((oldDis - newPos.distanceTo(friendPos))/2);
					}
				}
			}
		}
		
		/// <summary>
		/// Expected HP gain: the average of the minimum and maximum heal, plus the resist-scaled
		/// per-round change, half of that again per round of duration, and a regeneration term of
		/// HpRegChange * factor * 0.4 * MaxHP * Duration. Each term is truncated to short
		/// separately.
		/// </summary>
		private static short computeHpHealing(Action act) 
		{
			short healing = 0;
			if (act.hasHpHealing()) {
				healing += (short) ((act.getMinHpHeal() + act.getMaxHpHeal())/2);
			}
			if (act.hasTemporaryEffect()) {
				float mod = Constants.RESISTENCY_EFFECT_FACTORS[(byte) charak.getResistency(act.getTempEffectType())];
				float modValue = act.getTempEffect().HpRoundChange * mod;
				healing += (short) (modValue);
				healing += (short) (act.getTempEffect().Duration*modValue*.5f);
				healing += (short) (act.getTempEffect().HpRegChange*mod*.4f*charak.MaxHP*act.getTempEffect().Duration);
			}
			return healing;
		}
			
			
		private static void pursuit() 
		{
			// The destination starts at the warning position and is replaced by the last
			// attacker's, then the last attacked's position, whenever that one is no farther away.
			Coordinate dest = ganglyon.WarningPosition;
			int approx = charak.getPosition().distanceTo(ganglyon.WarningPosition);
			if (ganglyon.LastAttacker != null && charak.getPosition().distanceTo(ganglyon.LastAttacker.getPosition())<=approx) {
				dest = ganglyon.LastAttacker.getPosition();
				approx = charak.getPosition().distanceTo(ganglyon.LastAttacker.getPosition());
			}
			if (ganglyon.LastAttacked != null && charak.getPosition().distanceTo(ganglyon.LastAttacked.getPosition())<=approx) {
				dest = ganglyon.LastAttacked.getPosition();
				approx = charak.getPosition().distanceTo(ganglyon.LastAttacked.getPosition());
			}
			int furthestReduction = 0;
			for (int i=0; i<ratings.Length; i++) {
				// The rating is the number of steps this target gains toward the destination;
				// negative means it moves away.
				int newNaher = approx-dest.distanceTo((Coordinate) possibleMoveTargets[0][i]);
				if (newNaher>furthestReduction) furthestReduction = newNaher;
				ratings[i] = (short) newNaher;
				bestActionNumber[i] = 0;
			}
			// If no target gets closer, the warning is cleared and followOrders runs. Depending on
			// the order type, followOrders adds to these ratings or overwrites them.
			if (furthestReduction<=0) {
				ganglyon.WarningPosition = new Coordinate(-1,-1);
				followOrders();
			}
		}
			
			
		private static void fight() 
		{
			writeOutput("* fighting *");
			short bonusForHere = map.getTileType(charak.getPosition()).effectModifier;
			for (int i=0; i<ratings.Length; i++) {
				// Under block orders only the first target is rated and all others get -1000;
				// followOrders' block branch treats that first target as not moving.
				if (i>=1 && ganglyon.Orders == Ganglyon.OrderType.block) {
					for (int j=1; j<ratings.Length; j++) ratings[j] = -1000;
					return;
				}
				ratings[i] += cutTo((short) (map.getTileType((Coordinate) possibleMoveTargets[0][i]).effectModifier - bonusForHere), -2, 2);
				Coordinate newPos = (Coordinate) possibleMoveTargets[0][i];
				if (threatMap[newPos.X,newPos.Y] != null) {
					// Threat at the target is weighed by two thirds of Egoism.
					ratings[i] -= (short) (0.6667f*ganglyon.Egoism*threatMap[newPos.X,newPos.Y].combinedThreats());
				}
				// A tenth of a point per remaining AP, truncated, so 9 APs add 0 and 10 add 1.
				ratings[i] += (short) (0.1f*(int)restAPs[i]);
				
				// Also fills bestActionNumber and bestActionTargets for this target.
				short value = computeActionEffect(i);
				if (value < 0) {
					bestActionNumber[i] = 0; // = no action
				} else {
					ratings[i] += value;
				}
			}
		}
		
		private static void followOrders() 
		{
			writeOutput("* following orders *");
			// Block: a fixed 100 for the first target and -1000 for the rest, so the character
			// stays put and only acts.
			if (ganglyon.Orders == Ganglyon.OrderType.block) {
				ratings[0] = 100;
				if (computeActionEffect(0) < 0) { // don't move, if nothing possible
					bestActionNumber[0] = 0;
				}
				for (int i=1; i<ratings.Length; i++) ratings[i] = -1000;
			} else if (ganglyon.Orders == Ganglyon.OrderType.guard) {
				// Guard: two points per step closer to PivotPosition, plus the value of the best
				// action from that target.
				int approx = charak.getPosition().distanceTo(ganglyon.PivotPosition);
				for (int i=0; i<ratings.Length; i++) {
					ratings[i] += (short) (2*(approx-ganglyon.PivotPosition.distanceTo((Coordinate) possibleMoveTargets[0][i])));
					short value = computeActionEffect(i);
					if (value < 0) {
						bestActionNumber[i] = 0;
					} else {
						ratings[i] += value;
					}
				}
			} else if (ganglyon.Orders == Ganglyon.OrderType.roam) {
				// roam, explore and patrol return early whenever some target offers a positive
				// action; those action values then decide the move.
				if (actionAdvised()) return;
				// Inside RoamMaxRange, targets within range get a random 0–999 and those beyond
				// get -1000. Outside the range, the character heads back at three points per step
				// gained toward the pivot.
				if (charak.getPosition().distanceTo(ganglyon.PivotPosition)<ganglyon.RoamMaxRange) {
					for (int i=0; i<ratings.Length; i++) {
						int newvDistance = ganglyon.PivotPosition.distanceTo((Coordinate) possibleMoveTargets[0][i]);
						if (newvDistance > ganglyon.RoamMaxRange) {
							ratings[i] = -1000;
						} else ratings[i] += (short) Constants.randomizer.Next(1000);
					}
				} else {
					int approx = charak.getPosition().distanceTo(ganglyon.PivotPosition);
					for (int i=0; i<ratings.Length; i++) {
						ratings[i] += (short) (3*(approx-ganglyon.PivotPosition.distanceTo((Coordinate) possibleMoveTargets[0][i])));
					}
				}
			} else if (ganglyon.Orders == Ganglyon.OrderType.explore) {
				if (actionAdvised()) return;
				for (int i=0; i<ratings.Length; i++) ratings[i] += (short) Constants.randomizer.Next(1000);
			} else if (ganglyon.Orders == Ganglyon.OrderType.patrol) {
				if (actionAdvised()) return;
				Coordinate lastWayPoint = map.getWayPoint(ganglyon.getCurrentWayPoint());
				int approx = charak.getPosition().distanceTo(lastWayPoint);
				// A waypoint already reached is passed over before rating.
				if (approx <= 0) {
					ganglyon.procedeToNextWayPoint();
					lastWayPoint = map.getWayPoint(ganglyon.getCurrentWayPoint());
					approx = charak.getPosition().distanceTo(lastWayPoint);
				}
				int furthestReduction = approx;
				for (int i=0; i<ratings.Length; i++) {
					int newNaher = lastWayPoint.distanceTo((Coordinate) possibleMoveTargets[0][i]);
					if (newNaher < furthestReduction) furthestReduction = newNaher;
					ratings[i] = (short) (3*(approx-newNaher));
				}
				// If no target gets closer than the current distance, the next waypoint is taken
				// and every target is rated again; for example, current 4 with best 4 switches.
				if (!(furthestReduction < approx)) {
					ganglyon.procedeToNextWayPoint();
					lastWayPoint = map.getWayPoint(ganglyon.getCurrentWayPoint());
					approx = charak.getPosition().distanceTo(lastWayPoint);
					for (int i=0; i<ratings.Length; i++) {
						int newNaher = lastWayPoint.distanceTo((Coordinate) possibleMoveTargets[0][i]);
						ratings[i] = (short) (3*(approx-newNaher));
					}
				}
			}
		}
		
		/// <summary>
		/// Adds every positive action value to ratings and clears the action on the other targets;
		/// returns whether any positive value was found.
		/// </summary>
		private static bool actionAdvised() 
		{
			bool foundSomething = false;
			for (int i=0; i<ratings.Length; i++) {
				short value = computeActionEffect(i);
				if (value <= 0) {
					bestActionNumber[i] = 0;
				} else {
					ratings[i] += value;
					foundSomething = true;
				}
			}
			return foundSomething;
		}
		
		private static void endLook() 
		{
			// A local four-entry array, one per Direction value 0..3, that hides the ratings
			// field.
			short[] ratings = new short[4];
			for (sbyte i=0; i<4; i++) {
				ratings[i] = eLHelper((Direction) i);
			}
			ThreatTile threatHere = threatMap[charak.getPosition().X,charak.getPosition().Y];
			if (threatHere != null && threatHere.combinedThreats() > 0) {
				short[] threatModifier = threatHere.getThreats();
				int biggestThreatValue = getBiggestElement(threatModifier);
				// Adds the largest single threat on the current tile to the direction toward where
				// that threat comes from. Direction.none, for example an origin on this very tile,
				// adds nothing.
				Direction threatDirection = charak.getPosition().directionTo(threatHere.getThreatOrigins()[biggestThreatValue]);
				if (threatDirection!=Direction.none) ratings[(int) threatDirection] += threatModifier[biggestThreatValue];
			}
			
			bool foundSomething = false;
			for (int i=0; i<ratings.Length; i++) {
				if (ratings[i] > 0) {
					foundSomething = true;
					break;
				}
			}
			// With no positive facing score, the character faces the first seen enemy, or else the
			// first seen ally. A warning character instead adds 2 modulo 4 to that direction
			// value.
			if (!foundSomething) {
				if (seenEnemies.Count > 0) {
					charak.LookingTo = charak.getPosition().directionTo(((Charakter) seenEnemies[0]).getPosition());
				} else if (seenAllies.Count > 0) {
					charak.LookingTo = charak.getPosition().directionTo(((Charakter) seenAllies[0]).getPosition());
					if (ganglyon.Warns) { // just parry friends cover, since their don't have equal ganglyons
						charak.LookingTo = (Direction) (((sbyte) charak.LookingTo+2) % 4);
					}
				} // else keep looking (to say toward the direction you've come from)
			} else {
				charak.LookingTo = (Direction) getBiggestElement(ratings);
			}
		}
		
		/// <summary>
		/// Scores facing dir: a blocked back (off map, graphic object or teammate) earns 8 and each
		/// blocked side 4, so a covered back outweighs one covered side. Front and back tiles
		/// holding a graphic object and no enemy add their clamped tile effect difference, for at
		/// most 20. An unknown direction returns short.MinValue.
		/// </summary>
		private static short eLHelper(Direction dir) 
		{
			short soll = 0;
			Coordinate here = charak.getPosition();
			Coordinate front, back, side, otherSide;
			if (dir == Direction.up) {
				front = new Coordinate(here.X, here.Y-1);
				back = new Coordinate(here.X, here.Y+1);
				side = new Coordinate(here.X-1, here.Y);
				otherSide = new Coordinate(here.X+1, here.Y);
			} else if (dir == Direction.down) {
				front = new Coordinate(here.X, here.Y+1);
				back = new Coordinate(here.X, here.Y-1);
				side = new Coordinate(here.X-1, here.Y);
				otherSide = new Coordinate(here.X+1, here.Y);
			} else if (dir == Direction.left) {
				front = new Coordinate(here.X-1, here.Y);
				back = new Coordinate(here.X+1, here.Y);
				side = new Coordinate(here.X, here.Y+1);
				otherSide = new Coordinate(here.X, here.Y-1);
			} else if (dir == Direction.right) {
				front = new Coordinate(here.X+1, here.Y);
				back = new Coordinate(here.X-1, here.Y);
				side = new Coordinate(here.X, here.Y-1);
				otherSide = new Coordinate(here.X, here.Y+1);
			} else {
				return short.MinValue;
			}
			
			if (!map.isValidCoordinate(back) || map.getGraphicObject(back)!=null || (map.getCharakterAt(back)!=null && map.getCharakterAt(back).Team==charak.Team)) soll+=8;
			if (!map.isValidCoordinate(side) || map.getGraphicObject(side)!=null || (map.getCharakterAt(side)!=null && map.getCharakterAt(side).Team==charak.Team)) soll+=4;
			if (!map.isValidCoordinate(otherSide) || map.getGraphicObject(otherSide)!=null || (map.getCharakterAt(otherSide)!=null && map.getCharakterAt(otherSide).Team==charak.Team)) soll+=4;
			short bonusForHere = map.getTileType(charak.getPosition()).effectModifier;
			if (map.isValidCoordinate(front) &&  map.getGraphicObject(front)!=null && (map.getCharakterAt(front)==null || map.getCharakterAt(front).Team==charak.Team)) {
				soll += cutTo((short) (map.getTileType(front).effectModifier - bonusForHere), -2, 2);
			}
			if (map.isValidCoordinate(back) && map.getGraphicObject(back)!=null  && (map.getCharakterAt(back)==null || map.getCharakterAt(back).Team==charak.Team)) {
				soll += cutTo((short) (map.getTileType(back).effectModifier - bonusForHere), -2, 2);
			}
			return soll;
		}
		
		
		// heal computing
		private static short computeHpRegeneration(short actionPoints)
		{
			// Regeneration is the spent share of MaxAP times MaxHP times HpRegRate, capped at
			// missing HP; for example, 5 of 10 AP, MaxHP 40 and rate 1 give 20, but at HP 30 only
			// 10.
			if (charak.HpRegRate==0 || actionPoints<=0) return 0;
			
			float wie = (float) actionPoints / (float) charak.MaxAP;
			short healing = (short) ((charak.MaxHP*wie) * charak.HpRegRate);
			
			if (charak.HP + healing > charak.MaxHP) return (short) (charak.MaxHP - charak.HP);
			return healing;
		}
		
		private static short computeSpRegeneration(Charakter charak, short actionPoints)
		{
			// Same computation as computeHpRegeneration, applied to SP for the character passed
			// in.
			if (charak.SpRegRate==0 || actionPoints<=0) return 0;
			
			float wie = (float) actionPoints / (float) charak.MaxAP;
			short healing = (short) ((charak.MaxSP*wie) * charak.SpRegRate);
			
			if (charak.SP + healing > charak.MaxSP) return (short) (charak.MaxSP - charak.SP);
			return healing;
		}
		
		// action computing
		private static short computeActionEffect(int probedTileIndex)
		{		
			// Rates the best action from this target according to its byte: the first action, the
			// second, or the higher of both, with ties going to the second. It records the action
			// number and hit field, and clears the number when no field scored (X == -1).
			Coordinate probe = (Coordinate) possibleMoveTargets[0][probedTileIndex];
			if ((byte) possibleMoveTargets[1][probedTileIndex] == 0) {
				return 0;
			} else {
				short rateAction = 0;
					
				if ((byte) possibleMoveTargets[1][probedTileIndex] == 1) {
					short[] temp = cAEhelp(probe, charak.getAction(0));
					rateAction = temp[0];
					bestActionNumber[probedTileIndex] = 1;
					bestActionTargets[probedTileIndex] = new Coordinate(temp[1],temp[2]);
				} else if ((byte) possibleMoveTargets[1][probedTileIndex] == 2) {
					short[] temp = cAEhelp(probe, charak.getAction(1));
					rateAction = temp[0];
					bestActionNumber[probedTileIndex] = 2;
					bestActionTargets[probedTileIndex] = new Coordinate(temp[1],temp[2]);
				} else {
					short[] temp0 = cAEhelp(probe, charak.getAction(0));
					short[] temp1 = cAEhelp(probe, charak.getAction(1));
					if (temp0[0] > temp1[0]) {
						rateAction = temp0[0];
						bestActionNumber[probedTileIndex] = 1;
						bestActionTargets[probedTileIndex] = new Coordinate(temp0[1],temp0[2]);
					} else {
						rateAction = temp1[0];
						bestActionNumber[probedTileIndex] = 2;
						bestActionTargets[probedTileIndex] = new Coordinate(temp1[1],temp1[2]);
					}
				}
				if (bestActionTargets[probedTileIndex].X == -1) bestActionNumber[probedTileIndex] = 0;
				return rateAction;
			}
		}
		/// <summary>
		/// For each field the action can reach from source, sums a score over every character in
		/// its hit coordinates that the team can see and the action may hit. Returns {score, X, Y}
		/// of the best field, or {0, -1, -1} when nothing scores above 0.
		/// </summary>
		private static short[] cAEhelp(Coordinate source, Action action) {
			ArrayList reachable = Constants.reachTree.getReachableFields(map, source, action);
			
			int bestChoice = 0;
			Coordinate bestHit = new Coordinate(-1, -1);
			for (int i=0; i<reachable.Count; i++) {
				Coordinate[] hits = action.getHitCoords(map, source, (Coordinate) reachable[i]);
				int choice = 0;
				for (int hit=0; hit<hits.Length; hit++) {
					Charakter hurting = map.getCharakterAt(hits[hit]);
					if (hurting == null || !map.getSeen(hits[hit], charak.Team)) continue;
					if ((hurting.Team == charak.Team && !action.getHitsTeamMates()) || (hurting.Team != charak.Team && !action.getHitsEnemies())) continue;
							
					// get hit chance
					float positive = 0f, negative = 0f;
					float attPoints = action.getAttackPoints() + map.getTileType(source).attackPointModifier;
					float evsPoints = hurting.EvasionPoints + map.getTileType(hits[hit]).attackPointModifier;
					float hitRate = (5*attPoints/(6*evsPoints));
					if (hitRate <= 0) continue;
					if (hitRate >= 1f) hitRate = 1f;
					
					Direction lookingTo = hurting.LookingTo;
					Direction attackedFrom = source.directionTo(hits[hit]);
					float crit = action.getCriticalHitPossibility()/1000f;
					// Crit chance is multiplied by BACKSTAB_FACTOR when the attack direction
					// equals the target's facing, and by SIDEATTACK_FACTOR when the two direction
					// values differ by exactly one.
					if (attackedFrom == lookingTo) crit*=Constants.BACKSTAB_FACTOR; else if ((sbyte) attackedFrom - (sbyte) lookingTo == 1 || (sbyte) attackedFrom - (sbyte) lookingTo == -1) crit*=Constants.SIDEATTACK_FACTOR;
					
					// get hit effects
					if (action.hasAttack()) {
						for (int t=0; t<4; t++) {
							float newdamage = (action.getAttack((enmActionTypes) t)[0] + action.getAttack((enmActionTypes) t)[1])/2f;
							
							float normalHit = newdamage*Constants.RESISTENCY_EFFECT_FACTORS[(byte) hurting.getResistency(t)] - hurting.BasicArmor*Constants.RESISTENCY_ARMOR_FACTORS[(byte) hurting.getResistency(t)];
							if (normalHit < 0) normalHit = 0;
							float criticalHit = newdamage*Constants.CRITICAL_HIT_DAMAGE_FACTOR*Constants.RESISTENCY_EFFECT_FACTORS[(byte) hurting.getResistency(t)] - hurting.BasicArmor*Constants.CRITICAL_HIT_ARMOR_FACTOR*Constants.RESISTENCY_ARMOR_FACTORS[(byte) hurting.getResistency(t)];
							if (criticalHit < 0) criticalHit = 0;
							
							// Expected damage makes positive negative, so harm reduces a
							// teammate's score and raises an enemy's.
							positive -= (1-crit)*normalHit + crit*criticalHit;
						}
					}
					if (action.hasHpHealing()) positive += Math.Min((int) action.getAverageHpHealing(), hurting.MaxHP - hurting.HP);
					// SP and armor gains help the one hit, so they count for the choice on teammates
					// and against it on enemies.
					float side = hurting.Team == charak.Team ? 1f : -1f;
					if (action.hasSpHealing()) negative += side * 0.5f * Math.Min((int) action.getAverageSpHealing(), hurting.MaxSP - hurting.SP);
					
					TemporaryEffect newEff = action.getTempEffect();
					if (action.hasTemporaryEffect()) {
						float resist = Constants.RESISTENCY_EFFECT_FACTORS[(byte) hurting.getResistency(action.getTempEffectType())];
						if (resist > 0) {
							if (newEff.ArmorChange != 0) {
								if (newEff.ArmorChange > 0) negative += side * newEff.ArmorChange * resist * 2f;
								else {
									// Armor loss is limited to the target's BasicArmor and
									// weighted three times.
									float damBarr = Math.Max((int) (resist * newEff.ArmorChange), -hurting.BasicArmor);
									negative += side * damBarr * 3f;
								}
							}
							float heal = newEff.HpRoundChange * resist;
							positive += heal;
							positive += action.getTempEffect().Duration*heal*0.5f;
							float regchange = 0.5f * newEff.SpRoundChange * resist;
							negative += side * action.getTempEffect().Duration * regchange * 0.25f;
							if (newEff.ChangeTeam && hurting.Team != charak.Team) {
								negative += 30f;
							}
						}
					}
					// An expected hit above current HP earns a 10-point bonus.
					if (-positive > hurting.HP) {
						// might kill enemies
						negative += 10f;
					}
					
					// A visible, unaccomplished objective to kill this character multiplies its
					// score by ObjectiveFactor, plus 10 more if that objective alone is
					// sufficient.
					Objective[] myTargets = map.getAllObjectives(charak.Team);
					for (int obj=0; obj<myTargets.Length; obj++) {
						if (myTargets[obj].Accomplished || myTargets[obj].isHidden()) continue;
						if (myTargets[obj] is CharakterObjective) {
							if (((CharakterObjective) myTargets[obj]).Moriturus == hurting) {
								positive *= ganglyon.ObjectiveFactor;
								if (myTargets[obj].isSufficient()) {
									negative += 10f;
								}
							}
						}
					}
					
					// weigh it out
					if (hurting.Team == charak.Team) {
						float resAction = (positive+negative) * hitRate;
						if (hurting == charak) {
							choice += (int) (resAction * ganglyon.Egoism);
						} else {
							choice += (int) (resAction * ganglyon.Comradeship);
						}
					} else {
						// For enemies the sign flips: 10 expected damage at hitRate 0.5 and
						// Fierceness 2 gives -(-10)*0.5*2 = +10.
						choice -= (int) ((positive-negative) * hitRate * ganglyon.Fierceness);
					}
				}
				// Strict > leaves fields scoring 0 unpicked, so bestHit stays (-1,-1).
				if (choice > bestChoice) {
					bestChoice = choice;
					bestHit = (Coordinate) reachable[i];
				}
			}
			short[] ret = new short[3];
			ret[0] = (short) bestChoice; ret[1] = (short) bestHit.X; ret[2] = (short) bestHit.Y;
			return ret;
		}
			
			
		// helper stuff
		
		private static short cutTo(short toCut, short lowerBound, short upperBound) {
			// Clamps toCut into the range lowerBound to upperBound.
			if (toCut < lowerBound) return lowerBound;
			else if (toCut > upperBound) return upperBound;
			else return toCut;
		}
			
		/// <summary>
		/// Returns the first index of the largest value, or 0 for an empty array.
		/// </summary>
		private static int getBiggestElement(short[] toFindIn) {
				int biggest = 0;
				short what = short.MinValue;
				for (int i=0; i<toFindIn.Length; i++) {
					if (toFindIn[i]>what) {
						what = toFindIn[i];
						biggest = i;
					}
				}
				return biggest;
		}
		
		private static void writeOutput(string output) 
		{
			// Logs the tick count and the character's name ahead of each message.
			Console.WriteLine(Environment.TickCount + ": " + charak.Name + ": " + output);
		}
		
		
		
		#region ThreatMap-subclass
		/// <summary>
		/// Per-tile record of threatening enemies held in three parallel lists: enemy, origin
		/// position and threat value.
		/// </summary>
		private class ThreatTile
		{
			ArrayList threateners;
			ArrayList threatPosition;
			ArrayList threatValues;
			public ThreatTile()
			{
				threateners = new ArrayList(2);
				threatPosition = new ArrayList(2);
				threatValues = new ArrayList(2);
			}
			
			/// <summary>
			/// Returns 0 for a character not listed.
			/// </summary>
			public short threatens(Charakter me) 
			{
				for (int i=0; i<threateners.Count; i++) if ((Charakter) threateners[i] == me) return (short) threatValues[i];
				return 0;
			}
			/// <summary>
			/// For an enemy already listed, keeps the higher value and its origin; otherwise
			/// appends all three entries.
			/// </summary>
			public void threats(Charakter who, short nuThreat, Coordinate from) 
			{
				for (int i=0; i<threateners.Count; i++) {
					if ((Charakter) threateners[i] == who) {
						if ((short) threatValues[i] < nuThreat) {
							threatValues[i] = nuThreat;
							threatPosition[i] = from;
						}
						return;
					}
				}
				// not rated yet
				threateners.Add(who);
				threatValues.Add(nuThreat);
				threatPosition.Add(from);
			}
			
			public int combinedThreats() 
			{
				int sum = 0;
				for (int i=0; i<threatValues.Count; i++) {
					// Summed as int, so many short values do not overflow.
					sum+=(short) threatValues[i];
				}
				return sum;
			}
			
			public short[] getThreats()
			{
				// Copies in list order, matching getThreatOrigins index for index.
				short[] ret = new short[threatValues.Count];
				for (int i=0; i<ret.Length; i++) ret[i] = (short) threatValues[i];
				return ret;
			}
			
			public Coordinate[] getThreatOrigins()
			{
				Coordinate[] ret = new Coordinate[threatPosition.Count];
				for (int i=0; i<ret.Length; i++) ret[i] = (Coordinate) threatPosition[i];
				return ret;
			}
		}
		#endregion
	}
}
