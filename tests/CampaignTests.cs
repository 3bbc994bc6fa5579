/*
 * Checks the shipped campaign from end to end through the game's own reading code. campaignFile
 * searches upward from three starting directories for the .cam or .dat file, and the one test
 * reads both files. The .cam is read in a single pass: loadCampaign reads the header, then each
 * map follows in turn. A map read that stops short or runs long therefore shifts every later map.
 */
using System;
using System.IO;
using Xunit;

namespace PoRoBa.UnitTests
{
	/// <summary>
	/// The shipped campaign (src/campaigns/Borderland.cam + .dat) loads through the game's own
	/// Loader, every byte of it is read, and each of its maps builds with the first hero.
	/// </summary>
	public class CampaignTests
	{
		private const string NAME = "Borderland";

		/// <summary>
		/// The campaigns folder copied next to the tests, or else src/campaigns above them.
		/// </summary>
		internal static string campaignFile(string extension)
		{
			// Each start is walked up to the root, trying campaigns and then src/campaigns at
			// every level; the first file found wins, so a copy next to the tests comes before the
			// source tree.
			string[] starts = { AppDomain.CurrentDomain.BaseDirectory, Directory.GetCurrentDirectory(),
				Path.GetDirectoryName(typeof(Loader).Assembly.Location) };
			foreach (string start in starts)
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
					foreach (string sub in new[] { "campaigns", Path.Combine("src", "campaigns") })
					{
						string file = Path.Combine(Path.Combine(d.FullName, sub), NAME + extension);
						if (File.Exists(file))
							return file;
					}
			// When no file is found the failed assert throws, so the return below is never
			// reached.
			Assert.True(false, NAME + extension + " not found");
			return null;
		}

		[Fact]
		public void ShippedCampaignLoadsAndEachMapBuilds()
		{
			Assert.True(DataExtractor.setNewByPath(campaignFile(".dat")));
			Assert.Equal(24, DataExtractor.getPic(0).Width);

			using (BinaryReader teaser = new BinaryReader(File.OpenRead(campaignFile(".cam"))))
				Assert.Equal(NAME, Loader.getCampaignTeaser(teaser)[0]);

			using (BinaryReader reader = new BinaryReader(File.OpenRead(campaignFile(".cam"))))
			{
				Campaign campaign = Loader.loadCampaign(reader);
				Assert.NotNull(campaign);
				Assert.Equal(2, campaign.MapCount);
				Assert.Equal(2, campaign.PossibleHeroes.Length);
				Assert.Single(campaign.AllCompanions);
				campaign.SelectedHero = campaign.PossibleHeroes[0];
				Assert.Equal(3, campaign.PossibleActions.Length);
				Assert.Equal(4, campaign.PossibleItems.Length);
				Assert.Equal(3, campaign.PossibleAbilities.Length);

				for (int m = 0; m < campaign.MapCount; m++)
				{
					// the length prefix that skipMap uses covers exactly the map loadMap reads
					long start = reader.BaseStream.Position;
					Loader.skipMap(reader);
					long end = reader.BaseStream.Position;
					// Rewinding to where skipMap began lets loadMap read the same bytes, so the
					// two end positions can be compared.
					reader.BaseStream.Position = start;
					Map map = Loader.loadMap(reader);
					Assert.NotNull(map);
					Assert.Equal(end, reader.BaseStream.Position);

					Assert.True(map.getLowerRight().X >= 11 && map.getLowerRight().Y >= 11);
					Assert.True(map.getOptionalCharsCount(campaign.PlayerTeam) >= 1);
					Assert.NotEmpty(map.getAllObjectives(0));
					Assert.NotEmpty(map.getAllObjectives(1));

					Charakter[] companions = { campaign.AllCompanions[0].clone() };
					map.buildUp(campaign.SelectedHero, companions, null, null, null);
					int[] perTeam = new int[4];
					foreach (Charakter c in map.getAllCharakters())
					{
						Assert.True(c.TurnDelay >= 1);
						perTeam[c.Team]++;
					}
					// Team 0 holds the hero and the one cloned companion, so exactly 2; perTeam
					// has four slots, one for each of the four team flags given to Game.
					Assert.Equal(2, perTeam[0]);
					Assert.True(perTeam[1] >= 3);
					Assert.NotNull(new Game(map, new bool[] {true, false, false, false}));
				}
				Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
			}
		}
	}
}
