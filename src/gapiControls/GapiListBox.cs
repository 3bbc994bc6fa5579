using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using PoRoBa;

namespace PoRoBa.gapiControls
{
	/// <summary>
	/// liste mit selektion; unterstuetzt downbutton und upbutton.
	/// </summary>
	public class GapiListBox : GapiControl, IRepaintable, IAnimatable
	{ 
		#region statics

		#region const

		/// <summary>
		/// Width on the right side reserved for the scroll buttons and slider.
		/// </summary>
		protected const ushort SCROLL_BAR_WIDTH = 20;
		/// <summary>
		/// Height in pixels at the top and bottom edges where dragging starts auto-scroll.
		/// </summary>
		protected const ushort AUTO_SCROLL_HEIGHT = 8;
		protected const ushort TEXT_MARGIN = 3;
		/// <summary>
		/// Pixels scrolled per animator update while auto-scrolling.
		/// </summary>
		protected const ushort SCROLL_SPEED = 10;
		#endregion

		#region Events

		public event IndexChangedHandler IndexChanged;
		#endregion

		#endregion

		#region fields

		#region buttons

		/// <summary>
		/// the button to scroll up
		/// </summary>
		protected PictureButton upButton;

		/// <summary>
		/// the button to scroll down
		/// </summary>
		protected PictureButton downButton;
		#endregion

		#region items
		/// <summary>
		/// the items we want to show up
		/// </summary>
		protected ArrayList items;

		/// <summary>
		/// some tags we can easly attach to selected items
		/// </summary>
		protected ArrayList tags;

		#endregion

		#region dimensions
		/// <summary>
		/// the index of the selected item. this is -1 if no item is selected
		/// </summary>
		protected int selectedIndex;

		/// <summary>
		/// the rectangle in which the text is rendered
		/// </summary>
		protected Rectangle textRectangle;

		/// <summary>
		/// the rectangle in which the background is rendered
		/// </summary>
		protected Rectangle backgroundRectangle;

		protected GAPIimage backGround;
		
		/// <summary>
		/// the rectangle in which the scrollbar-slider is painted
		/// </summary>
		protected Rectangle scrollBarRectangle;
		#endregion

		#region drawing options
		
		/// <summary>
		/// the textcolor
		/// </summary>
		protected GAPIcolor textColor;

		/// <summary>
		/// the background
		/// </summary>
		protected GAPIcolor backgroundColor;

		/// <summary>
		/// background-color of selected action
		/// </summary>
		protected GAPIcolor highlightColor;

		/// <summary>
		/// the font to use
		/// </summary>
		protected GAPIFont gFont;

		/// <summary>
		/// our blend-functions
		/// </summary>
		protected BlendFunction textBlendFunction;
		protected BlendFunction backgroundBlendFunction;
		protected BlendFunction solidPainting;

		/// <summary>
		/// image for the slider
		/// </summary>
		protected GAPIimage sliderPic;
		protected GAPIimage sliderPicPressed;

		/// <summary>
		/// when our listbox is bigger than its height; we can scroll up/down
		/// </summary>
		protected int scrollOffset;
		#endregion

		#region state-variables

		/// <summary>
		/// should we perform direct scrolling?
		/// </summary>
		protected bool directScroll;

		/// <summary>
		/// this flag specifies if we are autoscrolling (this is needed when the user has selected an index in the upper or lower
		/// part of the list and we need to care for the infinite scrolling
		/// </summary>
		protected Scrolling scrolling;
		#endregion

		#endregion

		#region properties

		public BlendFunction BackBlendFunction
		{
			get {return backgroundBlendFunction;}
			set {backgroundBlendFunction = value;}
		}

		public object SelectedItem
		{
			get	
			{ 
				if (selectedIndex < 0) return null;
				return items[selectedIndex];
			}
		}

		/// <summary>
		/// Assumes tags is kept parallel to items. A selected index past the end of tags will fail.
		/// </summary>
		public object SelectedTag
		{
			get
			{
				if (selectedIndex < 0) return null;
				return tags [selectedIndex];
			}
		}

		public object[] Items
		{
			get
			{
				object[] buff = new object[items.Count];
				for (int i=0; i<buff.Length; i++) buff [i] = items [i];
				return buff;
			}
			// Replacing items clears the selection and scrolls back to the top, so neither
			// points past the new list.
			set
			{
				items.Clear();
				items.AddRange (value);
				selectedIndex = -1;
				scrollOffset = 0;
			}
		}

		public object[] Tags
		{
			get
			{
				object[] buff = new object [tags.Count];
				for (int i=0; i<tags.Count; i++) buff [i] = tags [i];
				return buff;
			}
			set
			{
				tags.Clear();
				tags.AddRange (value);
			}
		}

		/// <summary>
		/// the selected index
		/// </summary>
		public int SelectedIndex
		{
			get	{ return selectedIndex; }
			set	
			{
				// Any out-of-range value, including on an empty list, clears the selection to -1
				// instead of throwing.
				if (value < 0 || value >= items.Count)
					selectedIndex = -1;
				else
					selectedIndex = value;
			}
		}

		public GAPIFont TextFont
		{
			get	{ return gFont; }
			set
			{
				if (value != null) gFont = value;
			}
		}
		#endregion

		#region ctor

		public GapiListBox(Rectangle bounds) : base()
		{
			// confident? set the bounds!
			this.Bounds = bounds;
			absoluteBounds = bounds;

			// create stuff
			items = new ArrayList();
			tags  = new ArrayList();
			gFont = (GAPIFont)RessourceManager.getRessource ("Font:default");
			textBlendFunction = BlendFunctions.XOR;
			backgroundBlendFunction = BlendFunctions.AND;
			solidPainting     = BlendFunctions.solid;

			// some color-stuff...
			textColor  		= GAPIcolor.White;
			backgroundColor = GAPIcolor.BlackGray;
			highlightColor  = GAPIcolor.Yellow;

			// we aren't scrolling (what should we then scroll to?)
			scrollOffset = 0;

			// no item selected.
			selectedIndex = -1;

			// compute textRectangle
			textRectangle       = new Rectangle (bounds.X + TEXT_MARGIN,
				bounds.Y + 1, (ushort)(Width - 2*TEXT_MARGIN - SCROLL_BAR_WIDTH),
				bounds.Height - 2);

			// compute backGroundRectangle
			backgroundRectangle =
				new Rectangle (Bounds.X, Bounds.Y, Bounds.Width - SCROLL_BAR_WIDTH, Bounds.Height);

			// compute scrollBar-Rectangle
			scrollBarRectangle  = 
				new Rectangle (Bounds.Right - SCROLL_BAR_WIDTH, Bounds.Y + 25, SCROLL_BAR_WIDTH, Bounds.Height - 50);

			// create buttons...
			upButton            = new PictureButton ((GAPIimage)RessourceManager.getRessource("Image:scrollUp"),
				(GAPIimage)RessourceManager.getRessource("Image:scrollUp_pressed"),
				new Rectangle (bounds.Right - SCROLL_BAR_WIDTH, bounds.Top,SCROLL_BAR_WIDTH,25),this);

			upButton.setText("");
			upButton.setDescription("");

			upButton.MouseDown += new MouseEventHandler(upButton_MouseDown);
			upButton.MouseUp   += new MouseEventHandler(upButton_MouseUp);
			upButton.Click     += new EventHandler(upButton_Click);

			downButton          = new PictureButton ((GAPIimage)RessourceManager.getRessource("Image:scrollDown"),
				(GAPIimage)RessourceManager.getRessource("Image:scrollDown_pressed"),
				new Rectangle (bounds.Right - SCROLL_BAR_WIDTH, bounds.Bottom - 25,SCROLL_BAR_WIDTH,25), this);

			downButton.setText("");
			downButton.setDescription("");

			downButton.MouseDown += new MouseEventHandler(downButton_MouseDown);
			downButton.MouseUp   += new MouseEventHandler(downButton_MouseUp);
			downButton.Click     += new EventHandler (downButton_Click);

			// the slider
			sliderPic = (GAPIimage)RessourceManager.getRessource ("Image:verticalSlider");
			sliderPicPressed = (GAPIimage)RessourceManager.getRessource ("Image:verticalSlider_pressed");

			// we get some events directly
			MouseDown += new MouseEventHandler (GapiListBox_MouseDown);
			MouseMove += new MouseEventHandler (GapiListBox_MouseMove);
			MouseUp   += new MouseEventHandler (GapiListBox_MouseUp);

			// add us to the animator so we can auto-scroll if needed
			Animator.animateMe (this, 0, false);
		}
		#endregion

		#region public methods
		public void addItem (object nuEntry)
		{
			items.Add (nuEntry);
		}

		public void addItems (ICollection nuEntries)
		{
			items.AddRange (nuEntries);
		}

		public void addTag (object nuTag)
		{
			tags.Add (nuTag);
		}

		public void addTags (ICollection nuTags)
		{
			tags.AddRange (nuTags);
		}

		public void removeItem (object item)
		{
			// the item's tag goes with it, and the selection stays on its item
			int index = items.IndexOf (item);
			if (index < 0) return;
			items.RemoveAt (index);
			if (index < tags.Count) tags.RemoveAt (index);
			if (selectedIndex == index) selectedIndex = -1;
			else if (selectedIndex > index) selectedIndex--;
		}

		public int getIndex()
		{
			return selectedIndex;
		}
		
		public void setSelectedIndex (int nuIndex)
		{
			if (nuIndex < 0 || nuIndex >= items.Count)
				selectedIndex = -1;
			else
				selectedIndex = nuIndex;
		}

		public bool isStatic()
		{
			return true;
		}

		/// <summary>
		/// Tints the parent's background by blending each pixel with our background color in place,
		/// then returns it.
		/// </summary>
		public GAPIimage getBackgroundFor (Rectangle r)
		{
			// get background for ourselfs, cuz "we" dont change
			GAPIimage res = ((IRepaintable)Parent).getBackgroundFor (r);

			// then blend with our background-color
			for (int i=0; i<res.Image.Length; i++)
			{
				res.Image [i] = backgroundBlendFunction.Invoke (res.Image[i], backgroundColor.Color);
			}
			return res;
		}

		#endregion

		#region overrides
		protected override void OnPaint(PaintEventArgs e)
		{
			// we don't want to paint directly...
		}
		
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// we don't want to paint on the screen...
		}

		protected override void Dispose(bool disposing)
		{
			Animator.stopMyAnimation (this, 0);
			base.Dispose (disposing);
		}

		protected override void paintMe()
		{
			#region area around text
			// paint our background first
			((IRepaintable)Parent).repaint (backgroundRectangle);
			GAPIwrap.fillRectangle (backgroundColor.Color, backgroundBlendFunction, backgroundRectangle);
			
			// paint background for scroll-bar
			((IRepaintable)Parent).repaint (scrollBarRectangle);
			GAPIwrap.fillRectangle (backgroundColor.Color, backgroundBlendFunction, scrollBarRectangle);
			GAPIwrap.drawLine (highlightColor.Color, (ushort)(scrollBarRectangle.X + 2),(ushort)(scrollBarRectangle.Y + 4), 0, scrollBarRectangle.Height - 8);
			#endregion

			// paint the slider
			if (items.Count * gFont.getHeight() <= textRectangle.Height)
			{
				if (directScroll)
				{
					GAPIwrap.drawPic (sliderPicPressed, (ushort)scrollBarRectangle.X, (ushort)scrollBarRectangle.Y, 
						(ushort)scrollBarRectangle.Width, 10,
						true, solidPainting);
				}
				else
				{
					GAPIwrap.drawPic (sliderPic, (ushort)scrollBarRectangle.X, (ushort)scrollBarRectangle.Y, 
						(ushort)scrollBarRectangle.Width, 10,
						true, solidPainting);
				}
			}
			else
			{
				if (directScroll)
				{
					// scrollOffset is negative, so subtracting its share moves the slider down.
					// For example, 20 items of height 12 (240) in a 100-pixel text area give a
					// range of 140. An offset of -70 puts the slider halfway along the track
					// height minus 10.
					GAPIwrap.drawPic (sliderPicPressed, (ushort)scrollBarRectangle.X,
						(ushort)(scrollBarRectangle.Y - (float)scrollOffset/
						(float)(items.Count*gFont.getHeight() - textRectangle.Height)
						*(scrollBarRectangle.Height-10)), 
						(ushort)scrollBarRectangle.Width, 10, true, solidPainting);
				}
				else
				{
					GAPIwrap.drawPic (sliderPic, (ushort)scrollBarRectangle.X,
						(ushort)(scrollBarRectangle.Y - (float)scrollOffset/
						(float)(items.Count*gFont.getHeight() - textRectangle.Height)
						*(scrollBarRectangle.Height-10)), 
						(ushort)scrollBarRectangle.Width, 10, true, solidPainting);
				}
			}

			// paint text and highlight
			for (int i=0; i<items.Count; i++)
			{
				// highlighting...
				if (i == selectedIndex)
				{
					// The highlight is clipped to the text area so partly scrolled rows only fill
					// their visible part.
					int top    = Math.Max (textRectangle.Y + scrollOffset + i*gFont.getHeight(), textRectangle.Y);
					int bottom = Math.Min (textRectangle.Y + scrollOffset + (i+1)*gFont.getHeight(), textRectangle.Bottom);
					if (bottom - top > 0)
					{
						GAPIwrap.fillRectangle (highlightColor.Color, (ushort)textRectangle.X, (ushort)top,
							(ushort)textRectangle.Width, (ushort)(bottom - top));
					}
				}

				GAPIwrap.drawString (items[i].ToString(), gFont,textColor.Color, textBlendFunction,
					(ushort)textRectangle.X, (ushort)(textRectangle.Y + scrollOffset + i*gFont.getHeight()), textRectangle);
			}
		}
		#endregion

		#region utilities
		/// <summary>
		/// Maps a y coordinate in control space to an item index, clamped to 0..Count-1. Returns -1
		/// only when the list is empty.
		/// </summary>
		protected int computeIndex (int yCoord)
		{
			if (items.Count <= 0) return -1;

			int result = (-scrollOffset + yCoord)/gFont.getHeight();
			if (result >= items.Count) result = items.Count - 1;
			if (result < 0) result = 0;
			return result;
		}
		#endregion

		#region event handling & triggering
		public virtual void OnIndexChanged()
		{
			if (IndexChanged != null)
			{
				IndexChanged();
			}
		}
		#endregion

		#region interfaceImplementation
		public void repaint (Rectangle thisArea)
		{
			// just repaint this area if windows has to say...
			((IRepaintable)Parent).repaint (thisArea);
			GAPIwrap.fillRectangle (backgroundColor.Color, backgroundBlendFunction, thisArea);
		}

		#endregion

		#region eventHandler
		private void GapiListBox_MouseMove(object sender, MouseEventArgs e)
		{
			// check scrolling
			if (directScroll)
			{
				// figure out scrollOffset either of scrollbar-position or index
				if (items.Count * gFont.getHeight() > textRectangle.Height)
				{
					// The slide position is clamped to 0..(track height - 10), so the slider image
					// stays in the track.
					int slideAmount = e.Y - 30;
					if (slideAmount < 0) slideAmount = 0;
					else if (slideAmount > scrollBarRectangle.Height - 10) slideAmount = scrollBarRectangle.Height - 10;

					// Inverse of the slider formula in paintMe: it maps the slide position onto
					// 0..-(content height - text height).
					scrollOffset = -(int)((float)slideAmount/(float)(scrollBarRectangle.Height-10)
						*(items.Count*gFont.getHeight() - textRectangle.Height));
					paintToScreen();
				}
				else
				{
					// nothing to scroll...
				}
			}
			else
			{
				// check for autoscroll
				if (e.Y < AUTO_SCROLL_HEIGHT)
				{
					scrolling = Scrolling.up;
				}
				else if (e.Y > Height - AUTO_SCROLL_HEIGHT)
				{
					scrolling = Scrolling.down;
				}
				else
				{
					if (scrolling != Scrolling.none) scrolling = Scrolling.none;

					if (computeIndex (e.Y) != selectedIndex)
					{
						selectedIndex = computeIndex (e.Y);
						paintToScreen();
						OnIndexChanged();
					}
				}
			}
		}

		private void GapiListBox_MouseDown(object sender, MouseEventArgs e)
		{
			// Touches on the scroll-bar column start dragging. Others select the item under the
			// pointer.
			if (e.X >= Width - SCROLL_BAR_WIDTH)
			{
				// direct scrolling!
				directScroll = true;

				// figure out scrollOffset either of scrollbar-position or index
				if (items.Count * gFont.getHeight() > textRectangle.Height)
				{
					int slideAmount = e.Y - 30;
					if (slideAmount < 0) slideAmount = 0;
					else if (slideAmount > scrollBarRectangle.Height - 10) slideAmount = scrollBarRectangle.Height - 10;

					scrollOffset = -(int)((float)slideAmount/(float)(scrollBarRectangle.Height-10)
						*(items.Count*gFont.getHeight() - textRectangle.Height));
				}
				else
				{
					// nothing to scroll...
				}

				paintMe();
			}
			else
			{
				if (computeIndex (e.Y) != selectedIndex)
				{
					selectedIndex = computeIndex (e.Y);
					paintToScreen();
					OnIndexChanged();
				}
			}
		}

		private void GapiListBox_MouseUp(object sender, MouseEventArgs e)
		{
			// well - nothing to auto-scroll here...
			scrolling = Scrolling.none;

			if (directScroll)
			{
				directScroll = false;
				paintToScreen();
			}
		}
		#endregion

		#region interfaceAnimatableImplementation
		public void update()
		{
			// Runs every animator tick. It does nothing unless a button or an edge drag set the
			// scroll direction.
			if (scrolling != Scrolling.none)
			{
				// check if there are enough entries
				if (items.Count * gFont.getHeight() < textRectangle.Height)
				{
					scrolling = Scrolling.none;
				}
				else
				{
					int buff;
					if (scrolling == Scrolling.up)
					{
						// Up scrolling stops at offset 0, and down scrolling stops where the last
						// row meets the bottom of the text area.
						buff = Math.Min (scrollOffset + SCROLL_SPEED, 0);				
					}
					else
					{
						buff = Math.Max (scrollOffset - SCROLL_SPEED, -items.Count * gFont.getHeight() + textRectangle.Height);
					}
					// Repaints only when the offset actually changed, so holding at a limit causes
					// no redraws.
					if (scrollOffset != buff)
					{
						scrollOffset = buff;
						paintToScreen();
					}
				}
			}
		}
		#endregion

		#region eventsFromButtons
		private void downButton_MouseDown(object sender, MouseEventArgs e)
		{
			scrolling = Scrolling.down;
		}

		private void upButton_MouseDown(object sender, MouseEventArgs e)
		{
			scrolling = Scrolling.up;
		}

		private void upButton_MouseUp(object sender, MouseEventArgs e)
		{
			scrolling = Scrolling.none;
		}

		private void downButton_MouseUp(object sender, MouseEventArgs e)
		{
			scrolling = Scrolling.none;
		}

		private void downButton_Click(object sender, EventArgs e)
		{
		}

		private void upButton_Click(object sender, EventArgs e)
		{
		}

		#endregion
		#region dataTypes

		protected enum Scrolling : byte
		{
			none = 0, up = 1, down = 2
		}

		#endregion
	}
}
