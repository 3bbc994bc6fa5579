using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PoRoBa.gapiControls;
using Xunit;

namespace PoRoBa.UnitTests
{
	/// <summary>
	/// The menus' controls, placed on the main menu of the program's form and driven by the
	/// stylus events they get.
	/// </summary>
	[Collection("Display")]
	public class ControlTests : IDisposable
	{
		private readonly PoRoBa poroba = new PoRoBa();

		public void Dispose()
		{
			poroba.endGame();
		}

		/// <summary>
		/// Hands the control a stylus event (OnMouseDown, OnMouseMove or OnMouseUp) at x, y.
		/// </summary>
		private static void stylus(Control c, string handler, int x, int y)
		{
			MapScreenTests.raise(c, handler, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
		}

		private static ushort pixel(int x, int y)
		{
			return GAPIwrap.grabFrame()[y * 240 + x];
		}

		[Fact]
		public void ListKeepsSelectionAndTagsOnTheirItems()
		{
			GapiListBox list = new GapiListBox(new Rectangle(5, 5, 230, 130));
			list.Parent = poroba.Controls[0];
			list.addItems(new object[] {"a", "b", "c"});
			list.addTags(new object[] {"A", "B", "C"});
			list.setSelectedIndex(2);
			list.removeItem("b");
			Assert.Equal("c", list.SelectedItem);
			Assert.Equal("C", list.SelectedTag);
			list.removeItem("c");
			Assert.Null(list.SelectedItem);
			Assert.Equal(new object[] {"A"}, list.Tags);

			// a shorter list after a late row was selected and the list scrolled down
			list.Items = Enumerable.Range(0, 30).Select(i => (object)i).ToArray();
			list.setSelectedIndex(25);
			stylus(list, "OnMouseDown", 220, 120);
			Assert.NotEqual(0, BriefingTests.field(list, "scrollOffset"));
			list.Items = new object[] {"x"};
			Assert.Null(list.SelectedItem);
			Assert.Equal(0, BriefingTests.field(list, "scrollOffset"));
		}

		[Fact]
		public void PictureLabelFillsItsBackGroundColor()
		{
			GapiPictureLabel label = new GapiPictureLabel(new Rectangle(10, 10, 20, 20), new Rectangle(10, 10, 20, 20));
			label.Parent = poroba.Controls[0];
			label.BackGroundColor = GAPIcolor.Yellow;
			label.paintToScreen();
			Assert.Equal(GAPIcolor.Yellow.Color, pixel(20, 20));
		}

		/// <summary>
		/// A text that fits, after one that needed the scroll bar, is placed as setText places it;
		/// a new design shows its colours after the box was painted in the old one.
		/// </summary>
		[Fact]
		public void TextBoxShowsTheTextAndDesignItWasLastGiven()
		{
			BackgroundPanel menu = (BackgroundPanel)poroba.Controls[0];
			GapiTextBox box = new GapiTextBox(new Rectangle(20, 80, 200, 79));
			box.Parent = menu;
			box.updateText(string.Join(" ", Enumerable.Repeat("word", 120)));
			Assert.True(box.Controls.Contains((GapiScrollBar)BriefingTests.field(box, "scrollBar")));
			box.updateText("short");
			object shown = BriefingTests.field(box, "textPosY");
			box.setText("short");
			Assert.Equal(BriefingTests.field(box, "textPosY"), shown);

			box.switchToDesign(GapiTextBox.Designs.skinStandard);
			box.paintToScreen();
			ushort under = ((GAPIimage)BriefingTests.field(menu, "image")).Image[82 * 240 + 22];
			Assert.Equal(BlendFunctions.blend(under, SkinLoader.getColor(enmSkinColor.menuBackColor).Color), pixel(22, 82));
		}

		/// <summary>
		/// A release that brings no click of its own (the second tap of a double tap) still clicks
		/// and shows the button released.
		/// </summary>
		[Fact]
		public void ButtonReleasedWithoutItsOwnClickIsDrawnReleased()
		{
			PictureButton button = new PictureButton((GAPIimage)RessourceManager.getRessource("Image:bigButton"),
				(GAPIimage)RessourceManager.getRessource("Image:bigButton_pressed"),
				new Rectangle(10, 200, 100, 20), poroba.Controls[0]);
			button.setDescription("");
			int clicks = 0;
			button.Click += delegate { clicks++; };
			button.paintToScreen();
			ushort released = pixel(60, 210);

			stylus(button, "OnMouseDown", 50, 10);
			Assert.NotEqual(released, pixel(60, 210));
			stylus(button, "OnMouseUp", 50, 10);
			Assert.Equal(1, clicks);
			Assert.Equal(released, pixel(60, 210));
		}

		[Fact]
		public void StarIsCountedOnlyWhenOneIsAdded()
		{
			// a talent already at its maximum, with points left
			StarsBox full = new StarsBox(new Rectangle(136, 80, 62, 20), 3, 3);
			StarsBox open = new StarsBox(new Rectangle(136, 102, 62, 20), 3, 2);
			int added = 0;
			foreach (StarsBox stars in new StarsBox[] {full, open})
			{
				stars.Parent = poroba.Controls[0];
				stars.AddableStars = 2;
				stars.StarAdded += delegate { added++; };
			}
			stylus(full, "OnMouseDown", 50, 5);
			Assert.Equal(0, added);
			stylus(open, "OnMouseDown", 50, 5);
			Assert.Equal(1, added);
		}

		/// <summary>
		/// A bar from 10 to 50 whose track (from y 29, 50 pixels long) is dragged along.
		/// </summary>
		[Fact]
		public void ScrollBarMapsItsTrackOntoItsRange()
		{
			GapiScrollBar bar = new GapiScrollBar(new Rectangle(200, 100, 20, 113), new Rectangle(200, 100, 20, 113));
			bar.Parent = poroba.Controls[0];
			bar.MaxValue = 50;
			bar.MinValue = 10;
			stylus(bar, "OnMouseDown", 5, 79);
			Assert.Equal(50, bar.CurrentValue);
			stylus(bar, "OnMouseMove", 5, 54);
			Assert.Equal(30, bar.CurrentValue);
			stylus(bar, "OnMouseMove", 5, 29);
			Assert.Equal(10, bar.CurrentValue);

			// at the minimum the slider sits right below the up button
			stylus(bar, "OnMouseUp", 5, 29);
			GAPIimage slider = (GAPIimage)RessourceManager.getRessource("Image:verticalSlider");
			Assert.Equal(slider.Image[2 * slider.Width + 10], pixel(210, 127));
		}

		[Fact]
		public void ScrollTextBoxScrollsTheTextItWasMadeWithAndKeepsOneBar()
		{
			ScrollTextBox box = new ScrollTextBox(new Rectangle(25, 25, 190, 230),
				string.Join(" ", Enumerable.Repeat("credits", 60)));
			box.Parent = poroba.Controls[0];
			bool finished = false;
			box.ScrollingFinished += delegate { finished = true; };
			// the first five ticks only wait
			for (int i = 0; i < 6; i++)
				box.update();
			Assert.False(finished);

			box.HasScrollBar = true;
			box.setText("more credits");
			Assert.IsType<GapiScrollBar>(Assert.Single(box.Controls));
		}
	}
}
