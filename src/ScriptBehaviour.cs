/*
 * Picks where a computer-controlled character should move next. getScriptMoveTarget first asks
 * chooseAlarm whether a character of the same team and nonzero group holds a recent alarm. If one
 * does, the character heads there; otherwise it follows its idle behaviour using behaviourPoints.
 * Both paths end in getWaypointTo, which turns a distant target into the reachable field closest
 * to it. Alarms are shared state: setAlarm stores a coordinate and tick on one instance, and the
 * group's members read them through AlarmCoordinate and AlarmTime.
 */
using System;
using System.Collections;

namespace PoRoBa
{
	public class ScriptBehaviour
	{
		private enum enmIdleBehaviour : byte {standGround, guard, roam, guardPatrol, fastPatrol, explore};

		private enmIdleBehaviour idleBehaviour;
		/// <summary>
		/// Fixed positions for the idle behaviour: guard and roam use only index 0, while the
		/// patrol modes cycle through all of them.
		/// </summary>
		private Coordinate[] behaviourPoints;

		private byte myGroup;
		public byte Group
		{
			get {return myGroup;}
		}

		/// <summary>
		/// Index into behaviourPoints of the patrol point currently headed for; it wraps to 0 after
		/// the last point.
		/// </summary>
		private int nextBehaviourPoint;

		private Coordinate alarmCoordinate;
		public Coordinate AlarmCoordinate
		{
			get {return alarmCoordinate;}
		}

		private uint alarmTime;
		public uint AlarmTime
		{
			get {return alarmTime;}
		}

		/// <summary>
		/// Alarms count for this many world ticks after they were raised.
		/// </summary>
		private int alarmActiveTime = 100;
		private ScriptBehaviour(enmIdleBehaviour idleBehaviour, Coordinate[] behaviourPoints, byte group)
		{
			this.idleBehaviour = idleBehaviour;
			this.behaviourPoints = behaviourPoints;
			myGroup = group;
			// Starts with no alarm, so chooseAlarm ignores this instance until setAlarm is called.
			alarmCoordinate = Coordinate.invalidCoord;
		}

		/// <summary>
		/// Raises an alarm for the whole group; worldTime is later compared with game.WorldTicks so
		/// the alarm expires after alarmActiveTime ticks.
		/// </summary>
		public void setAlarm(Coordinate nuAlarmCoordinate, uint worldTime)
		{
			alarmCoordinate = nuAlarmCoordinate;
			alarmTime = worldTime;
		}

		public Coordinate getScriptMoveTarget(Game game, Map map, Charakter charak)
		{
			// Standing ground never moves, not even toward an alarm; invalidCoord means no move.
			if (idleBehaviour == enmIdleBehaviour.standGround)
				return Coordinate.invalidCoord;

			Coordinate target;
			target = chooseAlarm(game, map, charak);
			if (target.isValid())
			{
				return getWaypointTo(game, map, charak, target, false);
			}

			if (idleBehaviour == enmIdleBehaviour.guard)
			{
				Coordinate myPos = charak.getPosition();

				if (myPos.equals(behaviourPoints[0]))
					return Coordinate.invalidCoord;else 
					return getWaypointTo(game, map, charak, behaviourPoints[0], false);
			}else if (idleBehaviour == enmIdleBehaviour.roam)
			{
				// Next(100) yields 0 to 99, so about 30 percent of calls stay put.
				if (Constants.randomizer.Next(100) < 30)
					return Coordinate.invalidCoord;

				// Candidates lie within SeeRange of the roam centre behaviourPoints[0], not of the
				// current position, so the character wanders around that point.
				ArrayList targetables = Constants.reachTree.getSurroundingFields(map, behaviourPoints[0], charak.SeeRange, true);
				Coordinate target2 = (Coordinate)targetables[Constants.randomizer.Next(targetables.Count)];
				return getWaypointTo(game, map, charak, target2, true);
			}else if (idleBehaviour == enmIdleBehaviour.guardPatrol ||
				idleBehaviour == enmIdleBehaviour.fastPatrol)
			{
				Coordinate myPos = charak.getPosition();

				// The index advances only once the current point is reached; with three points,
				// index 2 wraps back to 0.
				if (myPos.equals(behaviourPoints[nextBehaviourPoint]))
					nextBehaviourPoint = (nextBehaviourPoint+1) % behaviourPoints.Length;

				// guardPatrol passes true and keeps the reserve; fastPatrol may use every
				// reachable field.
				return getWaypointTo(game, map, charak, behaviourPoints[nextBehaviourPoint], idleBehaviour == enmIdleBehaviour.guardPatrol);
			}else if (idleBehaviour == enmIdleBehaviour.explore)
			{
				// A fresh random target inside the map bounds is drawn on each call.
				return getWaypointTo(game, map, charak, new Coordinate(Constants.randomizer.Next(map.getLowerRight().X), Constants.randomizer.Next(map.getLowerRight().Y)), false);
			}

			throw new InvalidOperationException("unexpected default-case in \"ScriptBehaviour\"");
		}

		private Coordinate getWaypointTo(Game game, Map map, Charakter charak, Coordinate target, bool actionReserve)
		{
			// canBeReached[0] holds the reachable coordinates and canBeReached[1] a parallel byte
			// for each of them.
			ArrayList[] canBeReached = charak.getLegalTargets(map);

			int bestDist = int.MaxValue;
			int chosenIndex = -1;
			int dist;
			for (int i = 0; i < canBeReached[0].Count; i++)
			{
				// With actionReserve set, fields whose byte entry is 0 are skipped.
				if (actionReserve && (byte)canBeReached[1][i] == 0)
					continue;

				dist = ((Coordinate)canBeReached[0][i]).distanceTo(target);
				if (dist < bestDist)
				{
					chosenIndex = i;
					bestDist = dist;
				}
			}

			if (chosenIndex < 1)
				return Coordinate.invalidCoord;

			return (Coordinate)canBeReached[0][chosenIndex];
		}
		
		private Coordinate chooseAlarm(Game game, Map map, Charakter whoAmI)
		{
			//look for alarms, that can be reached
			ArrayList alarms = new ArrayList();
			ArrayList alarmTimes = new ArrayList();
			ArrayList distances = new ArrayList();

			Charakter[] all = game.getAllCharakters();
			int myDistance;
			for (int i = 0; i < all.Length; i++)
			{
				// Characters in group 0 neither share nor receive alarms. The caller is itself in
				// the list, so its own alarm counts too.
				if (all[i].Team == whoAmI.Team && all[i].ScriptBehaviour.Group != 0 &&
					all[i].ScriptBehaviour.Group == myGroup)
				{
					Coordinate alarm = all[i].ScriptBehaviour.AlarmCoordinate;
					// Alarms older than alarmActiveTime ticks are ignored.
					if (alarm.isValid() && game.WorldTicks - all[i].ScriptBehaviour.AlarmTime < alarmActiveTime)
					{
						alarms.Add(all[i].ScriptBehaviour.AlarmCoordinate);
						alarmTimes.Add(all[i].ScriptBehaviour.AlarmTime);
						distances.Add(all[i].ScriptBehaviour.AlarmCoordinate.distanceTo(whoAmI.getPosition()));
					}
				}
			}

			if (alarms.Count <= 0)
				return Coordinate.invalidCoord;

			//what's the best alarm?
			int bestDist = int.MaxValue;
			int chosenIndex = -1;
			int thisDist;
			for (int i = 0; i < alarms.Count; i++)
			{
				thisDist = 0;
				// The cast unboxes to ushort, so the value stored from distanceTo must be a
				// ushort.
				myDistance = (ushort)distances[i];
				thisDist += myDistance;
				// Subtracting the raise tick favours newer alarms one-for-one against distance. An
				// alarm at distance 4 raised at tick 50 scores 4-51 = -47. One at distance 6
				// raised at tick 55 scores 6-56 = -50 and wins.
				thisDist += -1-(int)(uint)alarmTimes[i];
				if (thisDist < bestDist)
				{
					chosenIndex = i;
					bestDist = thisDist;
				}
			}

			if (chosenIndex < 0)
				return Coordinate.invalidCoord;

			return (Coordinate)alarms[chosenIndex];
		}
	}
}
