using System;
using System.Reflection;
using System.Windows.Forms;
using PoRoBa.gapiControls;
using PoRoBa.gameMenu;
using Xunit;

namespace PoRoBa.UnitTests
{
	/// <summary>
	/// The selection tabs and the stats screen on the shipped campaign, cut down where a campaign
	/// may offer less: their buttons and taps stay inside the lists they show.
	/// </summary>
	[Collection("Display")]
	public class MenuScreenTests : IDisposable
	{
		private readonly PoRoBa game = new PoRoBa();
		private readonly Campaign campaign = SaveTests.campaign();

		public MenuScreenTests()
		{
			game.setCampaign(campaign);
		}

		public void Dispose()
		{
			game.endGame();
		}

		/// <summary>
		/// Runs the menu's handler as its control's event would.
		/// </summary>
		private static void handle(object menu, string handler, object sender, EventArgs e)
		{
			menu.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, new object[] {sender, e});
		}

		[Fact]
		public void ActionSelectOffersNoNextActionWhenThereIsOnlyOne()
		{
			campaign.PossibleActions = new Action[] {campaign.SelectedHero.getAction(0)};
			MenuActionSelect menu = new MenuActionSelect(game);
			Assert.False(((PictureButton)BriefingTests.field(menu, "nextPossible")).Enabled);
		}

		[Fact]
		public void ItemSelectPlusButtonsFollowTheItemInTheActiveSlot()
		{
			HeroItem weapon = Array.Find(campaign.PossibleItems, i => i.Type == HeroItemType.weapon);
			Assert.Single(weapon.Virtues);
			campaign.PossibleItems = new HeroItem[] {weapon};
			campaign.SelectedHero.Items = new HeroItem[0];
			campaign.RestEnhancements = 2;
			MenuItemSelect menu = new MenuItemSelect(game);
			PictureButton[] plus = (PictureButton[])BriefingTests.field(menu, "virtuePromote");
			GapiTextBox[] rows = (GapiTextBox[])BriefingTests.field(menu, "itemVirtues");

			handle(menu, "weaponBox_Click", null, EventArgs.Empty);
			Assert.True(plus[0].Enabled);
			// a row past the item's one virtue
			handle(menu, "MenuItemSelect_Click", plus[1], EventArgs.Empty);
			Assert.Equal(2, campaign.RestEnhancements);

			// no helmet to choose: the weapon's row and plus button go
			handle(menu, "helmetBox_Click", null, EventArgs.Empty);
			Assert.All(plus, p => Assert.False(p.Enabled));
			Assert.All(rows, r => Assert.Equal("", r.getText()));
			handle(menu, "MenuItemSelect_Click", plus[0], EventArgs.Empty);
			Assert.Equal(2, campaign.RestEnhancements);
		}

		[Fact]
		public void StatsTouchAboveTheFirstLineShowsNoDescription()
		{
			// its stats are shorter than the list's area, and drawn that much lower in it
			Action strike = Array.Find(campaign.PossibleActions, a => a.getName() == "Sword Strike");
			MenuShowStats menu = new MenuShowStats(game, null, strike);
			GapiTextBox descriptor = (GapiTextBox)BriefingTests.field(menu, "descriptor");
			string[] descriptions = (string[])BriefingTests.field(menu, "descriptions");

			handle(menu, "MenuShowStats_MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, 20, 41, 0));
			Assert.Equal("", descriptor.getText());
			handle(menu, "MenuShowStats_MouseMove", null, new MouseEventArgs(MouseButtons.None, 0, 20, 268, 0));
			Assert.Equal(descriptions[descriptions.Length - 1], descriptor.getText());
		}
	}
}
