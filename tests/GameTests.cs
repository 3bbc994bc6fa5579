/*
 * GameTests plays the first map of the shipped campaign files through Game.start with AI on both
 * teams. It then checks that the report's winner agrees with the map's objectives. MapRuleTests
 * builds an 11x11 map from a shared tile array; mud and rock edit that array before build turns it
 * into a Map, and unit places units on the result. Its tests check movement cost and blocking,
 * action reach, sight, objectives, hero items, map events, and private DrCox AI steps reached by
 * reflection.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace PoRoBa.UnitTests
{
	/// <summary>
	/// The first map of the shipped campaign played through Game.start on the device stand-in,
	/// with both teams driven by the AI. The only user input it needs is the "ok" of the
	/// objective message, which the timer gives.
	/// </summary>
	[Collection("Display")]
	public class GameTests
	{
		[Fact]
		public void ShippedMapIsPlayedToAWinner()
		{
			// SHOW_INTRO is static, so its value is saved here and restored in the finally block.
			bool intro = Constants.SHOW_INTRO;
			Constants.SHOW_INTRO = false;
			PoRoBa poroba = new PoRoBa();
			// A Windows Forms timer ticks on the UI thread. Every 100 ms it closes the first open
			// ConfirmationDialog, so game.start is not left waiting for the objective message's
			// ok.
			Timer okTapper = new Timer();
			try
			{
				Assert.True(DataExtractor.setNewByPath(CampaignTests.campaignFile(".dat")));
				Map map;
				// The .cam file holds the campaign and then its first map, so both are read in
				// that order from one reader.
				using (BinaryReader reader = new BinaryReader(File.OpenRead(CampaignTests.campaignFile(".cam"))))
				{
					poroba.setCampaign(Loader.loadCampaign(reader));
					map = Loader.loadMap(reader);
				}
				Campaign campaign = poroba.getCampaign();
				campaign.SelectedHero = campaign.PossibleHeroes[0];
				// The hero goes on the map with one companion, passed as a clone rather than the
				// campaign's own object.
				map.buildUp(campaign.SelectedHero, new Charakter[] {campaign.AllCompanions[0].clone()}, null, null, null);
				Game game = new Game(map, new bool[4]);

				okTapper.Interval = 100;
				okTapper.Tick += delegate {
					foreach (Form f in Application.OpenForms)
						if (f is gapiControls.ConfirmationDialog) { f.Close(); break; }
				};
				okTapper.Start();
				MapReporter report = game.start(poroba);

				// Only teams 0 and 1 play here. The winner must have all objectives complete and
				// at least one recorded, the loser must not, and both teams must have made moves.
				Assert.True(report.winnerTeam == 0 || report.winnerTeam == 1);
				Assert.True(map.checkAllObjectivesComplete(report.winnerTeam));
				Assert.False(map.checkAllObjectivesComplete((byte)(1 - report.winnerTeam)));
				Assert.NotEmpty(report.fullFilledObjectives[report.winnerTeam]);
				Assert.True(report.executedMoves[0] > 0 && report.executedMoves[1] > 0);
			}
			finally
			{
				// The timer is disposed before endGame, so it stops ticking before the game is
				// torn down.
				okTapper.Dispose();
				poroba.endGame();
				Constants.SHOW_INTRO = intro;
			}
		}
	}

	/// <summary>
	/// The rules a map rests on, on an 11x11 grass map (trespass cost 2) with mud (cost 5) and
	/// rocks (a graphic object) where a test puts them.
	/// </summary>
	public class MapRuleTests
	{
		/// <summary>
		/// xUnit creates a new instance for each test, so every test starts from all-grass tiles.
		/// mud and rock must run before build, because build passes this array to the Map.
		/// </summary>
		private readonly Tile[,] tiles = new Tile[11, 11];
		private Map map;

		public MapRuleTests()
		{
			for (int x = 0; x < 11; x++)
				for (int y = 0; y < 11; y++)
					tiles[x, y] = new Tile(0, null, null);
		}

		/// <summary>
		/// One action object serves as both actions of every unit made by unit.
		/// </summary>
		private static readonly Action strike = new Action("strike", "", 4, 0, 3, false, false,
			new Coordinate[] {new Coordinate(0, 0)}, true, false, 10, 0);

		/// <summary>
		/// Tile type index 0 is grass (cost 2) and index 1 is mud (cost 5), matching the indices
		/// that Tile is given in the constructor and in mud.
		/// </summary>
		private Map build(params Objective[] team0Objectives)
		{
			TileType grass = new TileType("grass", 2, 0, 0, System.Drawing.Color.Green, new TileType.Transition[0]);
			TileType mud = new TileType("mud", 5, 0, 0, System.Drawing.Color.Brown, new TileType.Transition[0]);
			map = new Map("rules", null, null, tiles, new TileType[] {grass, mud}, new Coordinate[4],
				new Coordinate[0], new byte[4], null, enmActionTypes.blunt, team0Objectives, null, null, null);
			return map;
		}

		private void mud(int x, int y) { tiles[x, y] = new Tile(1, null, null); }
		private void rock(int x, int y) { tiles[x, y] = new Tile(0, null, new GraphicObject(GAPIimage.getEmptyPic())); }

		/// <summary>
		/// Without a mind argument, each unit gets a new default Ganglyon.
		/// </summary>
		private Charakter unit(int x, int y, byte team, int ap, byte see, bool seesThrough, Ganglyon mind = null)
		{
			Charakter c = new Charakter("u", see, seesThrough, 20, 10, ap, 0, 10, 0,
				new Resistency[] {Resistency.normal, Resistency.normal, Resistency.normal, Resistency.normal},
				0f, 0f, strike, strike, new GAPIimage[4], new GAPIimage[4], new GAPIimage[4], null, mind ?? new Ganglyon());
			c.setOriginalTeam(team);
			map.setCharakter(new Coordinate(x, y), c);
			c.place(map, new Coordinate(x, y));
			return c;
		}

		/// <summary>
		/// Matches on X and Y, so any Coordinate object for that field is found.
		/// </summary>
		private static bool has(System.Collections.ArrayList list, int x, int y)
		{
			foreach (Coordinate c in list)
				if (c.X == x && c.Y == y) return true;
			return false;
		}

		[Fact]
		public void MovingPaysEachTilesCostAndKeepsTheCheapestWay()
		{
			mud(5, 4);
			build().disableFogOfWar();
			Charakter walker = unit(5, 5, 0, 10, 1, false);
			walker.getPotentialLegalTargets(map);

			// One step onto the mud at 5,4 costs 5 of the 10 AP, leaving 5.
			Assert.Equal(5, walker.getRestAPat(new Coordinate(5, 4)));
			// through the mud 5 + 2 is cheaper than around it, 4 x 2
			Assert.Equal(3, walker.getRestAPat(new Coordinate(5, 3)));
			// The path is listed from the target back to the start.
			Assert.Equal(new[] {new Coordinate(5, 3), new Coordinate(5, 4), new Coordinate(5, 5)},
				walker.getPathTo(new Coordinate(5, 3)).ToArray(typeof(Coordinate)));
			// 0,5 is five grass steps, 5·2 = 10 AP, so it is reached with 0 left. 0,4 needs 12.
			// 5,0 needs 5 + 4·2 = 13 through the mud, and more around it.
			Assert.Equal(0, walker.getRestAPat(new Coordinate(0, 5)));
			Assert.False(walker.canMoveTo(new Coordinate(0, 4)));
			Assert.False(walker.canMoveTo(new Coordinate(5, 0)));
		}

		[Fact]
		public void MovesPassAlliesButNotEnemiesRocksOrUnseenTiles()
		{
			rock(4, 5);
			build().disableFogOfWar();
			// 4 AP is two grass steps. The ally at 5,4, the enemy at 6,5, the rock at 4,5 and
			// unseen 5,7 sit within that distance.
			Charakter walker = unit(5, 5, 0, 4, 1, false);
			unit(5, 4, 0, 4, 1, false);
			unit(6, 5, 1, 4, 1, false);
			map.setUnseen(new System.Collections.ArrayList {new Coordinate(5, 7)}, 0);
			walker.getPotentialLegalTargets(map);

			// The walker cannot stop on the ally's field but can pass through it: 5,3 beyond it is
			// reached with 0 AP left.
			Assert.False(walker.canMoveTo(new Coordinate(5, 4)));
			Assert.Equal(0, walker.getRestAPat(new Coordinate(5, 3)));
			Assert.False(walker.canMoveTo(new Coordinate(6, 5)));
			Assert.False(walker.canMoveTo(new Coordinate(7, 5)));
			Assert.False(walker.canMoveTo(new Coordinate(4, 5)));
			// Within two steps, 3,5 can only be reached through the rock, and 7,5 only through the
			// enemy.
			Assert.False(walker.canMoveTo(new Coordinate(3, 5)));
			Assert.True(walker.canMoveTo(new Coordinate(5, 6)));
			Assert.False(walker.canMoveTo(new Coordinate(5, 7)));
		}

		[Fact]
		public void ActionReachIsTheRangeCutBehindRocksAndUnits()
		{
			rock(6, 5);
			build();
			Charakter archer = unit(5, 5, 0, 10, 1, false);
			unit(5, 6, 1, 10, 1, false);
			// The strike's reach is three fields by orthogonal steps: 5,2 and 4,3 are inside it,
			// while 5,1 and 3,3, at four steps, are not.
			System.Collections.ArrayList reach = archer.getLegalTargets(map, 0);

			Assert.True(has(reach, 5, 2) && has(reach, 2, 5) && has(reach, 4, 3));
			Assert.False(has(reach, 5, 1) || has(reach, 3, 3));
			Assert.False(has(reach, 6, 5) || has(reach, 7, 5));
			Assert.True(has(reach, 5, 6));
			Assert.False(has(reach, 5, 7));

			// This action differs from strike only in its sixth and seventh arguments, and with
			// them its reach passes the rock and the unit.
			Action overAll = new Action("lob", "", 4, 0, 3, true, true, new Coordinate[] {new Coordinate(0, 0)}, true, false, 10, 0);
			reach = Constants.reachTree.getReachableFields(map, new Coordinate(5, 5), overAll);
			Assert.True(has(reach, 7, 5) && has(reach, 5, 7) && has(reach, 6, 5));
		}

		[Fact]
		public void SightEndsAtRocksAndUnitsUnlessTheUnitSeesThrough()
		{
			rock(6, 5);
			build();
			unit(5, 6, 2, 10, 1, false);
			unit(5, 5, 0, 10, 3, false);
			// The team-0 viewer at 5,5 sees 3 fields. It sees the rock at 6,5 and the unit at 5,6,
			// but neither field behind them, and it sees 5,2 but not 5,1.
			Assert.True(map.getSeen(6, 5, 0) && map.getSeen(5, 6, 0) && map.getSeen(5, 2, 0));
			Assert.False(map.getSeen(7, 5, 0) || map.getSeen(5, 7, 0) || map.getSeen(5, 1, 0));

			// This team-1 unit sees through units, so 5,7 is visible behind the units at 5,5 and
			// 5,6. 5,8 is 4 fields away, past its range of 3.
			unit(5, 4, 1, 10, 3, true);
			Assert.True(map.getSeen(7, 4, 1) && map.getSeen(5, 7, 1));
			Assert.False(map.getSeen(5, 8, 1));
		}

		[Fact]
		public void ObjectivesAreMetWhenTheTeamIsDownOrTheTimeHasCome()
		{
			KillTeamObjective beat = new KillTeamObjective("beat them", "", null, 1, false, false);
			TimeObjective hold = new TimeObjective("hold", "", null, 600, false, false);
			build(beat, hold);
			Charakter hero = unit(2, 2, 0, 10, 1, false);
			Charakter bandit = unit(8, 8, 1, 10, 1, false);
			Charakter[] all = {hero, bandit};

			Assert.Null(map.checkObjectives(0, all, 599));
			// The time objective is due at 600, and 600 - 599 = 1 is left.
			Assert.Equal(1, hold.getRestTime());
			Assert.False(map.checkAllObjectivesComplete(0));

			bandit.HP = 0;
			Assert.Same(beat, map.checkObjectives(0, all, 599));
			// An objective is returned once, when it is met; the next check with the same state
			// returns null.
			Assert.Null(map.checkObjectives(0, all, 599));
			// neither objective is sufficient alone
			Assert.False(map.checkAllObjectivesComplete(0));
			Assert.Same(hold, map.checkObjectives(0, all, 600));
			Assert.True(map.checkAllObjectivesComplete(0));
			Assert.Equal(2, map.getFinishedObjectives(0).Count);

			// The same kill objective with its fifth argument true completes the team's objectives
			// by itself as soon as it is met.
			KillTeamObjective alone = new KillTeamObjective("beat them", "", null, 1, true, false);
			build(alone, new TimeObjective("hold", "", null, 600, false, false));
			Assert.Same(alone, map.checkObjectives(0, all, 10));
			Assert.True(map.checkAllObjectivesComplete(0));
		}

		[Fact]
		public void HeroTakesItsItemsOnceIntoEveryMap()
		{
			Assert.True(DataExtractor.setNewByPath(CampaignTests.campaignFile(".dat")));
			Hero knight;
			using (BinaryReader reader = new BinaryReader(File.OpenRead(CampaignTests.campaignFile(".cam"))))
				knight = Loader.loadCampaign(reader).PossibleHeroes[0];
			// helmet +1 armor, shield +3 evasion, blade +5 attack points, coat +10 max HP
			for (int map = 0; map < 2; map++)
			{
				Hero onMap = knight.getLeveledCharakter();
				Assert.Equal(new[] {90, 90, 3, 23, 45}, new[] {onMap.MaxHP, onMap.HP, onMap.BasicArmor,
					onMap.EvasionPoints, onMap.getAction(0).getAttackPoints()});
			}
			Assert.Equal(new[] {80, 2, 20, 40}, new[] {knight.OriginalMaxHP, knight.OriginalBasicArmor,
				knight.OriginalEvasionPoints, knight.getAction(0).getAttackPoints()});

			knight.upgradeTalent(Hero.HeroTalent.robustness);
			Hero robust = knight.getLeveledCharakter();
			// Robustness scales the base values by GENERAL_LEVEL_GAIN, cut to int, and the items
			// are then added on top: +10 for the coat and +1 for the helmet.
			Assert.Equal(new[] {(int)(80 * Constants.GENERAL_LEVEL_GAIN) + 10, (int)(2 * Constants.GENERAL_LEVEL_GAIN) + 1},
				new[] {robust.MaxHP, robust.BasicArmor});

			// a ring's +5 max HP adds to the coat's, and its +1 blunt resistance goes on each copy alone
			HeroItemVirtue life = new HeroItemVirtue();
			life.itemEffect = ItemEffect.maxHPChange;
			life.amount = 5;
			HeroItemVirtue guard = new HeroItemVirtue();
			guard.itemEffect = ItemEffect.bluntDefChange;
			guard.amount = 1;
			HeroItem[] worn = knight.Items;
			// Array.Resize makes a new array, so it has to be assigned back to Items for the ring
			// to count.
			System.Array.Resize(ref worn, worn.Length + 1);
			worn[worn.Length - 1] = new HeroItem("ring", "", HeroItemType.armor, null, new[] {life, guard});
			knight.Items = worn;
			Resistency blunt = knight.getResistency(enmActionTypes.blunt);
			Assert.Equal((int)(80 * Constants.GENERAL_LEVEL_GAIN) + 15, knight.getLeveledCharakter().MaxHP);
			Assert.Equal(blunt + 1, knight.getLeveledCharakter().getResistency(enmActionTypes.blunt));
			// The hero's own resistance stays unchanged; only the leveled copy gets the ring's +1.
			Assert.Equal(blunt, knight.getResistency(enmActionTypes.blunt));
		}

		[Fact]
		public void WatchtowerShowsItsAreaWhileAUnitStandsOnIt()
		{
			build();
			MapEvent tower = new MapEvent(new Coordinate(5, 5), "tower", null, true, true, true, 3);
			map.setMapEvent(new Coordinate(5, 5), tower);
			Charakter scout = unit(5, 5, 0, 10, 1, false);
			Assert.True(tower.isHidden(0));
			Assert.False(map.getSeen(5, 8, 0));

			// Stepping on the tower reveals 3 fields around 5,5 for team 0 only: 5,8 and 8,5
			// become seen, 5,9 does not, and team 1 sees none of them.
			tower.steppedOn(new Game(map, new bool[4]), map);
			Assert.False(tower.isHidden(0));
			Assert.True(tower.isHidden(1));
			Assert.True(map.getSeen(5, 8, 0) && map.getSeen(8, 5, 0));
			Assert.False(map.getSeen(5, 9, 0) || map.getSeen(5, 8, 1));

			tower.steppedOff(map, scout);
			Assert.False(map.getSeen(5, 8, 0));
			// Stepping off takes back the sight, but the fields remain marked as visited.
			Assert.True(map.getVisited(5, 8, 0));
		}

		[Fact]
		public void TrapSpawnsItsTeamsUnitOnAFreeFieldOrNone()
		{
			// Every field except 5,5 is rock. The first pass (walled = 1) has no free field for
			// the spawn. The second pass finds 5,4, which was cleared at the end of the first
			// pass.
			for (int x = 0; x < 11; x++)
				for (int y = 0; y < 11; y++)
					if (x != 5 || y != 5) rock(x, y);
			for (int walled = 1; walled >= 0; walled--)
			{
				build();
				Charakter walker = unit(5, 5, 0, 10, 1, false);
				MapEvent trap = new MapEvent(new Coordinate(5, 5), "trap", null, false, 0, false, false, walker.clone(), 1, 2, 0);
				map.setMapEvent(new Coordinate(5, 5), trap);
				Game game = new Game(map, new bool[4]);
				if (walled == 1)
				{
					trap.steppedOn(game, map);
					Assert.Single(map.getAllCharakters());
				}
				else
				{
					// a spawn ends in the map screen's list of next units, which is not here
					Assert.Throws<System.NullReferenceException>(() => trap.steppedOn(game, map));
					Assert.Equal(2, map.getCharakterAt(new Coordinate(5, 4)).Team);
				}
				// The field is cleared after each pass; only the clearing after the first pass
				// matters, because build in the second pass reads it.
				tiles[5, 4] = new Tile(0, null, null);
			}
		}

		/// <summary>
		/// Runs a private step of DrCox, the AI, for the unit on this map.
		/// </summary>
		private object ai(Charakter c, string method, params object[] args)
		{
			// The three private static fields of DrCox are set before every call so that its steps
			// work on this map and unit. Names starting with "best" are read as fields instead of
			// being called as methods.
			const System.Reflection.BindingFlags hidden = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
			typeof(DrCox).GetField("map", hidden).SetValue(null, map);
			typeof(DrCox).GetField("charak", hidden).SetValue(null, c);
			typeof(DrCox).GetField("ganglyon", hidden).SetValue(null, c.Ganglyon);
			return method.StartsWith("best") ? typeof(DrCox).GetField(method, hidden).GetValue(null)
				: typeof(DrCox).GetMethod(method, hidden).Invoke(null, args);
		}

		[Fact]
		public void AiWeighsAnEffectByTheResistencyAndSideOfTheUnitItHits()
		{
			build();
			Action shield = new Action("shield", "", 4, 0, 1, false, false, new Coordinate[] {new Coordinate(0, 0)}, true, true, 10, 0);
			shield.setTemporaryEffect(enmActionTypes.magic, new TemporaryEffect("shield", "", 3, 0, 0, false, 4, 0, 0, 0, 0, 0, 0, 0f, 0f));
			Charakter priest = unit(5, 5, 0, 10, 3, false, new Ganglyon(false, false, 0, 5, 1f, 1f, 1f, 1f));
			priest.setAction(shield, 0);
			// the priest is immune to magic, its ally is not
			priest.getAllResistencies()[(int)enmActionTypes.magic] = Resistency.immune;
			unit(5, 4, 0, 10, 1, false);
			short[] rating = (short[])ai(priest, "cAEhelp", new Coordinate(5, 5), shield);
			Assert.True(rating[0] > 0);
			// The ally at 5,4 is reported as the target; the priest, immune to magic, is not.
			Assert.Equal(new short[] {5, 4}, new[] {rating[1], rating[2]});

			// shielding an enemy is no choice
			map.setCharakter(new Coordinate(5, 4), null);
			unit(5, 6, 1, 10, 1, false);
			rating = (short[])ai(priest, "cAEhelp", new Coordinate(5, 5), shield);
			Assert.Equal(new short[] {0, -1, -1}, rating);
		}

		[Fact]
		public void FleeingAiHealsItselfOnTheFieldItMovesTo()
		{
			build().disableFogOfWar();
			Action bandage = new Action("bandage", "", 4, 0, 0, false, false, new Coordinate[] {new Coordinate(0, 0)}, false, true, 10, 0);
			bandage.setHealing(6, 6, 0, 0, false);
			Charakter hurt = unit(5, 5, 0, 10, 1, false);
			hurt.setAction(bandage, 0);
			hurt.HP = 5;
			hurt.ActionPoints = 10;
			// prepareData runs before flee, both working on the static state that ai has just set.
			ai(hurt, "prepareData");
			ai(hurt, "flee");
			byte[] action = (byte[])ai(hurt, "bestActionNumber");
			Coordinate[] target = (Coordinate[])ai(hurt, "bestActionTargets");
			// The first legal-target list holds the move fields, and bestActionNumber and
			// bestActionTargets are indexed in parallel with it.
			System.Collections.ArrayList moves = hurt.getLegalTargets(map)[0];
			// At 5,3, two fields from the start, the chosen action is 1. The loop then requires
			// every chosen action to target the very field moved to.
			Assert.Equal(1, action[moves.IndexOf(new Coordinate(5, 3))]);
			for (int i = 0; i < action.Length; i++)
				if (action[i] != 0) Assert.Equal(moves[i], target[i]);
		}
	}
}
