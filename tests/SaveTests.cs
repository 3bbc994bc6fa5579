using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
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
		// this run's saves (test runs may share the output folder)
		private static readonly string prefix = "savetest" + System.Diagnostics.Process.GetCurrentProcess().Id + "_";

		public void Dispose()
		{
			if (!Directory.Exists(saves))
				return;
			foreach (string file in Directory.GetFiles(saves, prefix + "*.pos"))
				File.Delete(file);
			if (!savesExisted && Directory.GetFileSystemEntries(saves).Length == 0)
				Directory.Delete(saves);
		}

		/// <summary>
		/// The shipped campaign with its first hero and its first map loaded as the active one.
		/// </summary>
		internal static Campaign campaign()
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
		public void SavedGameLoadsBackAsItWasBetweenMapsAndMidMap()
		{
			Campaign c = campaign();
			c.PlayTime = 123456;
			c.RestTalentPoints = 4;
			c.RestPromotions = 3;
			c.RestEnhancements = 2;
			c.SelectedHero.upgradeTalent(Hero.HeroTalent.power);
			c.AllCompanions[0].RestPromotions = 2;

			// between two maps
			Campaign back = saveAndLoad(c, prefix + "between");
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

			// in the map: the hero moved onto the event (which shows him the fields around it), hurt
			// and turned, a bandit under an effect, a few ticks on
			Map map = c.ActiveMap;
			map.buildUp(c.SelectedHero, null, null, null, null);
			Game game = new Game(map, new bool[] {true, false, false, false});
			game.setMapReporter(new MapReporter());
			c.RunningGame = game;
			Charakter hero = null, bandit = null;
			foreach (Charakter ch in map.getAllCharakters())
			{
				if (ch is Hero) hero = ch;
				else if (ch.Team == 1 && bandit == null) bandit = ch;
			}
			MapEvent ev = map.getAllMapEvents()[0];
			map.setCharakter(hero.getPosition(), null);
			map.setUnseen(hero.SeenCoords, hero.Team);
			hero.place(map, ev.Coord);
			map.setCharakter(ev.Coord, hero);
			ev.steppedOn(game, map);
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
			ev.Activated = true;
			ev.RestDelay = 3;
			map.getAllObjectives(1)[1].Accomplished = true;

			back = saveAndLoad(c, prefix + "midmap");
			Game g = back.RunningGame;
			Map m = back.ActiveMap;
			Assert.Equal(41u, g.WorldTicks);
			Assert.Equal(3, g.QuickSafesLeft);
			Assert.Equal(6, g.getMapReporter().executedMoves[1]);
			Assert.Same(m.getCharakterAt(ev.Coord), g.StartCharakter);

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
					Assert.Equal(new object[] {te.Name, te.Duration, te.RoundsDone, te.ArmorChange, be.LinkedTo == b},
						new object[] {be.Name, be.Duration, be.RoundsDone, be.ArmorChange, true});
				}
				Assert.Equal(new object[] {u.Ganglyon.Orders, u.Ganglyon.PivotPosition.ToString(), u.Ganglyon.RoamMaxRange, u.Ganglyon.WarningPosition.ToString(), u.Ganglyon.NextWayPointIndex},
					new object[] {b.Ganglyon.Orders, b.Ganglyon.PivotPosition.ToString(), b.Ganglyon.RoamMaxRange, b.Ganglyon.WarningPosition.ToString(), b.Ganglyon.NextWayPointIndex});
			}
			Assert.Single(unitsBack[Array.IndexOf(units, bandit)].getLinkedTempEffects());

			// the fog: every team's visited fields, and what the player's team sees (the hero and
			// the event he stands on; the others see anew from where they are placed back)
			for (int x = 0; x < 12; x++)
				for (int y = 0; y < 12; y++)
				{
					for (byte t = 0; t < 4; t++)
						Assert.Equal(map.getVisited(x, y, t), m.getVisited(x, y, t));
					Assert.Equal(map.getSeenCount(new Coordinate(x, y), 0), m.getSeenCount(new Coordinate(x, y), 0));
				}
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

			// a far sight cast before saving wears off after loading
			HeroAbility eagleEye = Array.Find(((Hero)hero).Abilities, a => a.FarSeeing);
			eagleEye.executeAbility(game, (Hero)hero, map, 41);
			Hero heroBack = (Hero)saveAndLoad(c, prefix + "farsight").ActiveMap.getCharakterAt(ev.Coord);
			heroBack.startRound(m);
			heroBack.worldTick(41u + eagleEye.Duration);
			Assert.Equal(uint.MaxValue, Array.Find(heroBack.Abilities, a => a.FarSeeing).WearOffTime);

			// a save written over a longer one of the same name holds just the new save
			c.RunningGame = null;
			saveAndLoad(c, prefix + "between");
			saveAndLoad(c, prefix + "midmap");
			Assert.Equal(new FileInfo(Path.Combine(saves, prefix + "between.pos")).Length,
				new FileInfo(Path.Combine(saves, prefix + "midmap.pos")).Length);
		}

		/// <summary>
		/// This test's saves shown in a menu's list, once the real one is there (some lists are
		/// filled on a thread of their own).
		/// </summary>
		private static string[] listed(object menu, string list)
		{
			gapiControls.GapiListBox box = (gapiControls.GapiListBox)BriefingTests.field(menu, list);
			string[] names = new string[0];
			for (int i = 0; i < 50 && names.Length == 0; i++, Thread.Sleep(100))
				names = Array.FindAll(Array.ConvertAll(box.Items, o => o.ToString()), n => n.StartsWith(prefix));
			return names;
		}

		[Fact]
		public void FileThatIsNoSaveIsPassedOverByTheLists()
		{
			Campaign c = campaign();
			Directory.CreateDirectory(saves);
			Saver.CampaignToSave = c;
			Assert.True(Saver.saveGame(prefix + "real"));
			byte[] real = File.ReadAllBytes(Path.Combine(saves, prefix + "real.pos"));
			File.WriteAllBytes(Path.Combine(saves, prefix + "empty.pos"), new byte[0]);
			File.WriteAllBytes(Path.Combine(saves, prefix + "header.pos"), real.Take(17).ToArray());
			File.WriteAllBytes(Path.Combine(saves, prefix + "cut.pos"), real.Take(30).ToArray());
			File.WriteAllText(Path.Combine(saves, prefix + "text.pos"), "no save at all");

			// the main menu looks through the saves when the program starts
			PoRoBa game = new PoRoBa();
			try
			{
				game.setCampaign(c);
				string[] realOnly = {prefix + "real"};
				Assert.Equal(realOnly, listed(new gameMenu.MenuLoad(game, null), "availableSaves"));
				Assert.Equal(realOnly, listed(new gameMenu.MenuSave(game, null), "availableSaves"));
				GAPIimage pic = new GAPIimage(240, 320, new ushort[240 * 320]);
				Type saveFrame = typeof(gui.GameDialog).GetNestedType("SaveFrame", BindingFlags.NonPublic);
				Assert.Equal(realOnly, listed(Activator.CreateInstance(saveFrame, pic, pic, pic), "previousSavesBox"));
				Assert.NotNull(new gameMenu.MenuRunningMain(game, null));
			}
			finally
			{
				game.endGame();
			}
		}
	}
}
