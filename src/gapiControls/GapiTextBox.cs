using System;
using System.Drawing;
using System.Windows.Forms;

namespace PoRoBa.gapiControls
{
	/// <summary>
	/// GapiTextBox can be a multiline text box that can be scrolled if content does not fit. By default
	/// it is not editable, it is only capable of displaying a certain amount of content at once, hence
	/// it has no border, no cursor an no possibilites for copy & paste.
	/// Applications: Disclaimer, Menus...
	/// </summary>
	public class GapiTextBox: GapiControl, IRepaintable
	{
		//the position of the text if there is one:
		protected const ushort NOT_YET_COMPUTED = 65530;
		protected int textPosX = NOT_YET_COMPUTED;
		protected int textPosY = NOT_YET_COMPUTED;

		//the background
		protected bool useBackColor = true;
		protected GAPIcolor backColor = GAPIcolor.Black;
		protected BlendFunction backBlend;
		protected GAPIFont gFont;

		//background picture
		protected GAPIimage backGround = null;

		//the text
		protected GAPIcolor textColor = GAPIcolor.White;
		protected BlendFunction textBlendFunction;
		protected bool drawCentered = true;

		//the text
		protected string daText;

		//border
		protected bool hasBorder = false;
		protected GAPIcolor borderColor = GAPIcolor.Black;

		//scrolling
		protected bool allowScrolling = true;
		protected bool hasScrollBar;
		protected GapiScrollBar scrollBar;

		protected object tag;

		/// <summary>
		/// Scrolling is allowed or textBox behaves as a label
		/// </summary>
		public bool AllowScrolling
		{
			get
			{
				return allowScrolling;
			}
			set
			{
				allowScrolling = value;
			}
		}

		/// <summary>
		/// If backColor should be filled in with the BlendFunction or left transparent
		/// </summary>
		public bool UseBackColor
		{
			get
			{
				return useBackColor;
			}
			set
			{
				useBackColor = value;
			}
		}

		/// <summary>
		/// The control's background color
		/// </summary>
		public GAPIcolor BackColor
		{
			get
			{
				return backColor;
			}
			set
			{
				backGround = null;
				backColor = value;
			}
		}

		/// <summary>
		/// How to blend the BackColor when filling the control's rectangle.
		/// </summary>
		public BlendFunction BackBlendFunction
		{
			get
			{
				return backBlend;
			}
			set
			{
				backGround = null;
				backBlend = value;
			}
		}

		/// <summary>
		/// The absolute bounds of the control. This property is
		/// same as the Bounds, if this control has no Parent. The x and y
		/// location is relative to the parent control
		/// </summary>
		public Rectangle AbsoluteBounds
		{
			get
			{
				return absoluteBounds;
			}
			set
			{
				absoluteBounds = value;
			}
		}

		/// <summary>
		/// The color of the text
		/// </summary>
		public GAPIcolor TextColor
		{
			get
			{
				return textColor;
			}
			set
			{
				textColor = value;
			}
		}

		/// <summary>
		/// The blend function for the text when blending to backcolor
		/// </summary>
		public BlendFunction TextBlendFunction
		{
			get
			{
				return textBlendFunction;
			}
			set
			{
				textBlendFunction = value;
			}
		}

		/// <summary>
		/// If the text should be drawn centered inside the control's bounds
		/// </summary>
		public bool DrawTextCentered
		{
			get
			{
				return drawCentered;
			}
			set
			{
				drawCentered = value;
			}
		}

		/// <summary>
		/// If the control's rectangle should be framed
		/// </summary>
		public bool HasBorder
		{
			get
			{
				return hasBorder;
			}
			set
			{
				hasBorder = value;
			}
		}

		/// <summary>
		/// The border's color
		/// </summary>
		public GAPIcolor BorderColor
		{
			get
			{
				return borderColor;
			}
			set
			{
				borderColor = value;
			}
		}

		/// <summary>
		/// The font of the text
		/// </summary>
		public GAPIFont TextFont
		{
			get
			{
				return gFont;
			}
			set
			{
				gFont = value;
			}
		}


		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="bounds">Bounds of the control</param>
		public GapiTextBox(Rectangle bounds) : base()
		{
			// Here Bounds and absoluteBounds are the same, so this form is for controls placed
			// straight in screen coordinates.
			Bounds = bounds; 
			absoluteBounds = bounds;
			gFont = (GAPIFont)RessourceManager.getRessource("Font:default");
			textBlendFunction = BlendFunctions.blend;
			backBlend = BlendFunctions.blend;
			daText = "";

			// The scroll bar is always made here but is only added to Controls once the text is
			// too tall; it takes the rightmost 20 pixels.
			scrollBar = new GapiScrollBar(new Rectangle(Bounds.Width-20, 0, 20, Bounds.Height), new Rectangle(Bounds.Right - 20, Bounds.Top, 20, Bounds.Height));
			scrollBar.Scrolled += new ScrolledHandler(scrollBar_Scrolled);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="bounds">Bounds of the control, x, y are relative to parent's boundsrectangle's x, y</param>
		/// <param name="absoluteBounds">Bounds of the control in absolute screen coordinates</param>
		public GapiTextBox(Rectangle bounds, Rectangle absoluteBounds) : base()
		{
			Bounds = bounds; 
			this.absoluteBounds = absoluteBounds;
			gFont = (GAPIFont)RessourceManager.getRessource("Font:default");
			// Unlike the other constructor, this one draws text with XOR by default.
			textBlendFunction = BlendFunctions.XOR;
			backBlend = BlendFunctions.blend;
			daText = "";

			scrollBar = new GapiScrollBar(new Rectangle(Bounds.Width-20, 0, 20, Bounds.Height), new Rectangle(absoluteBounds.Right - 20, absoluteBounds.Top, 20, Bounds.Height));
			scrollBar.Scrolled += new ScrolledHandler(scrollBar_Scrolled);
		}

		/// <summary>
		/// Sets the design to one of the predefined designs
		/// </summary>
		/// <param name="design">The design</param>
		public void switchToDesign(Designs design)
		{
			// the cached background was blended with the old design's colour
			backGround = null;
			switch(design)
			{
				case Designs.heading:
					textBlendFunction = BlendFunctions.solid;
					backBlend = BlendFunctions.sub;
					useBackColor = true;
					backColor = GAPIcolor.GrayBlue;
					hasBorder = true;
					borderColor = GAPIcolor.GrayBlue;
					break;
				case Designs.skinStandard:
					textBlendFunction = BlendFunctions.solid;
					gFont = SkinLoader.getFont(enmSkinFont.menuFont);
					backBlend = BlendFunctions.blend;
					textColor = SkinLoader.getColor(enmSkinColor.menuTextColor);
					useBackColor = true;
					backColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
					hasBorder = true;
					borderColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
					scrollBar.switchToSkinImages();

					break;
				case Designs.skinHeading:
					gFont = SkinLoader.getFont(enmSkinFont.menuFont);
					textBlendFunction = BlendFunctions.solid;
					useBackColor = true;
					hasBorder = true;
					textColor = GAPIcolor.getInverse(SkinLoader.getColor(enmSkinColor.menuTextColor));
					backColor = GAPIcolor.getInverse(SkinLoader.getColor(enmSkinColor.menuBackColor));
					backBlend = BlendFunctions.blend;
					scrollBar.switchToSkinImages();
					break;
				case Designs.skinSelected:
					gFont = SkinLoader.getFont(enmSkinFont.menuFont);
					textBlendFunction = BlendFunctions.solid;
					useBackColor = true;
					hasBorder = true;
					textColor = SkinLoader.getColor(enmSkinColor.menuTextColor);
					backColor = SkinLoader.getColor(enmSkinColor.menuSelectedColor);
					borderColor = SkinLoader.getColor(enmSkinColor.menuSelectedColor);
					scrollBar.switchToSkinImages();
					break;
				case Designs.skinSelectable:
					gFont = SkinLoader.getFont(enmSkinFont.menuFont);
					textBlendFunction = BlendFunctions.solid;
					useBackColor = true;
					hasBorder = true;
					textColor = SkinLoader.getColor(enmSkinColor.menuTextColor);
					backColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
					borderColor = SkinLoader.getColor(enmSkinColor.menuSelectedColor);
					scrollBar.switchToSkinImages();
					break;
			}
		}


		/// <summary>
		/// When called from another thread, nothing is painted.
		/// </summary>
		protected override void paintMe()
		{
			if(InvokeRequired)
			{}
			else
			{
				//first, draw the background
				IRepaintable parent = (IRepaintable)Parent;

				//calculate backImage
				if(!parent.isStatic())
				{
					// A parent that is not static is asked to redraw the area each time; the space
					// for the scroll bar is left out so the bar is not painted over.
					if(!hasScrollBar)
					{
						parent.repaint(absoluteBounds);
						if(useBackColor)
						{
							GAPIwrap.fillRectangle(backColor.Color, backBlend, absoluteBounds);
						}
					}else
					{
						Rectangle rect = new Rectangle(absoluteBounds.X, absoluteBounds.Y, Bounds.Width -20, Bounds.Height);
						parent.repaint(rect);
						if(useBackColor)
						{
							GAPIwrap.fillRectangle(backColor.Color, backBlend, rect);
						}
					}
				}else
				{
					if(backGround == null)
					{
						// A static parent's background is fetched once and blended with the back
						// color once in place; backGround is then kept, so setting BackColor or
						// BackBlendFunction or switching the design clears it to force this again.
						backGround = parent.getBackgroundFor(absoluteBounds);

						if(useBackColor)
						{
							ushort[] tempImgData = backGround.Image;

							for(int pix = 0; pix < tempImgData.Length; pix++)
							{
								tempImgData[pix] = backBlend(tempImgData[pix], backColor.Color); //ein pixel einmalig blenden
							}
						}
					}

					//then draw the background
					if(!hasScrollBar)
					{
						GAPIwrap.drawPic(backGround, (ushort)absoluteBounds.X, (ushort)absoluteBounds.Y);
					}else
					{
						GAPIwrap.drawPic(backGround, absoluteBounds.X, absoluteBounds.Y, false,
							new Rectangle(absoluteBounds.X,absoluteBounds.Y, Bounds.Width - 20, Bounds.Height));
					}
				}

				//secondly draw the text if any
				if(daText.Length > 0)
				{
					if(textPosX == NOT_YET_COMPUTED)
					{
						buildUpText();
					}

					if(drawCentered)
					{
						if(!hasScrollBar)
						{
							GAPIwrap.drawStringCentered(daText, gFont, textColor, textBlendFunction, textPosY, absoluteBounds);
						}else
						{
							// The text width is cut by 25 rather than 20, leaving a 5 pixel gap
							// before the scroll bar.
							GAPIwrap.drawStringCentered(daText, gFont, textColor, textBlendFunction, textPosY, new Rectangle(
								absoluteBounds.X, absoluteBounds.Y, Bounds.Width - 25, Bounds.Height));
						}
					}
					else
					{
						if(!hasScrollBar)
						{
							GAPIwrap.drawString(daText, gFont, textColor.Color, textBlendFunction, absoluteBounds.X, textPosY, absoluteBounds);
						}else
						{
							GAPIwrap.drawString(daText, gFont, textColor.Color, textBlendFunction, absoluteBounds.X, textPosY, 
								new Rectangle(absoluteBounds.X, absoluteBounds.Y, Bounds.Width - 25, Bounds.Height));
						}
					}
				}

				//optional: draw border
				if(hasBorder)
				{
					GAPIwrap.drawRectangle(borderColor.Color, absoluteBounds);
				}
			}
		}

		/// <summary>
		/// Wraps and places the text. Text is wrapped to the full width first only if scrolling is
		/// allowed; if it is then still taller than the box, it is wrapped again 20 pixels narrower
		/// to fit a scroll bar, which then runs from -5 to (text height - box height + 5).
		/// </summary>
		protected void buildUpText()
		{
			if(InvokeRequired)
			{
				textPosX = NOT_YET_COMPUTED;
			}
			else
			{
				Size textSize = gFont.measureString(this.daText);

				//textbreaks if scrolling is allowed
				string daText = this.daText;

				if (textSize.Width >= absoluteBounds.Width && allowScrolling)// Text din nicht in einer Zeile
				{
					daText = gFont.restructText(this.daText, absoluteBounds.Width, true);
                    textSize = gFont.measureString(daText);
				}

				//check if text is longer than controlsize - excepted lastline
				if(textSize.Height > absoluteBounds.Height)
				{
					daText = gFont.restructText(this.daText, absoluteBounds.Width-20, true);
					textSize = gFont.measureString(daText);

					textPosX = absoluteBounds.Left + (absoluteBounds.Width - 20) /2 - textSize.Width/2;
					textPosY = absoluteBounds.Top;

					if(scrollBar == null)
					{
						scrollBar = new GapiScrollBar(new Rectangle(Bounds.Width-20, 0, 20, Bounds.Height), 
							new Rectangle(absoluteBounds.Right - 20, absoluteBounds.Top, 20, Bounds.Height));
						scrollBar.Parent = this;
						scrollBar.Scrolled += new ScrolledHandler(scrollBar_Scrolled);
					}

					scrollBar.MinValue = -5;
					// For text 300 high in a 200 high box the bar runs from -5 to 105, leaving a 5
					// pixel margin at each end.
					scrollBar.MaxValue = textSize.Height - absoluteBounds.Height + 5;
					if(!hasScrollBar)
					{
						// The bar is only added once, so it is never listed twice in Controls.
						Controls.Add(scrollBar);
					}
					hasScrollBar = true;

				}else
				{
					textPosX = absoluteBounds.Left + absoluteBounds.Width / 2 - textSize.Width / 2;
					// Short text is centered vertically but never placed above the top edge.
					textPosY = System.Math.Max(absoluteBounds.Top + absoluteBounds.Height / 2 - textSize.Height / 2, absoluteBounds.Top);
					if(scrollBar != null)
					{
						Controls.Remove(scrollBar);
					}
					hasScrollBar = false;
				}

				this.daText = daText;
			}
		}

		/// <summary>
		/// Set the text of the control
		/// </summary>
		/// <param name="nuText">The new text</param>
		public void setText(string nuText)
		{
			textPosX = NOT_YET_COMPUTED;
			daText = nuText;
			buildUpText();
		}

		/// <summary>
		/// Set the text of the contol and paint control to screen
		/// </summary>
		/// <param name="nuText">The new text to set</param>
		public void updateText(string nuText)
		{
			textPosX = NOT_YET_COMPUTED;
			daText = nuText;
			buildUpText();
			// Scrolls to the end so the newest lines can be seen.
			if(hasScrollBar)
			{
				textPosY = absoluteBounds.Top - scrollBar.MaxValue;
				scrollBar.CurrentValue = scrollBar.MaxValue;
			}
			paintToScreen();
		}

		/// <summary>
		/// Get the current text
		/// </summary>
		/// <returns>A string to the text</returns>
		public string getText()
		{
			return daText;
		}

		public override string Text
		{
			get
			{
				return daText;
			}
		}

		/// <summary>
		/// Sets the object to be no longer used, calls the dispose methods of controls
		/// </summary>
		/// <param name="disposing">parameter</param>
		protected override void Dispose(bool disposing)
		{
			if(scrollBar != null)
				scrollBar.Dispose();

			base.Dispose(disposing);
		}


		public void repaint(System.Drawing.Rectangle thisArea)
		{
			if(backGround != null)
			{
				GAPIwrap.drawPic(backGround,absoluteBounds.X,absoluteBounds.Y,false, thisArea);
			}else
			{
				((IRepaintable)Parent).repaint(thisArea);
				if(useBackColor)
					GAPIwrap.fillRectangle(backColor.Color, backBlend, thisArea);
			}

		}

		/// <summary>
		/// Always static, so child controls keep a cached copy of the background.
		/// </summary>
		public bool isStatic()
		{
			return true;
		}

		public GAPIimage getBackgroundFor(System.Drawing.Rectangle rect)
		{
			if(backGround != null)
			{
				return backGround.getPartPic(new Rectangle(rect.X - absoluteBounds.X, rect.Y - absoluteBounds.Y,rect.Width, rect.Height));
			}else
				return null;
		}

		//eventhandling

		private void scrollBar_Scrolled()
		{
			if(hasScrollBar)
			{
				// The text is moved up by the scroll value, so a value of -5 leaves a 5 pixel gap
				// at the top.
				textPosY = absoluteBounds.Top - scrollBar.CurrentValue;
				invokePaintMe();
				GAPIwrap.drawingDone(absoluteBounds);
			}
		}



		

		/// <summary>
		/// Predefined designs for the textbox
		/// </summary>
		public enum Designs
		{
			standard,
			skinStandard,
			skinSelectable,
			skinSelected,
			skinHeading,
			heading
		}

	}
}
