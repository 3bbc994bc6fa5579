using System;
using System.Collections;
using System.IO;
using System.Threading;

namespace PoRoBa
{	
	/// <summary>
	/// ties all the map, charakters, gui and other objects together to form a game
	/// </summary>
	public class Game
	{
		/// <summary>
		/// the map of this game
		/// </summary>
		Map map;

		/// <summary>
		/// amount of quick-safes left
		/// </summary>
		int quickSafesLeft=0;

		/// <summary>
		/// all charakters in this game
		/// </summary>
		Charakter[] charakters;

		/// <summary>
		/// all map-events
		/// </summary>
		MapEvent[] mapEvents;

		/// <summary>
		/// the masterGUI that ties everything graphical together
		/// </summary>
		global::PoRoBa.gui.MasterGUI masterGUI;

		/// <summary>
		/// which teams need to be asked for their actions or are played by the DR
		/// index of team in array -> true == human plays that team
		/// </summary>
		bool[] teams;

		/// <summary>
		/// world tick we are currently playing
		/// </summary>
		uint worldTime=0;

		/// <summary>
		/// if true we are running
		/// </summary>
		bool gameIsRunning;

		/// <summary>
		/// charakter that is currently asked for his action
		/// </summary>
		Charakter currentCharakter;

		/// <summary>
		/// mapReporter collecting all the statistics
		/// </summary>
		MapReporter mapReporter;

		/// <summary>
		/// the time this manpf was started (!= loaded!)
		/// </summary>
		int gameStartTime;

		/// <summary>
		/// charakter that this map did start with before saved
		/// </summary>
		Charakter resumeCharakter;

		public int QuickSafesLeft
		{
			get{ return quickSafesLeft;}
			set{ quickSafesLeft=value;}
		}

		/// <summary>
		/// sets/gets the ge of the world
		/// </summary>
		public uint WorldTicks
		{
			get{ return worldTime;}
			set{ worldTime=value;}
		}

		/// <summary>
		/// the map
		/// </summary>
		public Map Map
		{
			get{ return map;}
		}

		/// <summary>
		/// the charakter that is currently asked for his action
		/// </summary>
		public Charakter CurrentCharakter
		{
			get{ return currentCharakter;}
		}

		/// <summary>
		/// the charakter that is the one in teh list of charakters
		/// that the map wants to start with after loading
		/// (when a hero is waiting for 1456 ticks and suddenly the game ends
		///  he shouldn't restart with "up to 1456 nietcharakters have a move before he is asked");
		/// remark: val may be null!
		/// </summary>
		public Charakter StartCharakter
		{
			get
			{
				return resumeCharakter;
			}
			set
			{
				resumeCharakter=value;
			}
		}
				
		/// <summary>
		/// constructs a game
		/// </summary>
		/// <param name="map">the map that is played in this game</param>
		/// <param name="teams">all the teams
		///		index of team in array -> true == human plays that team
		///</param>
		public Game (Map map, bool[] teams)
		{
			this.map=map;
			charakters=map.getAllCharakters();
			mapEvents=map.getAllMapEvents();
			this.teams=teams;
			this.gameIsRunning=false;
			this.quickSafesLeft=Constants.DIFFICULTY_QUICKSAVE_AMOUNTS[ Constants.DIFFICULTY_LEVEL ];
			worldTime=1;
		}

		/// <summary>
		/// starts a game
		/// </summary>
		/// <returns>the mapReporter with all the statistics</returns>
		public MapReporter start (PoRoBa poroba)
		{	
			// A mapReporter set through setMapReporter before starting is kept, so statistics
			// carry over; only a fresh game creates a new one.
			if (this.mapReporter==null)
				this.mapReporter=new MapReporter();
			
			// The start time is taken on every call to start; getMapReporter adds the time since
			// then, or since its own last call, onto what the reporter already held.
			gameStartTime=Environment.TickCount;
			gameIsRunning=true;
			masterGUI=new global::PoRoBa.gui.MasterGUI (poroba, this, map, poroba.getCampaign().PlayerTeam, map.getStartCoordinate(0));
			map.startDecoLivings();
						
			// One pass of this loop is one world tick: all map events update first, then every
			// charakter in array order is asked once, then the tick counter advances.
			while (gameIsRunning)
			{	
				//update all mapevents
				for (int i=0; i<mapEvents.Length;i++)
				{	mapEvents[i].update (this, map, worldTime);}

				//check all charakters for action
				for (int i=0; i<charakters.Length; i++)
				{	
					// stopGame or a finished map can clear gameIsRunning in the middle of a tick;
					// without this check the remaining charakters of that tick would still be
					// asked to act.
					if (!gameIsRunning)
						break; //hack to prevent messages from getting after he showed the last mapFinished in a previous turn
					
					currentCharakter=charakters[i];
					if (currentCharakter.worldTick (worldTime))
					{	
						//remove deads
						removeDeads();

						//to prevent him gaining actions since he is asked twice 
						//within the same worldTick because of a quickload...
						if (resumeCharakter!=null)
						{
							// After a quickload the tick is replayed from its start, so every
							// charakter before the saved one is skipped until the saved one comes
							// up; from then on the normal flow resumes.
							if (currentCharakter!=resumeCharakter)
								continue;
							else
								resumeCharakter=null;
						}
						else
						{
							//inform masterGUI about starting round (to let charakter regain used abilities etc)
							this.mapReporter.executedMoves[ currentCharakter.Team ]++;
							// startRound runs before the HP check so that effects applied at round
							// start can kill the charakter before it acts.
							masterGUI.showStartRound ( currentCharakter.startRound(map));
							
							// A charakter that reaches HP below 1 at round start dies here and is
							// never asked for a move in this tick.
							if (currentCharakter.HP<1)
							{	
								currentCharakter.die(map);
								//remove deads
								map.setCharakter (currentCharakter.getPosition(), null);
								masterGUI.showDying( currentCharakter );
								continue;
							}
						}
						
						//look if human has to move that charakter
						if (teams[ currentCharakter.Team ]==true)
						{
							masterGUI.setActiveTeam ( currentCharakter.Team );
							masterGUI.letMove (currentCharakter );
						}
						else
						{
							masterGUI.setActiveCharakter (currentCharakter);
							DrCox.letMove (this, map, currentCharakter);
						}
						
						//check if this charakters team has finished one of their objectives
						Objective justFinishedObjective=map.checkObjectives( currentCharakter.Team, charakters, worldTime );
						
						// The gameIsRunning check keeps objective messages from showing after the
						// map has already been finished or stopped.
						if (gameIsRunning && justFinishedObjective!=null)
						{	masterGUI.showObjectiveFinished (justFinishedObjective);}
												
						//game could have ended because a non playing player gained in complete control over the map
						//OR one hero fulfilled the last uncompleted objective
						if (gameIsRunning && map.checkAllObjectivesComplete (currentCharakter.Team))
						{	
							// The acting charakter's team is recorded as winner, so a map is won
							// by whichever team completes its objectives first in turn order.
							mapReporter.winnerTeam=currentCharakter.Team;
							masterGUI.showMapFinished( currentCharakter.Team );
							
							//automatically save the game if a human player won
							if (teams[currentCharakter.Team] && Constants.AUTO_QUIT_SAVE)
								Saver.saveGame( Constants.MAP_FINISHED_SAVE_NAME+"_"+poroba.getCampaign().Name+"_"+poroba.getCampaign().ActiveMapNumber );
												
							//end game
							gameIsRunning=false;
						}
					}
				}		
				
				//start next world-tick
				worldTime++;
			}
				
			// Painting stops before the GUI is disposed; the short sleep gives the GUI time to
			// finish before Dispose runs.
			masterGUI.endPainting();
			Thread.Sleep(200);
			masterGUI.Dispose();
			masterGUI=null;			
			return this.getMapReporter();
		}
	
		/// <summary>
		/// fills the memberValues: gameTime,
		///	revealedMap, fullFilledObjectives, failedObjectives
		/// and returns the affected mapReporter
		/// </summary>
		public MapReporter getMapReporter ()
		{
			// playedTime accumulates the time since the last call, so each span counts once.
			this.mapReporter.playedTime+=(Environment.TickCount - this.gameStartTime);
			this.gameStartTime=Environment.TickCount;
			this.mapReporter.quickSafesLeft=this.quickSafesLeft;
			
			// The map area is the lower right corner's X times Y; a 20 by 15 map gives 300 tiles,
			// and 150 revealed tiles yields 0.5.
			float mapSize=map.getLowerRight().X*map.getLowerRight().Y;
			// Statistics are gathered for exactly four teams, 0 to 3.
			for (byte t=0;t<4;t++)
			{
				this.mapReporter.revealedMap[t]= map.getRevealedTiles(t)/ mapSize;
				this.mapReporter.fullFilledObjectives[t]=map.getFinishedObjectives(t);
				this.mapReporter.failedObjectives[t]=map.getUnfinishedObjectives(t);
			}				
			
			return this.mapReporter;
		}
		
		/// <summary>
		/// sets a new mapReporter that this map should store its statistics in
		/// </summary>
		public void setMapReporter ( MapReporter nuMapReporter )
		{
			this.mapReporter=nuMapReporter;
			// The remaining quick saves come from the new reporter and replace the amount set from
			// the difficulty level in the constructor.
			this.quickSafesLeft=nuMapReporter.quickSafesLeft;
		}
		
		/// <summary>
		/// loads the game from disk
		/// </summary>
		public void quickLoad ()
		{
			try
			{	
				string savePath=Loader.getGameRootDirectory ()+"\\"+Constants.DIRECTORY_SAVES+"\\"+Constants.QUICK_SAVE_NAME;
				if (!File.Exists(savePath))
				{	
					this.masterGUI.showERROR ("SORRY, there was no quicksave-file to load :(" );
					return;
				}
				
				// The reader is closed only when loadSaveGame returns; if it throws, the file
				// stays open.
				BinaryReader br=new BinaryReader (File.OpenRead (savePath));
				Campaign loadCampaign=Loader.loadSaveGame (br);
				br.Close();
				
				if (loadCampaign.RunningGame==null)
				{
					this.masterGUI.showERROR ("SORRY, the quicksave-file was invalid! Did you save your game with the name "+Constants.QUICK_SAVE_NAME+" manually before?");
					return;
				}
				
				Map nuMap=loadCampaign.RunningGame.map;
					this.mapReporter=loadCampaign.RunningGame.mapReporter;
					this.map=nuMap;
					Saver.CampaignToSave.ActiveMap=nuMap;
					this.charakters=nuMap.getAllCharakters();
					this.mapEvents=nuMap.getAllMapEvents();
					// One is subtracted because the running loop increments worldTime at the end
					// of the current tick, so the saved tick is the one replayed next.
					this.worldTime=loadCampaign.RunningGame.worldTime-1;
					// resumeCharakter makes the replayed tick skip charakters up to the one that
					// was acting when the save was made, so nobody gets an extra move.
					this.resumeCharakter=loadCampaign.RunningGame.resumeCharakter;

					this.masterGUI.setNewMap(nuMap);
					nuMap.startDecoLivings();
					
			}
			catch	 (System.IO.IOException)
			{	this.masterGUI.showERROR ("SORRY, the quicksafe-file couldn't be loaded :(" );}
		}
		
		
		/// <summary>
		/// moves the charakter to the target coordinate
		/// </summary>
		public Coordinate moveMe (Charakter charakter, Coordinate target)
		{	return charakter.moveTo (this, map, target);}
		
		/// <summary>
		/// tells the masterGui that this charakter moved
		/// </summary>
		public void iMoveTo (Charakter who, Coordinate nuPosition)
		{	masterGUI.showMovement (who, nuPosition);}
		
		/// <summary>
		/// called by the charakter when he is finished
		/// </summary>
		public void iFinishedMyMove (Charakter who)
		{	masterGUI.moveFinished(who);}
		
		/// <summary>
		/// executes this action from the attacker onto that target
		/// THIS ABSTRACTS BOW,MELEE AND SPELLS!!
		/// </summary>
		public void executeAction (Charakter attacker, Coordinate target, Action action)
		{
			//reduce possible ammo, mana, magic potion etc
			bool actionAllowed= attacker.reduceByAction ( action );
			// Ammo, mana or similar costs are already taken by reduceByAction; when it refuses,
			// the action is neither performed nor counted in the statistics.
			if (actionAllowed==false)
			{	
				Console.WriteLine("Not allowed action tried to be executed!");
				this.masterGUI.showERROR ("Not allowed action "+action.getName()+" tried to be executed on "+target.ToString() );
			}
			else
			{	
				this.mapReporter.executedActions[ attacker.Team ]++;
				
				// The attacker faces the target before the action runs; a direction of none leaves
				// the old look direction in place.
				Direction newLookDirection=attacker.getPosition().directionTo( target );
				this.turnCharakterTo (attacker, newLookDirection );
				
				ActionResultReporter arr= action.performAction (this, attacker, target);
				
				int caused=0;
				for (int i=0; i<arr.damage.Length;i++)
				{
					// The damage rows may be null, and these are skipped; the healing array has no
					// such check, so its entries must never be null.
					if (arr.damage[i]==null)
						continue;
					for (int d=0;d<arr.damage[i].Length;d++)
					{
						caused+=arr.damage[i][d];
					}
				}
				this.mapReporter.causedDamage[ attacker.Team ]+=caused;
				
				int healed=0;
				for (int i=0; i<arr.hpHealing.Length;i++)	healed+=arr.hpHealing[i];
				this.mapReporter.healedHPs[ attacker.Team ]+=healed;
				
				//show
				this.masterGUI.showAction( arr );
			
				//remove deads
				removeDeads();
			}
		}
		
		/// <summary>
		/// action receives its user from the activated map_event so that
		/// he knows who walked on him
		/// THIS ABSTRACTS BOW,MELEE AND SPELLS!!
		/// </summary>
		public void executeAction (MapEvent activatedMapEvent, Action action )
		{	
			ActionResultReporter arr= action.performAction( this, activatedMapEvent);
			this.masterGUI.showAction( arr );
						
			//remove deads (can be too as well)
			removeDeads();
		}
		
		/// <summary>
		/// action receives its user (activator) and his activated ability
		/// THIS ONLY ABSTRACTS TO Action!
		/// ABILITIES ARE DIFFERENT (world coherence, abstract, searchable, un-comparable)
		/// (we don't want them to be used for already dead players)
		///  e.g. abilities (only) run until the end of a worldtick a bool loop *argl*)
		/// So basically an ability is on its own and doesn call executeAction but its own
		/// action from within!
		/// (however it gets into contact with many Game-methods, the usual ingame-stuff,
		///  so it will be called game-command executer)
		/// </summary>
		/// <param name="activatedAbility">ability that was activated by the user via gui</param>
		public void executeAction (HeroAbility activatedAbility, Hero caster, Action action )
		{
			ActionResultReporter arr= action.performAction( this, caster, activatedAbility );
			
			this.masterGUI.showAction( arr );
						
			//remove deads (can be too as well)
			removeDeads();
		}
		
		/// <summary>
		/// runs the "executeAction" of an ability which depending on the ability
		/// can heal the caster, e.g. for a mage who charms other players
		/// </summary>
		public void executeHeroAbility (Hero caster, HeroAbility ability )
		{	
			this.mapReporter.executedAbilities[ caster.Team ]++;
			ability.executeAbility(this, caster, this.map, this.worldTime);
			//remove deads (but probably none is killed by it)
			removeDeads();
		}
		
		/// <summary>
		/// turns this charakter in that direction (update only)
		/// </summary>
		public void turnCharakterTo (Charakter who, Direction nuDirection)
		{	
			//if turned to none (which happens very often) do nothing..
			//just return he keeps his last looking direction
			if (nuDirection==Direction.none)
			{	return;	}

			who.LookingTo=nuDirection;
		}
		
		public void stopGame()
		{	gameIsRunning=false;}

		/// <summary>
		/// gets the next nChar charakters that are ready at [current world-time] after the current one
		/// and are seen by mr team
		/// wraps around at then end of the array, so it won't necessarily return the 
		/// the actual next charakters in the array but the next charakters
		/// that will be !ready! at/after the world-time of the current charakter
		/// (sometimes the very same)
		/// </summary>
		/// <param name="numberOf">how many charakters should be returned</param>
		/// <param name="team">ta which team these charakters must be seen</param>
		public Charakter[] getNextCharakters (short numberOf, byte team)
		{	
			// ret has exactly numberOf entries; slots that are not filled stay null.
			Charakter[] ret=new Charakter[numberOf];
			
			//index in ret-array that the next charakter may be put into
			
			int ins=0;
			int j=0;
			
			//jump forth to the current charakter so we can look for the next charakters
			for (j=0; j<charakters.Length; j++)
			{	if ( charakters[j]==currentCharakter)
				{ break;}
			}
			// The search starts right after the current charakter; if it is not in the array, j
			// ends past the end and loop one is skipped.
			j++;
			
			
			//2 loops so we won't have to take all at once from ret[0]
			//but put the first in ret[0] then the next in ret[1] until we filled the array
			//or get the array back at all
			
			//loop one: get the next charakters that are ready at this world-tick
			//from the current charakter up to the end of the array
			for (; j<charakters.Length; j++)
			{	if (charakters[j].readyAt (this.worldTime) && this.map.getSeen (charakters[j].getPosition(), team))
				{	
					ret[ins]=charakters[j];
					ins++;
					
					//if we got enough place in ret
					if (!(ins<ret.Length))
						return ret;
				}
			}
			
			//here we came if we didn't fill the array in loop one
			
			//loop two: if there are hero-charakters left to get the characters from the beggining of the
			//array (the charakters that will act next after the current charakter regardless to what time it is)
			//until the count we need is reached
			
			//are there more charakters in the charakter array?
			bool moreCharakters=false;
			// Without at least one seen, living charakter with HP above 0, the following while
			// loop could never fill ret and would never end, so null is returned.
			j=0;
			for (; j<charakters.Length; j++)
			{
				if (this.map.getSeen (charakters[j].getPosition(), team) && charakters[j].isLiving() && charakters[j].HP>0)
				{
					moreCharakters=true;
					break;
				}
			}
			//if not, return null
			if (!moreCharakters)
				return null;
			
			//we did reach this, so there were charakters left!
			//start iterating the list with the worldtime AFTER the current so if the current charakter
			//was in the end of the array we cant just get ALL of his uses
			
			uint iWorldTime=this.worldTime+1;
			// Later ticks are scanned one by one, so a charakter can appear several times if it is
			// ready in several upcoming ticks.
			while (ins<numberOf)
			{	
				//all the charakters in the array can act in any other worldtime
				//too, so just start iterating it from the beginning
				for (j=0; j<charakters.Length; j++)
				{	if (charakters[j].readyAt (iWorldTime) && this.map.getSeen( charakters[j].getPosition(), team ))
					{
						ret[ins]=charakters[j];
						ins++;
							
						//if we got enough place in ret
						if (!(ins<numberOf))
							break;
					}
				}
				iWorldTime++;
			}

			return ret;
		}
		
		public void quickSafed()
			{this.quickSafesLeft--;}
		
		/// <summary>
		/// checks all charakters, if any of them is dead (hp&lt;1) while living
		/// or has hp left while not living, marks him as dieing
		/// </summary>
		void removeDeads()
		{
			// A charakter is removed if its HP and its living state disagree in either direction,
			// so the two are brought back in line here.
			for (int i=0;i<this.charakters.Length;i++)
			{
				if (this.charakters[i].HP<1 && this.charakters[i].isLiving()==true) 
				{
					//mark him as dying (and remove him from the map)
					charakters[i].die(map);
					
					//to remove him from everyone
					this.map.setCharakter (charakters[i].getPosition(), null);
					
					this.masterGUI.showDying( charakters[i] );
				}
				else if (charakters[i].HP>0 && !charakters[i].isLiving()) 
				{
					charakters[i].die(map);
					this.map.setCharakter (charakters[i].getPosition(), null);
					
					this.masterGUI.showDying( charakters[i] );
				}
			}
						
			//raedy afterwards: we freshly got a look into our world
			this.currentCharakter.recomputeSeenArea (this.map);
		}
		
		/// <summary>
		/// asks the map for all existing charakters again,
		/// keeps the ones still existing in their order and appends the new ones;
		/// the charakters array is being updated
		/// </summary>
		public void updateCharakters ()
		{	
			// Charakters still on the map keep their turn order and new ones go to the end, so the
			// loop in start keeps asking them in a stable sequence.
			Charakter[] onMap=map.getAllCharakters();
			ArrayList nuCharakters=new ArrayList (this.charakters.Length);
			
			//copy all charakters, that are still existent into a new list
			for (int j=0; j<this.charakters.Length;j++)
			{
				for (int i=0; i<onMap.Length; i++)
				{
					// Matching uses reference equality unless Charakter overloads ==.
					if (this.charakters[j] == onMap[i])
					{
						nuCharakters.Add ( this.charakters[j] );
						break;
					}
				}
			}
			
			//last: copy all (new) ones into the list
			for (int i=0; i<onMap.Length; i++)
			{
				//look if it was already copied
				bool notYetIn=true;
				for (int j=0; j<nuCharakters.Count; j++)
				{
					if (onMap[i]==nuCharakters[j])
					{
						notYetIn=false;
						break;
					}
				}
				
				if (notYetIn)
					nuCharakters.Add ( onMap[i] );
			}
			
			//convert that nuCharakters-ArrayList to an Array of charakters
			charakters=new Charakter[ nuCharakters.Count ];
			for (int i=0;i<nuCharakters.Count;i++)
				charakters[i]=(Charakter)nuCharakters[i];
			
			//update the nextCharacters
			masterGUI.updateNextCharsBar();
		}
		
		
		/// <summary>
		/// returns an array of all existing charakters	
		/// </summary>
		public Charakter[] getAllCharakters()
		{	return this.charakters;	}
	}
}
