using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace PoRoBa.UnitTests
{
	/// <summary>
	/// The game's data: a campaign's .dat through DataExtractor, the program's own pictures and
	/// fonts through RessourceManager, and the log a team reads in the map's dialog. In the
	/// display's collection, since a resource that fails to load is reported in a message box.
	/// </summary>
	[Collection("Display")]
	public class DataTests
	{
		[Fact]
		public void DataThatFailedToLoadOrWasClosedIsReadAgain()
		{
			string dat = CampaignTests.campaignFile(".dat");
			string cut = Path.Combine(Path.GetTempPath(), "datatest" + System.Diagnostics.Process.GetCurrentProcess().Id + ".dat");
			File.WriteAllBytes(cut, File.ReadAllBytes(dat).Take(100).ToArray());
			try
			{
				// a file cut short, or a resource the program lacks, fails each time it is asked for
				Assert.False(DataExtractor.setNewByPath(cut));
				Assert.False(DataExtractor.setNewByPath(cut));
				Assert.False(DataExtractor.setNewByAssemblyRessource("PoRoBa.ressources.none.rbu"));
				Assert.False(DataExtractor.setNewByAssemblyRessource("PoRoBa.ressources.none.rbu"));

				// after the map is done with it, the same file is read again in full
				Assert.True(DataExtractor.setNewByPath(dat));
				DataExtractor.close();
				Assert.True(DataExtractor.setNewByPath(dat));
				Assert.NotSame(DataExtractor.getPic(ushort.MaxValue), DataExtractor.getPic(0));
			}
			finally
			{
				File.Delete(cut);
			}
		}

		private static ArrayList kept(string name)
		{
			return (ArrayList)typeof(RessourceManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		}

		[Fact]
		public void ResourceThatFailsToLoadLeavesTheLaterNamesOnTheirObjects()
		{
			ArrayList names = kept("ressourceNames"), objects = kept("ressources");
			object[] namesBefore = names.ToArray(), objectsBefore = objects.ToArray();
			// the failure's message box is closed as soon as it shows
			Timer okTapper = new Timer();
			okTapper.Interval = 100;
			okTapper.Tick += delegate {
				foreach (Form f in Application.OpenForms)
					if (f.Text == "CRITICAL ERROR") { f.Close(); break; }
			};
			okTapper.Start();
			try
			{
				RessourceManager.loadRessources(new RessourceManager.LoadObject[] {
					new RessourceManager.LoadObject("Image:missing", "PoRoBa.ressources.missing.gif", RessourceManager.LoadingType.compressed),
					new RessourceManager.LoadObject("Image:loadIcon", "PoRoBa.ressources.loadIcon.gif", RessourceManager.LoadingType.compressed)}, null);
				Assert.Null(RessourceManager.getRessource("Image:missing"));
				Assert.Equal(40, ((GAPIimage)RessourceManager.getRessource("Image:loadIcon")).Width);
			}
			finally
			{
				okTapper.Dispose();
				names.Clear();
				names.AddRange(namesBefore);
				objects.Clear();
				objects.AddRange(objectsBefore);
			}
		}

		[Fact]
		public void LogGivesATeamItsNewestEntriesUpToTheCount()
		{
			Campaign c = SaveTests.campaign();
			Map map = c.ActiveMap;
			map.buildUp(c.SelectedHero, new Charakter[] {c.AllCompanions[0].clone()}, null, null, null);
			Charakter hero = null, companion = null, unseen = null;
			foreach (Charakter ch in map.getAllCharakters())
			{
				if (ch is Hero) hero = ch;
				else if (ch.Team == 0) companion = ch;
				else if (!map.getSeen(ch.getPosition(), 0)) unseen = ch;
			}
			Assert.NotNull(unseen);

			Logger log = new Logger(map);
			log.addEntries(hero);
			log.addEntries(companion);
			log.addEntries(hero);
			log.addEntries(unseen);
			// the newest first, and only those the team saw
			Assert.Equal(new string[] {hero.Name, companion.Name},
				log.getEntries(2, 0).Select(e => e.AffectedName).ToArray());
			Assert.Equal(3, log.getEntries(30, 0).Length);
		}
	}
}
