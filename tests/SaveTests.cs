using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace PoRoBa.UnitTests
{
	/// <summary>
	/// Saves in saves/ beside the exe: a game saved by Saver loads back through Loader as it was,
	/// and a .pos file that is no save is passed over by the lists of saves. In the display's
	/// collection, since the lists need the program's form and the campaign sets globals.
	/// </summary>
	[Collection("Display")]
	public class SaveTests : IDisposable
	{
		private static readonly string folder = Path.GetDirectoryName(typeof(Loader).Assembly.Location);
		private static readonly string saves = Path.Combine(folder, "saves");
		private readonly bool savesExisted = Directory.Exists(saves);

		public void Dispose()
		{
			foreach (string file in Directory.GetFiles(saves, "savetest*.pos"))
				File.Delete(file);
			if (!savesExisted && Directory.GetFileSystemEntries(saves).Length == 0)
				Directory.Delete(saves);
		}

		/// <summary>
		/// The shipped campaign with its first hero and its first map loaded as the active one.
		/// </summary>
		private static Campaign campaign()
		{
			string dir = Path.Combine(folder, "campaigns");
			Assert.True(DataExtractor.setNewByPath(Path.Combine(dir, "Borderland.dat")));
			using (BinaryReader reader = new BinaryReader(File.OpenRead(Path.Combine(dir, "Borderland.cam"))))
			{
				Campaign c = Loader.loadCampaign(reader);
				c.FileName = "Borderland";
				c.SelectedHero = c.PossibleHeroes[0];
				c.ActiveMap = Loader.loadMap(reader);
				return c;
			}
		}

		private static Campaign saveAndLoad(Campaign c, string name)
		{
			Directory.CreateDirectory(saves);
			Saver.CampaignToSave = c;
			Assert.True(Saver.saveGame(name));
			using (BinaryReader reader = new BinaryReader(File.OpenRead(Path.Combine(saves, name + ".pos"))))
				return Loader.loadSaveGame(reader);
		}

		[Fact]
		public void GameSavedMidMapLoadsBackAsItWas()
		{
			Campaign c = campaign();
			c.PlayTime = 123456;
			c.RestTalentPoints = 4;
			c.RestPromotions = 3;
			c.RestEnhancements = 2;
			c.SelectedHero.upgradeTalent(Hero.HeroTalent.power);
			c.AllCompanions[0].RestPromotions = 2;

			// between two maps
			Campaign back = saveAndLoad(c, "savetest_between");
			Assert.Null(back.RunningGame);
			Assert.Equal(c.Name, back.Name);
			Assert.Equal(new int[] {0, 123456, 4, 3, 2}, new int[] {back.ActiveMapNumber, back.PlayTime,
				back.RestTalentPoints, back.RestPromotions, back.RestEnhancements});
			Assert.Equal(c.SelectedHero.Name, back.SelectedHero.Name);
			Assert.Equal(1, back.SelectedHero.getTalentLevels(Hero.HeroTalent.power));
			Assert.Equal(2, back.AllCompanions[0].RestPromotions);
			Assert.Equal(c.PossibleActions.Length, back.PossibleActions.Length);
			Assert.Equal(c.PossibleItems.Length, back.PossibleItems.Length);
			Assert.Equal(c.PossibleAbilities.Length, back.PossibleAbilities.Length);
			// what the hero holds is taken from these lists, as the selection menus expect
			Assert.Contains(back.SelectedHero.getAction(0), back.PossibleActions);
			Assert.Contains(back.SelectedHero.getAction(1), back.PossibleActions);
			Assert.All(back.SelectedHero.Abilities, a => Assert.Contains(a, back.PossibleAbilities));
			Assert.All(back.SelectedHero.Items, it => Assert.Contains(it, back.PossibleItems));
			Assert.NotEmpty(back.SelectedHero.Abilities);

			// in the map: a unit moved, hurt, turned and under an effect, a few ticks on
			Map map = c.ActiveMap;
			map.buildUp(c.SelectedHero, new Charakter[] {c.AllCompanions[0].clone()}, null, null, null);
			Game game = new Game(map, new bool[] {true, false, false, false});
			game.setMapReporter(new MapReporter());
			c.RunningGame = game;
			Charakter hero = null, bandit = null;
			foreach (Charakter ch in map.getAllCharakters())
			{
				if (ch is Hero) hero = ch;
				else if (ch.Team == 1 && bandit == null) bandit = ch;
			}
			map.setCharakter(hero.getPosition(), null);
			hero.place(map, new Coordinate(4, 6));
			map.setCharakter(hero.getPosition(), hero);
			hero.takeDamage(25);
			hero.SP = 3;
			hero.ActionPoints = 7;
			hero.LookingTo = Direction.left;
			Action bash = Array.Find(c.PossibleActions, a => a.hasTemporaryEffect());
			TemporaryEffect effect = bash.getTempEffect().linkTo(bash.getTempEffectType(), 0, bandit);
			effect.RoundsDone = 1;
			bandit.addTemporaryEffect(effect, map);
			bandit.takeDamage(5);
			game.WorldTicks = 41;
			game.QuickSafesLeft = 3;
			game.getMapReporter().executedMoves[1] = 6;
			typeof(Game).GetField("currentCharakter", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game, hero);
			map.setVisited(11, 0, 0);
			MapEvent ev = map.getAllMapEvents()[0];
			ev.Activated = true;
			ev.RestDelay = 3;
			map.getAllObjectives(1)[1].Accomplished = true;

			back = saveAndLoad(c, "savetest_midmap");
			Game g = back.RunningGame;
			Map m = back.ActiveMap;
			Assert.Equal(41u, g.WorldTicks);
			Assert.Equal(3, g.QuickSafesLeft);
			Assert.Equal(6, g.getMapReporter().executedMoves[1]);
			Assert.Same(m.getCharakterAt(4, 6), g.StartCharakter);

			Charakter[] units = map.getAllCharakters(), unitsBack = m.getAllCharakters();
			Assert.Equal(units.Length, unitsBack.Length);
			for (int i = 0; i < units.Length; i++)
			{
				Charakter u = units[i], b = unitsBack[i];
				Assert.Equal(u.getPosition().ToString(), b.getPosition().ToString());
				Assert.Equal(u.GetType(), b.GetType());
				Assert.Equal(new object[] {u.Name, u.OriginalTeam, u.Team, u.LookingTo, u.RestLiveTime},
					new object[] {b.Name, b.OriginalTeam, b.Team, b.LookingTo, b.RestLiveTime});
				Assert.Equal(new int[] {u.HP, u.SP, u.ActionPoints, u.MaxHP, u.MaxSP, u.MaxAP, u.TurnDelay, u.BasicArmor, u.EvasionPoints, u.SeeRange},
					new int[] {b.HP, b.SP, b.ActionPoints, b.MaxHP, b.MaxSP, b.MaxAP, b.TurnDelay, b.BasicArmor, b.EvasionPoints, b.SeeRange});
				Assert.Equal(u.getLinkedTempEffects().Count, b.getLinkedTempEffects().Count);
				for (int e = 0; e < u.getLinkedTempEffects().Count; e++)
				{
					TemporaryEffect te = (TemporaryEffect)u.getLinkedTempEffects()[e], be = (TemporaryEffect)b.getLinkedTempEffects()[e];
					Assert.Equal(new object[] {te.Name, te.RoundsDone, te.ArmorChange, te.Removable, te.AssimilationTeam},
						new object[] {be.Name, be.RoundsDone, be.ArmorChange, be.Removable, be.AssimilationTeam});
				}
				Assert.Equal(new object[] {u.Ganglyon.Orders, u.Ganglyon.PivotPosition.ToString(), u.Ganglyon.RoamMaxRange, u.Ganglyon.WarningPosition.ToString(), u.Ganglyon.NextWayPointIndex},
					new object[] {b.Ganglyon.Orders, b.Ganglyon.PivotPosition.ToString(), b.Ganglyon.RoamMaxRange, b.Ganglyon.WarningPosition.ToString(), b.Ganglyon.NextWayPointIndex});
			}
			Assert.Single(unitsBack[Array.IndexOf(units, bandit)].getLinkedTempEffects());

			for (int x = 0; x < 12; x++)
				for (int y = 0; y < 12; y++)
					for (byte t = 0; t < 4; t++)
						Assert.Equal(map.getVisited(x, y, t), m.getVisited(x, y, t));
			Assert.True(m.getVisited(11, 0, 0));

			Assert.Single(m.getAllMapEvents());
			MapEvent evBack = m.getAllMapEvents()[0];
			Assert.Equal(ev.Coord.ToString(), evBack.Coord.ToString());
			Assert.Equal(new object[] {true, (short)3, ev.isHidden(0), ev.isHidden(1)},
				new object[] {evBack.Activated, evBack.RestDelay, evBack.isHidden(0), evBack.isHidden(1)});

			for (byte t = 0; t < 4; t++)
				Assert.Equal(Array.ConvertAll(map.getAllObjectives(t), o => o.Accomplished),
					Array.ConvertAll(m.getAllObjectives(t), o => o.Accomplished));
			Assert.True(m.getAllObjectives(1)[1].Accomplished);
		}
	}
}
