using System;
using System.Collections;


namespace PoRoBa {


	/// <summary>
	/// MapEvents can be set during editing a map to show Icons ("Merchant", ...)
	/// or to work as some sort of "dyanamic Objective" as for example: "revealMap" 
	/// or "spawnUnits".
	/// </summary>
	public class MapEvent {

		protected Coordinate myCoord;
		protected string description;
		protected GAPIimage image;
		protected bool seeThru;
		protected bool showForever;
		// action at round end or similar
		protected Action action;
		protected Charakter charak;
		protected byte createForTeam;
		protected short relativeLevel;
		protected ushort pauseRounds;
		protected bool random;
		protected ushort startTime;
		protected uint endTime;
		protected bool onceOnly;
		protected bool showArea;
		protected bool executeOnStep;
		protected bool executeAction;
		/// <summary>
		/// One hidden flag per team; team numbers index 0 to 3.
		/// </summary>
		protected bool[] hidden;
		protected ArrayList seenBefore;
		/// <summary>
		/// Counts down one per update call; the event fires once it reaches zero or below.
		/// </summary>
		protected short restDelay;
		protected bool activated;
		public ArrayList SeenBefore {
			get {
				return seenBefore;
			}
			set {
				seenBefore=value;
			}
		}
		public short RestDelay {
			get {
				return restDelay;
			}
			set{
				restDelay = value;
			}
		}
		public bool Activated {
			get {
				return activated;
			}
			set {
				activated = value;
			}
		}
		// Range means (often) range of an action
		public byte Range {
			get {
				return range;
			}
		}

		private byte range=1;
		protected bool levelAdjusted=false;

		/// <summary>
		/// the constructor used for showAreaRelated Events
		/// </summary>
		/// <param name="position">the map-position</param>
		/// <param name="description">any description used when "seenBefore" some sort of tooltip</param>
		/// <param name="image">the icon shown on the map</param>
		/// <param name="hidden">will the event be shown to the player at the beginnning of the map</param>
		/// <param name="seeThru">can you see the expanded area around the event???</param>
		/// <param name="showForever">should this event be visible after we have seen it once???</param>
		/// <param name="range">the radius of the area that we expand when we find the event</param>
		public MapEvent (Coordinate position, string description, GAPIimage image, 
			bool hidden, bool seeThru, bool showForever, byte range) {

			myCoord = position; this.description = description;
			this.image = image; this.seeThru = seeThru;
			this.showForever = showForever;
			this.range = range; this.showArea = true;
			this.hidden = new bool[4];
			this.hidden[0]=hidden;
			this.hidden[1]=hidden;
			this.hidden[2]=hidden;
			this.hidden[3]=hidden;
			
		}

		/// <summary>
		/// the constructor used for Events, that execute Actions repeatedly
		/// </summary>
		/// <param name="position">the map-position</param>
		/// <param name="description">any description used when "seenBefore" some sort of tooltip</param>
		/// <param name="image">the icon shown on the map</param>
		/// <param name="hidden">will the event be shown to the player at the beginnning of the map</param>
		/// <param name="startTime">when can the event be executed first</param>
		/// <param name="endTime">after when will it no longer be executed</param>
		/// <param name="pauseTix">the time between the execution of the actions</param>
		/// <param name="random">should the pause between the actions be randomized?</param>
		/// <param name="actionOrCharakter">what should this event execute: charakter or action</param>
		/// <param name="actionRange">the charakter-placement-(or action-)range if there is one</param>
		/// <param name="createCharakForTeam">if a charakter is created as result, which team shall own him?</param>
		/// <param name="relativeLevel">which level shall the element have</param>
		public MapEvent (Coordinate position, string description, GAPIimage image, bool hidden,
			ushort startTime, uint endTime, ushort pauseTix, bool random, object actionOrCharakter,
			byte actionRange, byte createCharakForTeam, short relativeLevel) { 

			myCoord = position; this.description = description;
			this.image = image;
			this.startTime=startTime; this.endTime=endTime;
			this.pauseRounds = pauseTix; this.random = random;
			// The first firing waits a full pause, without randomization.
			this.restDelay=(short)pauseTix;
			this.executeOnStep = false;
			// If the argument is neither Action nor Charakter, both fields stay null and
			// executeAction is false, so a later spawn attempt fails on the null charak.
			if (actionOrCharakter is Action) {
				this.action = (Action) actionOrCharakter;
				this.executeAction = true;
			}
			else if (actionOrCharakter is Charakter) {
				this.charak =(Charakter) actionOrCharakter;
				this.executeAction = false;
			}
			this.createForTeam = createCharakForTeam;
			this.range = actionRange;
			this.relativeLevel = relativeLevel;
			this.hidden = new bool[4];
			this.hidden[0]=hidden;
			this.hidden[1]=hidden;
			this.hidden[2]=hidden;
			this.hidden[3]=hidden;
		}
		
		/// <summary>
		/// the constructor used for events executed when stepped on
		/// </summary>
		/// <param name="position">the map-position</param>
		/// <param name="description">any description used when "seenBefore" some sort of tooltip</param>
		/// <param name="image">the icon shown on the map</param>
		/// <param name="hidden">will the event be shown to the player at the beginnning of the map</param>
		/// <param name="pauseTix">the time between the execution of the actions</param>
		/// <param name="random">should the pause between the actions be randomized?</param>
		/// <param name="onceOnly">is this event only firable once?</param>
		/// <param name="actionOrCharakter">what should this event execute: charakter or action</param>
		/// <param name="actionRange">the charakter-placement-(or action-)range if there is one</param>
		/// <param name="createCharakForTeam">if a charakter is created as result, which team shall own him?</param>
		/// <param name="relativeLevel">which level shall the element have</param>
		public MapEvent (Coordinate position, string description, GAPIimage image, bool hidden,
			ushort pauseTix, bool random, bool onceOnly, object actionOrCharakter, byte actionRange,
			byte createCharakForTeam, short relativeLevel) {

			myCoord = position; this.description = description;
			this.image = image;
			this.pauseRounds = pauseTix; this.random = random;
			this.onceOnly=onceOnly;
			this.executeOnStep = true;
			if (actionOrCharakter is Action) {
				this.action = (Action) actionOrCharakter;
				this.executeAction = true;
			}
			else if (actionOrCharakter is Charakter) {
				this.charak =(Charakter) actionOrCharakter;
				this.executeAction = false;
			}
			this.createForTeam = createCharakForTeam;
			this.range = actionRange;
			this.relativeLevel = relativeLevel;
			this.hidden = new bool[4];
			this.hidden[0]=hidden;
			this.hidden[1]=hidden;
			this.hidden[2]=hidden;
			this.hidden[3]=hidden;
		}
		/// <summary>
		/// creates an empty event, hidden for all teams
		/// </summary>
		public MapEvent () {
			hidden = new bool[4];
			hidden[0]=true;
			hidden[1]=true;
			hidden[2]=true;
			hidden[3]=true;
			// The coordinate (-1,-1) lies off the map, marking an event that is not placed.
			image = GAPIimage.getEmptyPic();
			myCoord = new Coordinate(-1,-1);
		}

		/// <summary>
		/// this method is called, if a charakter steps onto a field with 
		/// a mapEvent...the event will be activated and executed at its
		/// first/only opportunity....
		/// </summary>
		/// <param name="map">the map, the whole madness is about</param>
		public void steppedOn(Game game, Map map) {
			// A unit is assumed to stand on myCoord; its team unhides the event just for that
			// team.
			byte team = map.getCharakterAt(myCoord).Team;
			this.hidden[team]=false;
			if (showArea) {
				if (seeThru) {
					// seeThru reveals the whole radius; otherwise only the fields actually visible
					// from here within range.
					seenBefore= Constants.reachTree.getSurroundingFields(map, myCoord, range, false);
				}
				else {
					seenBefore= Constants.reachTree.getSeenFields(map, myCoord, range);
				}
				// seenBefore is kept so steppedOff can take back exactly the same fields.
				map.setSeen(seenBefore,team);
			}
			else if (executeOnStep) {
				activated=true;
				// The delay is reset before the first firing, so repeats count down from a fresh
				// pause while the unit stays.
				restoreDelay();
				executeYourself(game,map);
			}
			// One-shot events remove themselves from the map after firing.
			if (executeOnStep && onceOnly)
				map.setMapEvent(myCoord,null);
		}
		public void steppedOff(Map map, Charakter whoSteppedOff) {
			if (showArea) {
				// Assumes steppedOn ran for this event; otherwise seenBefore is null.
				map.setUnseen(seenBefore,whoSteppedOff.Team);
				seenBefore=null;
			}
			activated = false;
		}

		public void update(Game game, Map map, uint worldTime) {
			if (showArea) {
				return;
			}
			else {
				// Levelling is deferred to the first update and done once, so it is not applied
				// again to an already levelled action or character.
				if (!levelAdjusted) {
					if (executeAction)
						action = action.getLeveledAction(relativeLevel);
					else {
						charak.setRelativeLevel(relativeLevel);
						charak.adjustToRelativeLevel();
					}
					levelAdjusted=true;
				}
				// The delay counts down every update, even outside the time window, so the event
				// can fire right when the window opens.
				restDelay--;
				if (executeOnStep && activated) {
					if (restDelay<=0) {
						executeYourself(game,map);
						restoreDelay();
					}
				}
				else if (!executeOnStep) {
					// Inclusive window: with startTime 5 and endTime 10 it fires only when 5 <=
					// worldTime <= 10.
					if (worldTime<startTime || worldTime >endTime)
						return;
					if (restDelay<=0) {
						executeYourself(game, map);
						restoreDelay();
					}
				}
			}
		}
		public GAPIimage Image {
			get {
				return image;
			}
		}
		public bool isHidden(byte team) {
			return hidden[team];
		}
		public void setUnHidden(byte team) {
			hidden[team]=false;
		}
		public string Description {
			get {
				return description;
			}
		}

		/// <summary>
		/// gets the mapposition that this event is at
		/// </summary>
		public Coordinate Coord {
			get {
				return myCoord;
			}
		}

		protected void restoreDelay() {
			if (random)
				restDelay=(short)Constants.randomizer.Next(0,2*pauseRounds);
			else
				restDelay=(short)pauseRounds;
		}

		protected void executeYourself(Game game, Map map) {
			if (executeAction) {
				game.executeAction(this,action);    
			}
			else { // add Charakter
				Coordinate toPlaceAt = getPlacePosition(map, charak);
				// With no free field in reach, nothing is spawned this time.
				if (toPlaceAt.X < 0)
					return;
				// Each spawn is a clone, so the template character stays unplaced and reusable.
				Charakter newComer = charak.clone();
				newComer.setOriginalTeam(createForTeam);
				map.setCharakter(toPlaceAt,newComer);
				newComer.place(map,toPlaceAt);
				game.updateCharakters();
			}
		}

		protected Coordinate getPlacePosition(Map map, Charakter forThisChar) {
			// The first reachable field within 10 steps of the event is taken. If none exists,
			// (-1,-1) is returned and executeYourself spawns nothing.
			ArrayList options= Constants.reachTree.getSurroundingFields(
				map, myCoord, 10, forThisChar.MaxAP);
			if (options.Count<1)
				return new Coordinate(-1,-1);
			return (Coordinate)options[0];



		}
	}
}
