/*
 * Keeps a bounded, doubly linked history of game events on the current map and gives each team
 * only the entries it could see. Logger turns three kinds of input into entries: a round start, a
 * character's death, and an action result. An action result becomes one ActionLogEntry for each
 * hit field that holds a character. Every entry goes through add, which links it as the newest and
 * drops the oldest once the count reaches Constants.LOGGER_BUFFER_SIZE. Each entry stores per-team
 * visibility, taken from map.getSeen when it is built. getEntries walks from newest to oldest and
 * filters on that flag, while the LogEntry subclasses render a summary, its color and a rich-text
 * description.
 */
using System;
using System.Collections;

namespace PoRoBa
{
	/// <summary>
	/// a logger for the pororunda map...
	/// </summary>
	public class Logger
	{ 
		#region fields
		/// <summary>
		/// Resolves characters, map events and team visibility for every entry built; setNewMap
		/// swaps it out.
		/// </summary>
		private Map map;
	
		// our log
		private LogEntry oldestEntry;
		/// <summary>
		/// newestEntry is where getEntries starts walking and oldestEntry is where add trims, so
		/// both are null together only while the log is empty.
		/// </summary>
		private LogEntry newestEntry;
		/// <summary>
		/// Must equal the number of entries reachable from newestEntry, because getEntries uses it
		/// as its loop bound and never checks for null.
		/// </summary>
		private int entriesCount;
		#endregion

		#region ctor
		public Logger(Map map)
		{
			this.map = map;
			oldestEntry = null;
			newestEntry = null;
			entriesCount = 0;
		}
		#endregion

		#region public methods
		/// <summary>
		/// Clears the history along with the map, so getEntries never returns an entry that was
		/// built against the previous map.
		/// </summary>
		public void setNewMap(Map newMap)
		{
			map = newMap;
			oldestEntry = null;
			newestEntry = null;
			entriesCount = 0;
		}

		public void addEntries(StartRoundReporter reporter)
		{
			add (new StartLogEntry (reporter, map));
		}

		public void addEntries(Charakter deadCharakter)
		{
			add (new DeadLogEntry (deadCharakter, map));
		}

		/// <summary>
		/// Reads the reporter's per-target arrays in parallel with hitFields, so each must be at
		/// least as long as hitFields. For example, three hit fields with an empty middle one give
		/// two entries.
		/// </summary>
		public void addEntries(ActionResultReporter reporter)
		{
			ActionLogEntry newEntry;
			Charakter newChar;
			MapEvent mEvent;
			for (int i=0; i<reporter.hitFields.Length; i++)
			{
				newEntry = new ActionLogEntry();

				// fill affected part
				newChar = map.getCharakterAt (reporter.hitFields [i]);
				// An empty field is skipped before its entry is added, so that half-filled entry
				// is simply dropped.
				if (newChar == null) continue;

				newEntry.AffectedName  = newChar.Name;
				newEntry.AffectedPic   = newChar.getDetailPic();
				newEntry.AffectedTeam  = newChar.Team;

				// fill in action
				newEntry.actionProjectile = reporter.executedAction.getProjectile ();
				newEntry.actionName = reporter.executedAction.getName ();

				// fill reporter
				newEntry.hitType      = reporter.hitType [i];
				newEntry.attackPoints = (ushort)reporter.attackPoints [i];
				newEntry.evasion      = (ushort)reporter.evasionPoints [i];
				newEntry.damages      = reporter.damage [i];
				newEntry.attacks      = reporter.attack [i];
				newEntry.defencies    = reporter.defence [i];
				newEntry.hpHeal       = reporter.hpHealing [i];
				newEntry.spHeal       = reporter.spHealing [i];
				newEntry.tempEffectReporter = reporter.tempEffect [i];

				// are we seen by some team?
				for (byte j=0; j<4; j++)
				{
                        // Visibility comes from the hit field, not the source, and is checked for
                        // teams 0 to 3, matching LogEntry's four flags.
                        if(map.getSeen(reporter.hitFields[i],j)) newEntry.setVisible(j);
				}

				// fill source part
				newChar = map.getCharakterAt (reporter.source);
				mEvent = map.getMapEvent (reporter.source);
				if (newChar != null && mEvent == null)
				{
					// char
					newEntry.sourcePic  = newChar.getDetailPic();
					newEntry.sourceName = newChar.Name;
					newEntry.sourceTeam = (sbyte)newChar.Team;
				}
				else if (newChar == null && mEvent != null)
				{
					// evil empty men
					newEntry.sourcePic  = mEvent.Image;
					// A map event has no team, so sourceTeam keeps its default of -1, and
					// getLogDescription then leaves the source name uncolored.
					newEntry.sourceName = "map-event";
				}
				else if (newChar != null && mEvent != null)
				{
					// both... (which one performed the action?)
					if (reporter.executedAction == newChar.getAction(0) ||
						reporter.executedAction == newChar.getAction(1))
					{
						// When a character and a map event share the source field, the character
						// is credited only if the executed action equals (==) its action 0 or 1;
						// otherwise the event is credited.
						newEntry.sourcePic  = newChar.getDetailPic();
						newEntry.sourceName = newChar.Name;
						newEntry.sourceTeam = (sbyte)newChar.Team;
					}
					else
					{
						newEntry.sourcePic  = mEvent.Image;
						newEntry.sourceName = "map-event";
					}
				}
				else
				{
					// With no source pic, getLogDescription omits the attacker line entirely.
					newEntry.sourcePic  = null;
					newEntry.sourceName = null;
				}

				// add to log
				add (newEntry);
			}
		}

        /// <summary>
        /// gets the last logEntries that should be visible for the specified team.
        /// </summary>
        /// <param name="count"></param>
        /// <param name="activeTeam"></param>
        /// <returns></returns>
		public LogEntry[] getEntries(int count, byte activeTeam)
		{
			// create array and fill it
			ArrayList buff = new ArrayList (30);
			// Walks newest to oldest and stops after entriesCount steps or once count visible
			// entries are collected. For example, with count 5 and 3 of 10 entries visible to team
			// 2, all 10 are visited and 3 are returned, newest first. A team above 3 yields an
			// empty array.
			LogEntry toAdd = newestEntry;
			for (int i=0; i<entriesCount && buff.Count<count; i++)
			{
				if (toAdd.getVisible(activeTeam)) buff.Add (toAdd);
				toAdd = toAdd.getOlderEntry();
			}

			// fill the buffer
			LogEntry[] res = new LogEntry[buff.Count];
			// Copies the untyped buffer into a typed array and keeps its order.
			for (int i=0; i<res.Length; i++) res[i] = (LogEntry)buff [i];
			return res;
		}
		#endregion

		#region private methods
		/// <summary>
		/// Appends as the newest entry. The check runs after the increment, so the log holds at
		/// most LOGGER_BUFFER_SIZE - 1 entries. On reaching LOGGER_BUFFER_SIZE, the oldest is
		/// unlinked right away.
		/// </summary>
		private void add (LogEntry toAdd)
		{
			// check state...
			if (newestEntry == null)
			{
				// empty...
				newestEntry  = toAdd;
				// A lone entry is both ends of the chain; its own links are left as they are.
				oldestEntry  = toAdd;
				entriesCount = 1;
			}
			else
			{
				// not empty
				newestEntry.setNewerEntry(toAdd);
				// Linking both ways lets getEntries walk older from the newest entry and lets the
				// trim below walk newer from the oldest.
				toAdd.setOlderEntry (newestEntry);
				newestEntry = toAdd;

				entriesCount ++;
				if (entriesCount >= Constants.LOGGER_BUFFER_SIZE)
				{
					// delete oldest entry
					oldestEntry = oldestEntry.getNewerEntry();
					// Clearing the back link detaches the dropped entry, so walking older from the
					// new oldest entry ends at null. If the size were 50, reaching 50 leaves 49
					// entries.
					oldestEntry.setOlderEntry (null);
					entriesCount --;
				}
			}
		}
		#endregion		
	
	
		#region inner class DeadLogEntry
		/// <summary>
		/// Records one character's death; it is visible to every team that sees the dead
		/// character's position at the time it is built.
		/// </summary>
		protected class DeadLogEntry : LogEntry
		{
			// attributes
			private Charakter theDeadOne;

			// ctor
			public DeadLogEntry (Charakter freshlyPassedAway, Map map)
				: base()
			{
				// fill with data
				theDeadOne = freshlyPassedAway;

				affectedName = theDeadOne.Name;
				affectedPic  = theDeadOne.getDetailPic();
				affectedTeam = theDeadOne.Team;

				// visibility
				for (byte i=0; i<4; i++)
				{
					if (map.getSeen (theDeadOne.getPosition(), i)) setVisible (i);
				}
			}

			#region LogEntry overrides
			public override string getSummary()
			{
				// A fixed marker instead of a number, colored by the dead character's team.
				return "X_X";
			}

			public override GAPIcolor getSummaryColor()
			{
				return Constants.TEAM_COLORS[affectedTeam];
			}

			public override GAPIrichText getLogDescription (int width)
			{
				// builder
				RichTextBuilder result = new RichTextBuilder (GAPIcolor.White, SkinLoader.getFont (enmSkinFont.mediumFont));

				// construct description
				result.appendText (affectedName + " has suffered a horrible horroble death!");

				// so what?
				return result.getRichText (width);
			}
			#endregion
		}
		#endregion

		#region inner class ActionLogEntry
		protected class ActionLogEntry : LogEntry
		{
			// source-data
			public GAPIimage sourcePic;
			public string    sourceName;
			/// <summary>
			/// -1 means no known team; only a value of 0 or more colors the attacker name.
			/// </summary>
			public sbyte     sourceTeam = -1;

			// action data
			public GAPIimage actionProjectile;
			public string actionName;

			// result data
			public HitType hitType;
			public ushort attackPoints;
			public ushort evasion;
			/// <summary>
			/// Indexed 0 to 3, with each slot paired with Constants.ATTACK_TYPE_COLORS[i] when the
			/// entry is described.
			/// </summary>
			public int[] damages;
			public int[] attacks;
			public int[] defencies;
			public int hpHeal, spHeal;
			public TemporaryEffectReporter tempEffectReporter;

			// summary
			private int summary;
			/// <summary>
			/// The summary is computed once and cached, so later changes to the public fields do
			/// not alter it.
			/// </summary>
			private bool summaryComputed = false;

			#region ctor
			public ActionLogEntry()
			{
				// addEntries replaces this with the reporter's own array.
				damages  = new int[4];
			}
			#endregion

			#region LogEntry overrides
			public override string getSummary()
			{
				if (hitType == HitType.MISSED) return "missed";
				if (hitType == HitType.NO_ENEMIES || hitType == HitType.NO_TEAMMATES) return "no target";

				computeSummary();
				// Only the size is shown and getSummaryColor carries the sign. For example, hpHeal
				// 5, damages {3,0,4,0} and a temp hpChange of 1 give -1, shown as "1 hp" in red.
				return System.Math.Abs(summary).ToString() + " hp";
			}

			public override GAPIcolor getSummaryColor()
			{

				if (hitType == HitType.MISSED) return GAPIcolor.Yellow;
				if (hitType == HitType.NO_ENEMIES || hitType == HitType.NO_TEAMMATES) return GAPIcolor.LightViolet;

				computeSummary();
				if (summary < 0) return GAPIcolor.Red;
				if (summary > 0) return GAPIcolor.Green;
				return GAPIcolor.White;
			}

			/// <summary>
			/// Net hp change is hpHeal minus the four damages plus the temp effect's hpChange;
			/// spHeal does not count.
			/// </summary>
			private void computeSummary()
			{
				if (summaryComputed) return;

				// hp-difference
				summary = 0;
				summary += hpHeal;
				if (damages != null)
				{
					for (int i=0; i<4; i++) summary -= damages[i];
				}
				if (tempEffectReporter != null) summary += tempEffectReporter.hpChange;

				// done
				summaryComputed = true;

			}

			public override GAPIrichText getLogDescription (int width)
			{
				// builder
				RichTextBuilder result = new RichTextBuilder (GAPIcolor.White, SkinLoader.getFont (enmSkinFont.mediumFont));

				// were there source-data?
				if (sourcePic != null)
				{
					result.appendText ("attacker: ");
					// The attacker's name takes its team color, and the color is reset to white
					// afterwards so the action line is unaffected.
					if (sourceTeam >= 0) result.changeColor (Constants.TEAM_COLORS [sourceTeam]);
					result.appendText (" " + sourceName);

					result.changeColor (GAPIcolor.White);
				}

				// construct descriptions
				result.appendText ("\naction:  ");
				result.appendText (" " + actionName + "\ntarget:  ");
				result.changeColor (Constants.TEAM_COLORS [affectedTeam]);
				result.appendText (affectedName);

							// Yellow applies to the outcome line whichever hit type follows.
							result.changeColor (GAPIcolor.Yellow);						
				if (hitType == HitType.MISSED)
				{
					// Shows the attack points against the evasion that caused the miss.
					result.appendText ("\n  MISSED (" + attackPoints + "|" + evasion + ")");
				}
				else if (hitType == HitType.NO_TEAMMATES)
				{
					result.appendText ("\n  This action does not affect teammates!");
				}
				else if (hitType == HitType.NO_ENEMIES)
				{
					result.appendText ("\n  This action does not affect enemies!");
				}
				else
				{
					// type of hit
					if (hitType == HitType.NORMAL_HIT) result.appendText ("\n normal hit ");
					else result.appendText ("\n CRITICAL hit ");
					result.appendText ("(" + attackPoints + " | " + evasion + ")");

					// hit
					if (damages != null)
					{
						result.changeColor (GAPIcolor.White);
						result.appendText ("\ndamage:\n");
						result.changeColor (GAPIcolor.Red);
						int totalDamage = 0;
						// The total is written first, followed by its four parts, e.g. " 7 = 3
						// (..) + 0 (..) + 4 (..) + 0 (..)".
						for (int i=0; i<4; i++) totalDamage += damages [i];
						result.appendText (" " + totalDamage + " = ");
						for (int i=0; i<4; i++)
						{
							result.changeColor (Constants.ATTACK_TYPE_COLORS[i]);
							// A defence of int.MaxValue is printed as "@" instead of the number.
							if(this.defencies[i]<int.MaxValue)
								result.appendText (damages[i]
								                   +" ("+attacks[i]+"|"
								                   +defencies[i]+")");
							else
								result.appendText (damages[i]
								                   +" ("+attacks[i]+"|@)");
							// Puts separators only between the four parts, not after the last.
							if (i < 3) result.appendText (" + ");
						}
					}

					// healing
					if (hpHeal != 0 || spHeal != 0)
					{
						result.changeColor (GAPIcolor.Green);
						result.appendText ("\n"+hpHeal+" hp, "+spHeal+"sp healed");
					}

					// temp-effect
					if (tempEffectReporter != null) 
					{
						result.appendText ("\n");
						// The temp effect starts on its own line.
						writeTempEffectReporter (result, tempEffectReporter);
					}
				}

				// so what?
				return result.getRichText (width);
			}
			#endregion
		}

		#endregion
	
		#region inner class StartLogEntry

		/// <summary>
		/// Records the start of a character's turn, visible to the teams that see that character's
		/// position when the entry is built.
		/// </summary>
		protected class StartLogEntry : LogEntry
		{
			// our StartRound-Reporter
			StartRoundReporter reporter;

			#region ctor
			public StartLogEntry (StartRoundReporter rep, Map map)
				: base()
			{
				// create & fill...
				reporter = rep;
				affectedPic  = rep.roundStarter.getDetailPic();
				affectedName = rep.roundStarter.Name;
				affectedTeam = rep.roundStarter.Team;

				// visibility
				for (byte i=0; i<4; i++)
				{
					if (map.getSeen (rep.roundStarter.getPosition(), i)) setVisible (i);
				}
			}
			#endregion
		
			#region LogEntry overrides
			public override string getSummary()
			{
				return "-----";
			}

			public override GAPIcolor getSummaryColor()
			{
				return Constants.TEAM_COLORS[affectedTeam];
			}

			public override GAPIrichText getLogDescription (int width)
			{
				// builder
				RichTextBuilder result = new RichTextBuilder (GAPIcolor.White, SkinLoader.getFont (enmSkinFont.mediumFont));

				// construct description
				result.appendText (affectedName + " has started his turn:\nregenerated: ");
				// Green marks zero or gain and red marks loss, for hp here and for sp below.
				if (reporter.regeneratedHP >= 0) result.changeColor (GAPIcolor.Green);
				else result.changeColor (GAPIcolor.Red);
				result.appendText ("" + reporter.regeneratedHP + " hp, ");
				if (reporter.regeneratedSP >= 0) result.changeColor (GAPIcolor.Green);
				else result.changeColor (GAPIcolor.Red);
				result.appendText ("" + reporter.regeneratedSP + " sp\n\n");
				
				// temp-effects
				if (reporter.temporaryEffexReporter.Count > 0) 
				{
					// The rest of the description switches to the small font.
					result.changeFont (SkinLoader.getFont (enmSkinFont.smallFont));
					result.changeColor (GAPIcolor.White);
					result.appendText ("temporary effects:\n\n");
					for (int i=0; i<reporter.temporaryEffexReporter.Count; i++)
					{
						// The list is cast element by element, so it must hold only
						// TemporaryEffectReporter objects.
						writeTempEffectReporter (result, (TemporaryEffectReporter)reporter.temporaryEffexReporter[i]);
					}
				}

				// so what?
				return result.getRichText (width);
			}
			#endregion
		}
		#endregion
	}

	#region class LogEntry
	/// <summary>
	/// class for storing a log-entry within the player's log
	/// </summary>
	public abstract class LogEntry
	{
		// visibility per team
		protected bool[] visibilities = new bool[4];

		// next entries
		protected LogEntry newerEntry;
		/// <summary>
		/// Set only by Logger.add, and null at the ends of the chain.
		/// </summary>
		protected LogEntry olderEntry;

		// affected part (target)
		protected GAPIimage affectedPic;
		protected string affectedName;
		protected byte affectedTeam;

		#region ctor
		protected LogEntry()
		{
		}
		#endregion

		#region public methods
		/// <summary>
		/// returns the complete description of this entry. This may be a quite much information and
		/// hardly readable (that's what getSummary is for)
		/// </summary>
		/// <param name="width"></param>
		/// <returns></returns>
		public abstract GAPIrichText getLogDescription (int width);

		/// <summary>
		/// returns the summary of this logEntry
		/// </summary>
		/// <returns></returns>
		public virtual string getSummary()
		{
			// Subclasses that do not override this show an empty summary.
			return "";
		}

		public virtual GAPIcolor getSummaryColor()
		{
			return GAPIcolor.White;
		}

		public GAPIimage AffectedPic
		{
			get	{ return affectedPic; }
			set	{ affectedPic = value; }
		}

		public string AffectedName
		{
			get	{ return affectedName; }
			set	{ affectedName = value; }
		}

		public byte AffectedTeam
		{
			get	{ return affectedTeam; }
			set	
			{
				// Values above 3 are ignored and the previous team is kept, since the team indexes
				// four-slot tables.
				if (value > 3) return;
				affectedTeam = value;
			}
		}

		public void setVisible (byte team)
		{
			// Flags are only ever set and never cleared; a team above 3 is ignored.
			if (team > 3) return;
			visibilities[team] = true;
		}

		public bool getVisible (byte team)
		{
			// Any team above 3 counts as not visible, with no exception thrown.
			return ((team <= 3) ? visibilities[team] : false);
		}

		/// <summary>
		/// returns the logentry for a (chronological) later action
		/// </summary>
		public LogEntry getNewerEntry()
		{
			return newerEntry;
		}

		/// <summary>
		/// returns the logentry for a (chronological) earlier action
		/// </summary>
		public LogEntry getOlderEntry()
		{
			return olderEntry;
		}

		/// <summary>
		/// sets the logentry for a (chronological) later action
		/// </summary>
		public void setNewerEntry (LogEntry nuNewer)
		{
			newerEntry = nuNewer;
		}

		/// <summary>
		/// sets the logentry for a (chronological) earlier action
		/// </summary>
		public void setOlderEntry (LogEntry nuOlder)
		{
			olderEntry = nuOlder;
		}
		#endregion

		#region protected methods
		/// <summary>
		/// Shared by the action and start-of-turn descriptions; it sets white at the start and
		/// again before the last line, so the caller continues in white.
		/// </summary>
		protected void writeTempEffectReporter (RichTextBuilder b, TemporaryEffectReporter teRep)
		{
			// name of the temp-effect
			b.changeColor (GAPIcolor.White);
			b.appendText (teRep.executedTempEffect.Name + ": \n ");

			// effect (hp/sp change)
			if (teRep.hpChange != 0 || teRep.spChange != 0)
			{
				b.appendText ("- effect: ");
				if (teRep.hpChange >= 0) b.changeColor (GAPIcolor.Green);
				else b.changeColor (GAPIcolor.Red);
				b.appendText (teRep.hpChange + " hp");
				if (teRep.spChange >= 0) b.changeColor (GAPIcolor.Green);
				else b.changeColor (GAPIcolor.Red);
				b.appendText (" , " + teRep.spChange + " sp");
			}

			// rest-rounds
			b.changeColor (GAPIcolor.White);
			b.appendText ("\n - " + teRep.restRounds + " more turns active\n\n");
		}
		#endregion
	}
	#endregion
}
