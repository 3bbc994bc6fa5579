/*
 * Describes one hero ability, whose kind depends on which constructor built it: far sight,
 * summoning, or unleashing an Action through the game. executeAbility starts recovery by setting
 * restRecovery to recoveryTime. turnUpdate lowers it by one each call, never below zero. For far
 * sight, executeAbility marks the chosen fields as seen for the initiator's team and sets
 * wearOffTime. tickUpdate later hides those fields once world time reaches that value. The map
 * from the latest turnUpdate or executeAbility call is kept so tickUpdate can reach it.
 */
using System;
using System.Collections;
namespace PoRoBa
{
	public class HeroAbility
	{
		public string Name
		{
			get
			{
				return name;
			} 
		}
		public string Description
		{
			get
			{
				return description;
			}
		}
		public GAPIimage InitiatorEffect 
		{
			get
			{
				return initiatorEffect;
			}
		}
		public ushort RecoveryTime
		{
			get
			{
				return recoveryTime;
			}
		}
		public ushort Duration
		{
			get
			{
				return duration;
			}
		}
		public byte Range
		{
			get
			{
				return range;
			}
		}
		public bool FarSeeing
		{
			get
			{
				return farSee;
			}
		}
		public bool SeeThrough
		{
			get
			{
				return seeThru;
			}
		}
		public bool Summoning
		{
			get
			{
				return summoning;
			}
		}
		public byte SummonedNumber
		{
			get
			{
				return summonedNumber;
			}
		}
		public Charakter SummonedCharakter
		{
			get
			{
				return summonedChar;
			}
		}
		public bool Unleashing
		{
			get
			{
				return unleashing;
			}
		}
		public Action ActionToUnleash
		{
			get
			{
				return toUnleash;
			}
		}
		public short RestRecovery
		{
			get 
			{
				return restRecovery;
			}
			set 
			{
				restRecovery = value;
			}
		}
		public uint WearOffTime
		{
			get
			{
				return wearOffTime;
			}
			set
			{
				wearOffTime = value;
			}
		}
		protected string name;
		protected string description;
		protected GAPIimage initiatorEffect;
		/// <summary>
		/// uint.MaxValue means no far sight is waiting to wear off, since no uint worldTime can
		/// exceed it.
		/// </summary>
		protected uint wearOffTime = uint.MaxValue;
		protected ushort recoveryTime;
		protected ushort duration;
		protected byte range;
		protected bool  farSee;
		protected bool seeThru; 

		protected bool summoning;
		protected Charakter summonedChar;
		protected byte summonedNumber;

		protected bool unleashing;
		protected Action toUnleash;

		protected Map map;
		/// <summary>
		/// Set to recoveryTime on use and counted down by turnUpdate to no lower than 0.
		/// </summary>
		protected short restRecovery;

		//for farsight
		protected ArrayList seenCoords;
		protected byte seenTeam;
		/// <summary>
		/// Far-sight ability: seeThrough chooses getSurroundingFields over getSeenFields when the
		/// fields are collected.
		/// </summary>
		public HeroAbility(string name, string description, GAPIimage initiatorEffect,
			ushort recoveryTime, byte range, ushort duration, bool seeThrough)
		{
			farSee = true;
			this.name = name;
			this.description = description;
			this.initiatorEffect = initiatorEffect;
			this.recoveryTime = recoveryTime;      
			this.range = range;
			this.duration = duration;
			seeThru = seeThrough;
		}
		/// <summary>
		/// Summoning ability: summoningDuration becomes each summoned clone's RestLiveTime.
		/// </summary>
		public HeroAbility(string name, string description, GAPIimage initiatorEffect,
			ushort recoveryTime, ushort summoningDuration, byte numberOfSummons, Charakter toSummon)
		{
			summoning = true;
			this.name = name;
			this.description = description;
			this.initiatorEffect = initiatorEffect;
			this.recoveryTime = recoveryTime;      
			this.duration = summoningDuration;
			this.summonedNumber = numberOfSummons;
			this.summonedChar = toSummon;
		}
		public HeroAbility(string name, string description, GAPIimage initiatorEffect,
			ushort recoveryTime, byte range, Action toUnleash)
		{
			unleashing = true;
			this.name = name;
			this.description = description;
			this.initiatorEffect = initiatorEffect;
			this.recoveryTime = recoveryTime;      
			this.range = range;
			this.toUnleash = toUnleash;
		}
		/// <summary>
		/// Returns this same instance for every level.
		/// </summary>
		public HeroAbility getLeveledAbility(short level)
		{
			return this;
		}
		public void turnUpdate(Hero owner, Map map)
		{
			this.map = map;
			// restRecovery is a short, so the clamp keeps repeated turns from driving it below
			// zero.
			restRecovery--;
			if(restRecovery < 0) 
				restRecovery = 0;
		}

		public void tickUpdate(uint worldTime)
		{
			// Far-sight fields are hidden again only when a map and the fields were recorded; a far
			// sight read back from a save has no fields (they are not saved). Either way the timer
			// is reset, so this runs once per use.
			if(worldTime >= wearOffTime)
			{
				if(map==null)
				{       
					wearOffTime = uint.MaxValue;
				}
				else
				{
					if(farSee && seenCoords != null)
					{
						map.setUnseen(seenCoords, seenTeam);
					}
					wearOffTime = uint.MaxValue;
				}
			}
		}
		public void executeAbility(Game game, Hero initiator, Map map, uint worldTime)
		{
			this.map = map;
			restRecovery = (short)recoveryTime; 
			if(farSee)
			{
				// Example: used at worldTime 1000 with duration 50, the fields are hidden again by
				// the first tickUpdate at 1050 or later.
				wearOffTime = worldTime + duration;
				if(!seeThru)
					seenCoords = 
						Constants.reachTree.getSeenFields(
						map, 
						initiator.getPosition(), 
						range);
				else
					seenCoords = 
						Constants.reachTree.getSurroundingFields(
						map, 
						initiator.getPosition(), 
						range,
						false);
				// Team and fields are kept so tickUpdate unsees exactly what was made seen here.
				seenTeam = initiator.Team;
				map.setSeen(
					seenCoords, 
					seenTeam);
			}
			else if(summoning)
			{  
				// Candidate fields within range 6 of the initiator; the summoned character's MaxAP
				// is passed as the last argument.
				ArrayList summonable = 
					Constants.reachTree.getSurroundingFields(
					map, 
					initiator.getPosition(), 
					6, 
					summonedChar.MaxAP);
				// The count is capped by the free fields: 3 summons with 2 fields yields 2 clones.
				for(int i = 0; i < Math.Min(summonedNumber, summonable.Count); i++)
				{ 
					// Each summon is a separate clone that belongs to the initiator's team and
					// expires after duration.
					Charakter theNewOne = summonedChar.clone();
					theNewOne.RestLiveTime = duration;
					Coordinate newOnesCoordinate = (Coordinate)summonable[i];
					theNewOne.setOriginalTeam(initiator.Team);
					map.setCharakter(newOnesCoordinate, theNewOne);
					theNewOne.place(map, newOnesCoordinate);
					// Runs after each placement, so the game's character list is refreshed once
					// per clone.
					game.updateCharakters();
				} 
			}
			else if(unleashing)
			{
				game.executeAction(this, initiator, toUnleash);
			}
			else
			{
				//something odd is going on !!!  
			}
		}
		public string getName()
		{
			return name;
		}
		public string getDescription()
		{
			return description;
		}
	}
}
