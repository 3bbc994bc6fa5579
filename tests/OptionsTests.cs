/*
 * Checks that the settings in the static Constants class survive a save to the config file and a
 * later load. The nested Options type snapshots those settings, writes a snapshot back into
 * Constants, and compares two snapshots with xUnit asserts. make builds snapshots that differ by a
 * shift value. withConfig keeps the settings and the file's text, then restores both in finally so
 * other tests in the collection see them unchanged.
 */
using System.IO;
using Xunit;

namespace PoRoBa.UnitTests
{
	/// <summary>
	/// config.cfg in the working folder, written by Saver.saveConstants and read by
	/// Loader.loadConstants. In the display's collection, since the program's start reads it too.
	/// </summary>
	[Collection("Display")]
	public class OptionsTests
	{
		private class Options
		{
			public byte difficulty, resultRounds;
			public bool intro, floating, autoQuitSave, teamShadow, transitions;
			public short animation;
			public ushort movement, projectile;
			public short[] animations;
			public ushort[] movements, projectiles;

			public static Options read()
			{
				Options o = new Options();
				o.difficulty = Constants.DIFFICULTY_LEVEL;
				o.resultRounds = Constants.RESULT_DISPLAY_ROUNDS;
				o.intro = Constants.SHOW_INTRO;
				o.floating = Constants.FLOAT_PAN;
				o.autoQuitSave = Constants.AUTO_QUIT_SAVE;
				o.teamShadow = Constants.DRAW_TEAM_SHADOW;
				o.transitions = Constants.MAKE_TRANSITIONS;
				o.animation = Constants.ANIMATOR_SLEEP;
				o.movement = Constants.MOVEMENT_SPEED;
				o.projectile = Constants.PROJECTILE_SPEED;
				// Cloning keeps the snapshot apart from the live arrays, so a later apply of other
				// options cannot change it.
				o.animations = (short[])Constants.ANIMATOR_SLEEPS.Clone();
				o.movements = (ushort[])Constants.MOVEMENT_SPEEDS.Clone();
				o.projectiles = (ushort[])Constants.PROJECTLE_SPEEDS.Clone();
				return o;
			}

			public void apply()
			{
				Constants.DIFFICULTY_LEVEL = difficulty;
				Constants.RESULT_DISPLAY_ROUNDS = resultRounds;
				Constants.SHOW_INTRO = intro;
				Constants.FLOAT_PAN = floating;
				Constants.AUTO_QUIT_SAVE = autoQuitSave;
				Constants.DRAW_TEAM_SHADOW = teamShadow;
				Constants.MAKE_TRANSITIONS = transitions;
				Constants.ANIMATOR_SLEEP = animation;
				Constants.MOVEMENT_SPEED = movement;
				Constants.PROJECTILE_SPEED = projectile;
				// CopyTo fills the existing Constants arrays in place rather than replacing them,
				// and it throws if a snapshot array is longer than its target.
				animations.CopyTo(Constants.ANIMATOR_SLEEPS, 0);
				movements.CopyTo(Constants.MOVEMENT_SPEEDS, 0);
				projectiles.CopyTo(Constants.PROJECTLE_SPEEDS, 0);
			}

			public void assertEqual(Options o)
			{
				Assert.Equal(difficulty, o.difficulty);
				Assert.Equal(resultRounds, o.resultRounds);
				// Packing the five toggles into arrays lets a single assert compare them all and
				// report every toggle when it fails.
				Assert.Equal(new bool[] {intro, floating, autoQuitSave, teamShadow, transitions},
					new bool[] {o.intro, o.floating, o.autoQuitSave, o.teamShadow, o.transitions});
				Assert.Equal(animation, o.animation);
				Assert.Equal(movement, o.movement);
				Assert.Equal(projectile, o.projectile);
				Assert.Equal(animations, o.animations);
				Assert.Equal(movements, o.movements);
				Assert.Equal(projectiles, o.projectiles);
			}
		}

		private static Options make(byte difficulty, bool flags, short shift)
		{
			Options o = new Options();
			o.difficulty = difficulty;
			// With shift 2 this gives 32 result rounds, a first animation sleep of 112, a third
			// movement speed of 10 and a fourth projectile speed of 14, so each snapshot differs
			// from the others.
			o.resultRounds = (byte)(30 + shift);
			o.intro = o.floating = o.autoQuitSave = o.teamShadow = o.transitions = flags;
			o.animations = new short[] {(short)(110 + shift), 70, 35, 15, (short)shift};
			o.movements = new ushort[] {2, 4, (ushort)(8 + shift), 12, 24};
			o.projectiles = new ushort[] {3, 5, 8, (ushort)(12 + shift), 20};
			// The current values are taken from the arrays, so they always match one of the listed
			// speeds.
			o.animation = o.animations[1];
			o.movement = o.movements[4];
			o.projectile = o.projectiles[0];
			return o;
		}

		/// <summary>
		/// Runs check with the working folder's config.cfg and the options put back afterwards.
		/// </summary>
		private static void withConfig(System.Action check)
		{
			Options before = Options.read();
			string file = Constants.CONSTANTS_FILE_NAME;
			// A null value records that no file existed, so finally deletes the file the test
			// wrote instead of restoring text.
			string kept = File.Exists(file) ? File.ReadAllText(file) : null;
			try
			{
				check();
			}
			finally
			{
				before.apply();
				if (kept != null) File.WriteAllText(file, kept); else File.Delete(file);
			}
		}

		[Fact]
		public void SavedOptionsAreReadBackAtTheNextStart()
		{
			withConfig(() =>
			{
				// Every difficulty and both states of the toggles, each time from other values.
				Options[] settings = {make(0, false, 1), make(2, true, 2), make(1, false, 3)};
				for (int i = 0; i < settings.Length; i++)
				{
					settings[i].apply();
					Saver.saveConstants();
					// Applying the next snapshot (index 2 wraps to 0) overwrites every value
					// first, so the assert passes only if the load restores the values from the
					// file.
					settings[(i + 1) % settings.Length].apply();
					Loader.loadConstants();
					settings[i].assertEqual(Options.read());
				}
			});
		}

		[Fact]
		public void ConfigWithABadFirstLineIsIgnored()
		{
			withConfig(() =>
			{
				make(1, true, 1).apply();
				Saver.saveConstants();
				string[] lines = File.ReadAllLines(Constants.CONSTANTS_FILE_NAME);
				make(2, false, 2).apply();
				Saver.saveConstants();
				// The lines of the first options under a wrong header.
				lines[0] = "PoRoBa-Config";
				File.WriteAllLines(Constants.CONSTANTS_FILE_NAME, lines);
				Loader.loadConstants();
				make(2, false, 2).assertEqual(Options.read());
			});
		}
	}
}
