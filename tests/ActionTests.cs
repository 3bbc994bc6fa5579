/*
 * Each test gets a fresh instance, so the constructor swaps in the fixed dice and builds a new
 * 11x11 map and game with the acting unit at (5,6); Dispose puts the dice back. Most tests place a
 * second unit on (5,5), run act and read the ActionResultReporter, whose arrays have one entry per
 * hit field, so index 0 is (5,5). The last test saves an action through Saver's private
 * saveAction, reads it back with Loader's private loadAction, and compares the bytes of both
 * saves.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using Xunit;

namespace PoRoBa.UnitTests
{
	/// <summary>
	/// Action.performAction on an 11x11 plain map, with every roll of Constants.randomizer fixed
	/// to the middle, so an event with chance p happens exactly when 0.5 is below p.
	/// </summary>
	public class ActionTests : IDisposable
	{
		/// <summary>
		/// Random's other methods built on Sample also land in the middle.
		/// </summary>
		private class HalfDice : Random
		{
			protected override double Sample() { return 0.5; }
			public override double NextDouble() { return 0.5; }
			/// <summary>
			/// The midpoint of the range: Next(0, 100) gives 50, Next(0, 7) gives 3.
			/// </summary>
			public override int Next(int min, int max) { return min + (max - min) / 2; }
		}

		/// <summary>
		/// Field initializers run before the constructor body, so this keeps the randomizer in use
		/// before the test.
		/// </summary>
		private readonly Random oldRandomizer = Constants.randomizer;
		private readonly Map map;
		private readonly Game game;
		private readonly Charakter attacker;

		public ActionTests()
		{
			Constants.randomizer = new HalfDice();
			// All tiles are built alike with 0, and the map's only tile type is plain.
			Tile[,] tiles = new Tile[11, 11];
			for (int x = 0; x < 11; x++)
				for (int y = 0; y < 11; y++)
					tiles[x, y] = new Tile(0, null, null);
			TileType plain = new TileType("plain", 1, 0, 0, Color.Green, new TileType.Transition[0]);
			map = new Map("test", null, null, tiles, new TileType[] {plain}, new Coordinate[4], new Coordinate[0],
				new byte[4], null, enmActionTypes.blunt, null, null, null, null);
			game = new Game(map, new bool[4]);
			// Team 0, evasion 10 and armor 0.
			attacker = unit(5, 6, 0, 10, 0);
		}

		public void Dispose()
		{
			Constants.randomizer = oldRandomizer;
		}

		/// <summary>
		/// A unit with 50 HP and 10 SP; resistencies default to normal.
		/// </summary>
		private Charakter unit(int x, int y, byte team, int evasion, int armor, params Resistency[] res)
		{
			// One resistency per damage kind, in the order of the attack arrays: blunt, sharp,
			// elemental, magic.
			if (res.Length == 0)
				res = new Resistency[] {Resistency.normal, Resistency.normal, Resistency.normal, Resistency.normal};
			Charakter c = new Charakter("u" + x + y, 1, false, 50, 10, 10, 10, evasion, armor, res, 0f, 0f,
				null, null, new GAPIimage[4], new GAPIimage[4], new GAPIimage[4], null, new Ganglyon());
			c.setOriginalTeam(team);
			map.setCharakter(new Coordinate(x, y), c);
			c.place(map, new Coordinate(x, y));
			return c;
		}

		private static Action action(ushort attackPoints, ushort crit, bool enemies, bool mates, params Coordinate[] zone)
		{
			// An empty zone means only the target field itself.
			if (zone.Length == 0)
				zone = new Coordinate[] {new Coordinate(0, 0)};
			return new Action("a", "d", 1, 0, 3, false, false, zone, enemies, mates, attackPoints, crit);
		}

		private static Action attack(ushort attackPoints, ushort crit, ushort blunt)
		{
			Action a = action(attackPoints, crit, true, false);
			// The blunt value goes into both arrays, with the other three kinds left at 0.
			a.setAttack(new ushort[] {blunt, 0, 0, 0}, new ushort[] {blunt, 0, 0, 0});
			return a;
		}

		/// <summary>
		/// The attacker at (5,6) acts up onto (5,5).
		/// </summary>
		private ActionResultReporter act(Action a)
		{
			return a.performAction(game, attacker, new Coordinate(5, 5));
		}

		[Fact]
		public void HitZoneTurnsWithTheAttackAndStaysOnTheMap()
		{
			// Offsets are relative to the target and turn with the direction of the act. From
			// (4,5) onto (5,5) it faces right: (0,-1) becomes (1,0), giving (6,5), and (1,0)
			// becomes (0,1), giving (5,6). From (0,1) onto (0,0), (0,-1) would land on (0,-1), off
			// the map, so it is dropped.
			Action a = action(10, 0, true, false, new Coordinate(0, 0), new Coordinate(0, -1), new Coordinate(1, 0));
			Assert.Equal(new[] {new Coordinate(5, 5), new Coordinate(5, 4), new Coordinate(6, 5)},
				a.getHitCoords(map, new Coordinate(5, 6), new Coordinate(5, 5)));
			Assert.Equal(new[] {new Coordinate(5, 5), new Coordinate(6, 5), new Coordinate(5, 6)},
				a.getHitCoords(map, new Coordinate(4, 5), new Coordinate(5, 5)));
			Assert.Equal(new[] {new Coordinate(0, 0), new Coordinate(1, 0)},
				a.getHitCoords(map, new Coordinate(0, 1), new Coordinate(0, 0)));
		}

		[Fact]
		public void HitsOnlyWhenFiveAttackPointsBeatSixEvasionPoints()
		{
			Charakter victim = unit(5, 5, 1, 10, 0);
			// With the dice at the middle, 6 attack points against evasion 10 miss, so there is no
			// damage array and no HP is lost.
			ActionResultReporter r = act(attack(6, 0, 5));
			Assert.Equal(HitType.MISSED, r.hitType[0]);
			Assert.Null(r.damage[0]);
			Assert.Equal(50, victim.HP);

			r = act(attack(7, 0, 5));
			Assert.Equal(HitType.NORMAL_HIT, r.hitType[0]);
			Assert.Equal(new Coordinate(5, 5), r.hitFields[0]);
			// Blunt 5 against armor 0 and normal resistency: 50 - 5.
			Assert.Equal(45, victim.HP);

			// Team 0 like the acting unit, on the same field; the action only hits enemies, so
			// even 100 attack points give NO_TEAMMATES.
			Charakter mate = unit(5, 5, 0, 0, 0);
			Assert.Equal(HitType.NO_TEAMMATES, act(attack(100, 0, 5)).hitType[0]);
			Assert.Equal(50, mate.HP);
		}

		[Fact]
		public void DamageIsScaledByResistencyLessArmor()
		{
			Charakter victim = unit(5, 5, 1, 1, 4,
				Resistency.weak, Resistency.strong, Resistency.immune, Resistency.normal);
			Action a = action(100, 0, true, false);
			a.setAttack(new ushort[] {10, 10, 10, 7}, new ushort[] {10, 10, 10, 7});
			ActionResultReporter r = act(a);
			// blunt 10*1.5 - 4*0.5, sharp 10*0.5 - 4*1.5, elemental immune, magic 7 - 4
			Assert.Equal(new[] {13, 0, 0, 3}, r.damage[0]);
			Assert.Equal(int.MaxValue, r.defence[0][2]);
			// 13 + 0 + 0 + 3 = 16 taken from 50; the sharp result 5 - 6 counts as 0.
			Assert.Equal(34, victim.HP);
		}

		[Fact]
		public void CriticalHitsIgnoreArmorAndComeEasierFromBehindAndTheSide()
		{
			Charakter victim = unit(5, 5, 1, 1, 4);
			// Facing down, it looks at the acting unit on (5,6), so the hit comes from the front.
			victim.LookingTo = Direction.down;
			ActionResultReporter r = act(attack(100, 1000, 10));
			Assert.Equal(HitType.CRITICAL_HIT, r.hitType[0]);
			// More than the raw 10 blunt, though the victim has armor 4.
			Assert.Equal(12, r.damage[0][0]);

			// 15% from the front, 75% from behind, 37.5% from the side
			Assert.Equal(HitType.NORMAL_HIT, act(attack(100, 150, 1)).hitType[0]);
			// Looking away, so hit from behind: 75% is above the dice's 50%.
			victim.LookingTo = Direction.up;
			Assert.Equal(HitType.CRITICAL_HIT, act(attack(100, 150, 1)).hitType[0]);
			victim.LookingTo = Direction.left;
			Assert.Equal(HitType.NORMAL_HIT, act(attack(100, 150, 1)).hitType[0]);
			// 250 gives 25% from the front, 62.5% from the side, which beats 50%.
			Assert.Equal(HitType.CRITICAL_HIT, act(attack(100, 250, 1)).hitType[0]);
		}

		[Fact]
		public void HealingGivesBackHpAndSpUpToTheMaximum()
		{
			Charakter mate = unit(5, 5, 0, 1, 0);
			Action a = action(100, 0, false, true);
			a.setHealing(5, 5, 3, 3, false);
			mate.HP = 40;
			mate.SP = 2;
			// HP 40 + 5 and SP 2 + 3, both below the maximum of 50 and 10.
			ActionResultReporter r = act(a);
			Assert.Equal(5, r.hpHealing[0]);
			Assert.Equal(3, r.spHealing[0]);
			Assert.Equal(45, mate.HP);
			Assert.Equal(5, mate.SP);

			mate.HP = 48;
			// Only 2 more fit below the maximum of 50.
			Assert.Equal(2, act(a).hpHealing[0]);
			Assert.Equal(50, mate.HP);

			mate.addTemporaryEffect(new TemporaryEffect("curse", "", 5, 0, 0, false, -3, 0, 0, 0, 0, 0, 0, 0f, 0f), map);
			// No HP or SP; the last flag makes the healing remove the temporary effect.
			a.setHealing(0, 0, 0, 0, true);
			act(a);
			Assert.Empty(mate.getLinkedTempEffects());
		}

		[Fact]
		public void TemporaryEffectIsLinkedScaledByResistencyAndRunsItsFirstRound()
		{
			Action a = action(100, 0, true, false);
			a.setTemporaryEffect(enmActionTypes.magic,
				new TemporaryEffect("poison", "", 3, -4, 0, false, -2, 0, 0, 0, 0, 0, 0, 0f, 0f));

			Charakter normal = unit(5, 5, 1, 1, 4);
			// The first round runs at once: HP 50 - 4, armor 4 - 2, and three rounds become two.
			ActionResultReporter r = act(a);
			Assert.Equal(-4, r.tempEffect[0].hpChange);
			Assert.Equal(2, r.tempEffect[0].restRounds);
			Assert.Equal(46, normal.HP);
			Assert.Equal(2, normal.BasicArmor);
			// The action's own effect stays unlinked, so it can be applied again.
			Assert.Null(a.getTempEffect().LinkedTo);

			Charakter weak = unit(5, 5, 1, 1, 4,
				Resistency.normal, Resistency.normal, Resistency.normal, Resistency.weak);
			// Weak magic resistency scales the effect by 1.5: HP 50 - 6 and armor 4 - 3.
			act(a);
			Assert.Equal(44, weak.HP);
			Assert.Equal(1, weak.BasicArmor);
		}

		[Fact]
		public void SavedActionLoadsBackTheSame()
		{
			// Every part is set so that the save covers every field.
			Action a = new Action("fire", "burns", 4, 2, 3, true, false,
				new Coordinate[] {new Coordinate(0, 0), new Coordinate(-1, 2)}, true, false, 12, 50);
			a.setAttack(new ushort[] {1, 2, 3, 4}, new ushort[] {5, 6, 7, 8});
			a.setTemporaryEffect(enmActionTypes.elemental,
				new TemporaryEffect("burn", "hot", 3, -2, -1, false, -1, -2, 3, 4, 5, 6, 7, 0.1f, 0.2f));
			a.setHealing(1, 2, 3, 4, true);
			GAPIimage pic = GAPIimage.getEmptyPic();
			a.setInitiatorGEffect(new GraphicEffect(pic, false, false));
			a.setTargetGEffect(new GraphicEffect(pic, true, false));
			a.setProjectile(pic);

			byte[] saved = save(a);
			Action back = (Action)typeof(Loader).GetMethod("loadAction", BindingFlags.NonPublic | BindingFlags.Static)
				.Invoke(null, new object[] {new BinaryReader(new MemoryStream(saved))});
			// the pictures come back through DataExtractor, which is not loaded here
			back.setInitiatorGEffect(a.getInitiatorGEffect());
			back.setTargetGEffect(new GraphicEffect(pic, back.getTargetGEffect().showOnNonTargets(),
				back.getTargetGEffect().showOnNonAffected()));
			back.setProjectile(pic);
			// Actions have no equality of their own, so the second save's bytes are compared.
			Assert.Equal(saved, save(back));
		}

		private static byte[] save(Action a)
		{
			MemoryStream s = new MemoryStream();
			typeof(Saver).GetMethod("saveAction", BindingFlags.NonPublic | BindingFlags.Static)
				.Invoke(null, new object[] {a, new BinaryWriter(s)});
			return s.ToArray();
		}
	}
}
