/*
 * Loads the campaign's first map with only the hero and builds the MasterGUI for team 0 around it.
 * The board, the input panel and their inner controls are reached through their private fields via
 * BriefingTests.field. Taps are simulated with raise, which invokes the protected On... handlers
 * of Control by reflection. Dispose stops painting before disposing the GUI, then ends the game
 * and restores SHOW_INTRO.
 */
using System;
using System.IO;
using System.Windows.Forms;
using PoRoBa.gui;
using Xunit;

namespace PoRoBa.UnitTests
{
	/// <summary>
	/// The in-map screen of the shipped campaign's first map (the hero at the start, three bandits
	/// of team 1 in the fog at 9,2 8,3 and 10,3), with the player's team 0; taps are handed to the
	/// controls' own mouse and click handlers.
	/// </summary>
	[Collection("Display")]
	public class MapScreenTests : IDisposable
	{
		/// <summary>
		/// Read when the instance is created, before the constructor sets SHOW_INTRO to false, so
		/// Dispose restores the earlier value.
		/// </summary>
		private readonly bool intro = Constants.SHOW_INTRO;
		private readonly PoRoBa poroba;
		private readonly Map map;
		private readonly MasterGUI gui;
		private readonly BoardGUI board;
		private readonly GameInputPanel panel;
		private readonly Hero hero;

		public MapScreenTests()
		{
			Constants.SHOW_INTRO = false;
			poroba = new PoRoBa();
			Assert.True(DataExtractor.setNewByPath(CampaignTests.campaignFile(".dat")));
			using (BinaryReader reader = new BinaryReader(File.OpenRead(CampaignTests.campaignFile(".cam"))))
			{
				poroba.setCampaign(Loader.loadCampaign(reader));
				map = Loader.loadMap(reader);
			}
			map.buildUp(poroba.getCampaign().PossibleHeroes[0], new Charakter[0], null, null, null);
			// Because buildUp is given no companions, the unit at team 0's start field is the
			// hero.
			hero = (Hero)map.getCharakterAt(map.getStartCoordinate(0));
			gui = new MasterGUI(poroba, new Game(map, new bool[4]), map, 0, map.getStartCoordinate(0));
			board = (BoardGUI)BriefingTests.field(gui, "boardGUI");
			panel = (GameInputPanel)BriefingTests.field(gui, "inputPanel");
		}

		public void Dispose()
		{
			gui.endPainting();
			gui.Dispose();
			poroba.endGame();
			Constants.SHOW_INTRO = intro;
		}

		/// <summary>
		/// Calls one of the control's protected On... handlers, as the user's tap would.
		/// </summary>
		internal static void raise(object control, string handler, EventArgs e)
		{
			// The method is looked up on Control itself, so this works for any control type, as
			// long as the name is a protected instance handler that takes one EventArgs.
			typeof(Control).GetMethod(handler, System.Reflection.BindingFlags.NonPublic
				| System.Reflection.BindingFlags.Instance).Invoke(control, new object[] {e});
		}

		private static Control part(object owner, string name)
		{
			return (Control)BriefingTests.field(owner, name);
		}

		[Fact]
		public void WithNoActiveUnitTapsOnTheBoardAndThePanelDoNothing()
		{
			gui.setActiveCharakter(hero);
			Assert.True(part(panel, "btnInfoHero").Enabled);
			// as a quick load's new map leaves it
			gui.setActiveCharakter(null);

			Assert.False(part(panel, "btnInfoHero").Enabled);
			MouseEventArgs tap = new MouseEventArgs(MouseButtons.Left, 1, 100, 100, 0);
			raise(board, "OnMouseDown", tap);
			raise(board, "OnMouseUp", tap);
			Control charPanel = part(panel, "activeCharPanel");
			raise(part(charPanel, "charFace"), "OnClick", EventArgs.Empty);
			raise(part(charPanel, "infoButton"), "OnClick", EventArgs.Empty);
		}

		[Fact]
		public void UnitsAndRoundTagsInTheFogStayHidden()
		{
			Coordinate bandit = new Coordinate(9, 2);
			Control unitButton = part(panel, "btnInfoChar");
			panel.setSelectedCoord(hero.getPosition());
			// Selecting the hero first and then the fogged bandit checks that the unit button does
			// not stay enabled from the previous selection.
			panel.setSelectedCoord(bandit);
			Assert.False(unitButton.Enabled);

			// the map changes (a bandit moved) while the bandit's tile is selected
			panel.updateMap();
			Assert.False(unitButton.Enabled);
			// The button follows the fog each time updateMap runs: enabled once the field is seen
			// and disabled again when it is unseen.
			map.setSeen(bandit, 0);
			panel.updateMap();
			Assert.True(unitButton.Enabled);
			map.setUnseen(new System.Collections.ArrayList {bandit}, 0);
			panel.updateMap();
			Assert.False(unitButton.Enabled);

			StartRoundReporter regenerated = new StartRoundReporter();
			regenerated.roundStarter = map.getCharakterAt(bandit);
			regenerated.regeneratedHP = 5;
			board.showStartRound(regenerated);
			// For a unit in the fog, showStartRound leaves resultTags null; for the hero it
			// creates them.
			Assert.Null(BriefingTests.field(board, "resultTags"));
			regenerated.roundStarter = hero;
			board.showStartRound(regenerated);
			Assert.NotNull(BriefingTests.field(board, "resultTags"));
		}

		[Fact]
		public void HeroAndMiniMapBoxesStartAfreshForANewHeroAndANewMap()
		{
			InfoBoxHero heroBox = (InfoBoxHero)BriefingTests.field(panel, "heroBox");
			heroBox.setInfo(hero.getPosition());
			raise(part(heroBox, "nextAbility"), "OnClick", EventArgs.Empty);
			Assert.True(part(heroBox, "prevAbility").Enabled);
			Hero novice = (Hero)hero.clone();
			novice.Abilities = new HeroAbility[0];
			Coordinate beside = new Coordinate(hero.getPosition().X + 1, hero.getPosition().Y);
			map.setCharakter(beside, novice);
			heroBox.setInfo(beside);
			// A hero with no abilities resets the box, so stepping back is no longer offered.
			Assert.False(part(heroBox, "prevAbility").Enabled);

			// a 24x24 map in place of the 12x12 one, its far corner alone explored
			Tile[,] tiles = new Tile[24, 24];
			for (int x = 0; x < 24; x++)
				for (int y = 0; y < 24; y++)
					tiles[x, y] = new Tile(0, null, null);
			Map bigger = new Map("bigger", null, null, tiles, new TileType[] {new TileType("grass", 2, 0, 0,
				System.Drawing.Color.Green, new TileType.Transition[0])}, new Coordinate[4], new Coordinate[0],
				new byte[4], null, enmActionTypes.blunt, null, null, null, null);
			bigger.setSeen(23, 23, 0);
			InfoBoxMiniMap miniMap = (InfoBoxMiniMap)BriefingTests.field(panel, "miniMapBox");
			miniMap.setNewMap(bigger);
			miniMap.updateMap();
			ushort[] pixels = ((GAPIimage)BriefingTests.field(miniMap, "miniMap")).Image;
			// Only 23,23 was seen, so the minimap's last pixel is drawn while its first, 0,0,
			// stays transparent.
			Assert.NotEqual(Constants.TRANSP_COLOR, pixels[pixels.Length - 1]);
			Assert.Equal(Constants.TRANSP_COLOR, pixels[0]);
		}
	}
}
