/*
 * Holds one campaign's fixed data (name, description, briefings, selectable heroes, starting
 * actions and companions, player team, map count, skin) and the player's growing pools of
 * companions, actions, abilities and items. The constructor fills the companion and action pools
 * from the starting arrays, and the add methods append to the pools. Each array property returns a
 * new typed copy of its pool or replaces the pool's contents. Setting SelectedHero takes the
 * previous hero's actions, items and abilities out of the pools and adds the new hero's. The class
 * also tracks the active map, the running game, play time and three remaining-point counters that
 * never go below zero.
 */
using System;
using System.Collections;

namespace PoRoBa
{

	public class Campaign
	{
		
		private string name;
		public string Name {
			get { return name; }
			set { name = value; }
		}
		
		public string FileName {
			get { return fileName; }
			set { fileName = value; }
		}
		protected string fileName = "";
		
		private string description;
		
		private GAPIrichText inBriefing;
		private GAPIrichText deBriefing;
		
		/// <summary>
		/// Heroes the player may choose from; PossibleHeroes returns this array itself, not a copy.
		/// </summary>
		private Hero[] possibleHeroes;

		private Action[] startActions;
		private Charakter[] startCharakters;	

		private byte singlePlayerTeam;
	
		private string skinName;
		public string SkinName {
			get { return skinName; }
		}
		
		private byte mapsCount;
		
		private Game runningGame;
		
		private byte activeMapNumber;
		private Map activeMap;
		
		private Hero hero;
		/// <summary>
		/// The pools are untyped ArrayLists, and each typed getter casts every element back to its
		/// element type.
		/// </summary>
		private ArrayList playerCharakters;
		private ArrayList playerActions;
		private ArrayList playerAbilities;
		private ArrayList playerItems;
		
		private int playTime = 0;
		
		/// <summary>
		/// All three counters start at 10 and are stored as ushort but exposed as int.
		/// </summary>
		private ushort restTalentPoints = 10;
		private ushort restPromotions = 10;
		private ushort restEnhancements = 10;
		
		public byte PlayerTeam {
			get {
				return singlePlayerTeam;
			}
		}
		
		public Hero[] PossibleHeroes {
			get {
				return possibleHeroes;
			}
		}
		
		/// <summary>
		/// The getter builds a new array on each call, so editing the result leaves the pool
		/// unchanged. The setter clears the pool and copies in every element of value.
		/// </summary>
		public Action[] PossibleActions {
			get {
				Action[] back = new Action[playerActions.Count];
				for (int i = 0; i < back.Length; i++)
					back[i] = (Action) playerActions[i];

				return back;
			}
			set {
				playerActions.Clear();
				playerActions.AddRange(value);
			}
		}
		
		public HeroAbility[] PossibleAbilities {
			get {
				HeroAbility[] back = new HeroAbility[playerAbilities.Count];
				for (int i = 0; i < playerAbilities.Count; i++)
					back[i] = (HeroAbility) playerAbilities[i];
				
				return back;
			}
			set {
				playerAbilities.Clear();
				playerAbilities.AddRange(value);
			}
		}
		
		public HeroItem[] PossibleItems {
			get {
				HeroItem[] back = new HeroItem[playerItems.Count];
				for (int i = 0; i < back.Length; i++)
					back[i] = (HeroItem) playerItems[i];
				
				return back;
			}
			set {
				playerItems.Clear();
				playerItems.AddRange(value);
			}
		}
		
		public Hero SelectedHero {
			get {
				return hero;
			}
			set {
				// Writes the new hero's name into the global Constants.HERO_NAME, so other code
				// reading it sees the current selection.
				if (value != null)
				{
					Constants.HERO_NAME = value.Name;
				}
					
				
				// Takes the old hero's two actions, items and abilities out first, so switching
				// from hero A to hero B leaves only B's entries. ArrayList.Remove drops only the
				// first equal entry, so a duplicate added through addActions or addItems stays.
				if (hero != null)
				{
					playerActions.Remove(hero.getAction(0));
					playerActions.Remove(hero.getAction(1));
					
					for (int i = 0; i < hero.Items.Length; i++)
					    playerItems.Remove(hero.Items[i]);
					
					for (int i = 0; i < hero.Abilities.Length; i++)
						playerAbilities.Remove(hero.Abilities[i]);
					
				}
				hero = value;
				// Adds the hero's actions at indices 0 and 1, then each of its items and
				// abilities.
				playerActions.Add(hero.getAction(0));
				playerActions.Add(hero.getAction(1));
					
				for (int i = 0; i < hero.Items.Length; i++)
				    playerItems.Add(hero.Items[i]);
					
				for (int i = 0; i < hero.Abilities.Length; i++)
					playerAbilities.Add(hero.Abilities[i]);
			}
		}
		
		public byte ActiveMapNumber {
			get {
				return activeMapNumber;
			}
			set {
				activeMapNumber = value;
			}
		}
		
		public Map ActiveMap {
			get {
				return activeMap;
			}
			set {
				activeMap = value;
			}
		}
		
		public Charakter[] AllCompanions {
			get {
				Charakter[] back = new Charakter[playerCharakters.Count];
				for (int i = 0; i < back.Length; i++)
					back[i] = (Charakter) playerCharakters[i];
				return back;
			}
			set {
				playerCharakters.Clear();
				playerCharakters.AddRange(value);
			}
		}
		
		public int RestTalentPoints {
			get {
				return restTalentPoints;
			}
			set {
				// Negative input becomes 0. Other values are cast to ushort without a check, so
				// 70000 is stored as 4464.
				if (value < 0)
					restTalentPoints = 0;
				else
					restTalentPoints = (ushort) value;
			}
		}
		
		public int RestPromotions {
			get {
				return restPromotions;
			}
			set {
				if (value < 0)
					restPromotions = 0;
				else
					restPromotions = (ushort) value;
			}
		}
		
		public int RestEnhancements {
			get {
				return restEnhancements;
			}
			set {
				if (value < 0)
					restEnhancements = 0;
				else
					restEnhancements = (ushort) value;
			}
		}
		
		public int PlayTime {
			get {
				return playTime;
			}
			set {
				playTime = value;
			}
		}
		
		public Game RunningGame {
			get {
				return runningGame;
			}
			set {
				runningGame = value;
			}
		}
		
		public byte MapCount {
			get {
				return this.mapsCount;
			}
		}
		
		public Campaign(string name, string description, GAPIrichText inBriefing, GAPIrichText deBriefing, Hero[] possibleHeroes, Action[] startActions, Charakter[] startCharaks, 
		                byte singlePlayerTeam, byte mapsCount, string skinName)
		{
			this.name = name;
			this.description = description;
			this.inBriefing = inBriefing;
			this.deBriefing = deBriefing;
			this.possibleHeroes = possibleHeroes;
			this.startActions = startActions;
			this.startCharakters = startCharaks;
			this.singlePlayerTeam = singlePlayerTeam;
			this.mapsCount = mapsCount;
			this.skinName = skinName;
			
			// A new campaign starts on map 0.
			this.activeMapNumber = 0;
			
			this.playerCharakters = new ArrayList();
			this.playerActions = new ArrayList();
			this.playerAbilities = new ArrayList();
			this.playerItems = new ArrayList();
			// Only companions and actions are seeded. Abilities and items stay empty until a hero
			// is selected or the add methods run.
			playerCharakters.AddRange(startCharakters);
			playerActions.AddRange(startActions);
		}
		
		public string getSummary()
		{
			// Multi-line debug text. The briefings are concatenated through their ToString, and
			// the counts read the constructor's start arrays, not the current pools.
			return "name: " + name + "\ninBriefing: " + inBriefing + 
				"\ndeBriefing: " + deBriefing + "\nsinglePlayerTeam: " + singlePlayerTeam +
					"\nmapsCount: " + mapsCount + "\nstartCharaktersCount: " + startCharakters.Length +
					"\nstartActionsCount: " + startActions.Length ;
		}
		
		public string getDescription()
		{
			return description;
		}
		
		public GAPIrichText getBriefing()
		{
			return inBriefing;
		}
		
		public GAPIrichText getDeBriefing()
		{
			return this.deBriefing;
		}
		
		/// <summary>
		/// Appends without checking for duplicates. The same holds for the other add methods.
		/// </summary>
		public void addActions(Action[] actionsToAdd)
		{
			this.playerActions.AddRange(actionsToAdd);
		}
		
		public void addCompanions(Charakter[] charsToAdd)
		{
			this.playerCharakters.AddRange(charsToAdd);
		}
		
		public void addAbilities(HeroAbility[] absToAdd)
		{
			this.playerAbilities.AddRange(absToAdd);
		}
		
		public void addItems(HeroItem[] itemsToAdd)
		{
			this.playerItems.AddRange(itemsToAdd);
		}

		
	}
}
