/*
 * Draws a two-state image button with optional centred text straight to the screen through
 * GAPIwrap, and turns stylus or mouse input into press and click events. The input handlers set or
 * clear the shared pressed flag and repaint. paintMe reads that flag together with Enabled to
 * choose the image, the blend function and the text colour. The text position is measured once and
 * cached in textPosX and textPosY until setText clears it. update only advances the two images'
 * animations and draws nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PoRoBa.gapiControls
{
	/// <summary>
	/// PictureButton represents a pressable Picturebutton that also displays text.
	/// Note: The Text property is overriden by readonly!
	/// </summary>
	public class PictureButton : GapiControl, IAnimatable
	{
		/// <summary>
		/// Sentinel in textPosX meaning the text position must be measured on the next paint;
		/// setText stores it to force a new measurement.
		/// </summary>
		protected const ushort NOT_YET_COMPUTED = 65530;
		
		/// <summary>
		/// Screen position of the text's top-left corner, cached by paintMe. Only textPosX is
		/// tested against the sentinel, so both values are recomputed together.
		/// </summary>
		protected ushort textPosX = NOT_YET_COMPUTED;
		protected ushort textPosY = NOT_YET_COMPUTED;
		protected string daText;
		/// <summary>
		/// True while the pointer is held inside the button. OnMouseDown and OnMouseMove set it;
		/// leaving the bounds, OnMouseUp and OnClick clear it.
		/// </summary>
		protected bool pressed = false;

		protected GAPIimage backgroundImage;
		protected GAPIimage pressedImage;
		
		/// <summary>
		/// Handed to a BackgroundPanel parent's showDescription on each press; it stays null until
		/// setDescription is called.
		/// </summary>
		protected string description;

		protected GAPIcolor enabledColor;
		protected GAPIcolor disabledColor;
		protected GAPIcolor pressedColor;

		protected GAPIFont gFont;
		
		/// <summary>
		/// Only the text constructor sets this to true; the other constructors leave the default
		/// false.
		/// </summary>
		protected bool filterBackground;
		
		protected BlendFunction buttonBlendFunction;
		protected BlendFunction pressedBlendFunction;
		protected BlendFunction disabledBlendFunction;
		protected BlendFunction textBlendFunction;
		
		
		/* ********** properties ********** */
		
		public GAPIimage UnpressedImage
		{
			get { return backgroundImage; }
			// A null value is ignored, so the previous image is kept. Unlike in the constructors,
			// a new image is not resized to the bounds.
			set { if (value != null) backgroundImage = value; }
		}

		public GAPIimage PressedImage
		{
			get { return pressedImage; }
			set { if (value != null) pressedImage = value; }
		}

		/// <summary>
		/// The four blend-function setters likewise drop null and keep the previous function.
		/// </summary>
		public BlendFunction UnpressedBlendFunction
		{
			get { return buttonBlendFunction;}
			set { if (value != null) buttonBlendFunction = value;}
		}
		
		public BlendFunction PressedBlendFunction
		{
			get { return pressedBlendFunction;}
			set { if (value != null) pressedBlendFunction = value;}
		}

		public BlendFunction DisabledBlendFunction
		{
			get { return disabledBlendFunction;}
			set { if (value != null) disabledBlendFunction = value;}
		}

		public BlendFunction TextBlendFunction
		{
			get { return textBlendFunction;}
			set { if (value != null) textBlendFunction = value;}
		}

		public bool FilterBackground
		{
			get { return filterBackground; }
			set { filterBackground = value; }
		}

		/// <summary>
		/// The colour setters also ignore null. TextColor is the colour for enabled, unpressed
		/// text.
		/// </summary>
		public GAPIcolor TextColor
		{
			get { return enabledColor;}
			set { if (value != null) enabledColor = value; }
		}

		public GAPIcolor PressedTextColor
		{
			get { return pressedColor;}
			set { if (value != null) pressedColor = value; }
		}

		public GAPIcolor DisabledTextColor
		{
			get { return disabledColor;}
			set { if (value != null) disabledColor = value; }
		}

		public GAPIFont TextFont
		{
			get { return gFont; }
			set { gFont = value; }
		}
		
		/* constructs a PictureButton via two images */
		public PictureButton(GAPIimage unpressed, GAPIimage pressed, Rectangle bounds, System.Windows.Forms.Control parent) : base()
		{
			// Each image is resized when either dimension differs from the bounds, so both match
			// the area paintMe draws; for example, a 32x16 image for 30x20 bounds becomes 30x20.
			backgroundImage = unpressed;
			if(backgroundImage.Width != bounds.Width || backgroundImage.Height != bounds.Height)
			{
				backgroundImage = backgroundImage.getResizedImage((ushort)(bounds.Width), (ushort)(bounds.Height));
			}

			pressedImage = pressed;
			if(pressedImage.Width != bounds.Width || pressedImage.Height != bounds.Height)
			{
				pressedImage = pressedImage.getResizedImage((ushort)(bounds.Width), (ushort)(bounds.Height));
			}
			
			this.Bounds = bounds;
			this.absoluteBounds = bounds;	//suppose, the button gets a top left position
			this.Parent = parent;
			
			gFont = (GAPIFont)RessourceManager.getRessource("Font:default");
			enabledColor = new GAPIcolor(new ushort[1]{65535});
			disabledColor = new GAPIcolor(new ushort[1]{6339});
			pressedColor = new GAPIcolor(new ushort[1]{65472});
			// The pressed state starts with the same blend function object as the unpressed state,
			// so drawing differs only by image until PressedBlendFunction is set.
			buttonBlendFunction = BlendFunctions.solid;
			pressedBlendFunction = buttonBlendFunction;
			disabledBlendFunction = BlendFunctions.blend;
			textBlendFunction = BlendFunctions.XOR;
			daText = "";
		}

		/* constructs a PictureButton via two images */
		public PictureButton(GAPIimage unpressed, GAPIimage pressed, Rectangle bounds, System.Windows.Forms.Control parent, Rectangle absoluteBounds) : base()
		{
			backgroundImage = unpressed;
			if(backgroundImage.Width != bounds.Width || backgroundImage.Height != bounds.Height)
			{
				backgroundImage = backgroundImage.getResizedImage((ushort)(bounds.Width), (ushort)(bounds.Height));
			}

			pressedImage = pressed;
			if(pressedImage.Width != bounds.Width || pressedImage.Height != bounds.Height)
			{
				pressedImage = pressedImage.getResizedImage((ushort)(bounds.Width), (ushort)(bounds.Height));
			}
			
			this.Bounds = bounds;
			this.Parent = parent;
			// Unlike the first constructor, the caller supplies the screen rectangle used for
			// drawing, while Bounds stays relative to the parent.
			this.absoluteBounds = absoluteBounds;

			gFont = (GAPIFont)RessourceManager.getRessource("Font:default");
			enabledColor = new GAPIcolor(new ushort[1]{65535});
			disabledColor = new GAPIcolor(new ushort[1]{6339});
			pressedColor = new GAPIcolor(new ushort[1]{65472});
			buttonBlendFunction = BlendFunctions.solid;
			pressedBlendFunction = buttonBlendFunction;
			disabledBlendFunction = BlendFunctions.blend;
			textBlendFunction = BlendFunctions.XOR;
			daText = "";
		}

		/* constructs a PictureButton via two images,
		 * also shows text  */
		public PictureButton(GAPIimage unpressed, GAPIimage pressed, Rectangle bounds, 
			GAPIFont gFont, string text, System.Windows.Forms.Control parent) : base()
		{
			backgroundImage = unpressed;
			if(backgroundImage.Width != bounds.Width || backgroundImage.Height != bounds.Height)
			{
				backgroundImage = backgroundImage.getResizedImage((ushort)(bounds.Width), (ushort)(bounds.Height));
			}

			pressedImage = pressed;
			if(pressedImage.Width != bounds.Width || pressedImage.Height != bounds.Height)
			{
				pressedImage = pressedImage.getResizedImage((ushort)(bounds.Width), (ushort)(bounds.Height));
			}

			this.Bounds = bounds;
			// RectangleToScreen below dereferences parent, so this constructor needs a non-null
			// parent, unlike the other two.
			this.Parent = parent;
			this.absoluteBounds = parent.RectangleToScreen(bounds); //suppose, the button gets a top left position
			
			// The font comes from the caller instead of the default resource, and the text is set
			// from the start.
			this.gFont = gFont;
			enabledColor = new GAPIcolor(new ushort[1]{65535});
			disabledColor = new GAPIcolor(new ushort[1]{6339});
			pressedColor = new GAPIcolor(new ushort[1]{65472});
			filterBackground = true;
			buttonBlendFunction = BlendFunctions.solid;
			pressedBlendFunction = buttonBlendFunction;
			disabledBlendFunction = BlendFunctions.blend;
			textBlendFunction = BlendFunctions.XOR;
			daText = text;
		}

		/* overriden mouse down event */
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// The press is marked before painting, so paintMe picks the pressed image and the
			// pressed text colour.
			pressed = true;
			if (Parent != null && Parent is BackgroundPanel)
			{
				((BackgroundPanel) Parent).showDescription(description);
			}
			paintToScreen();
			base.OnMouseDown(e);
		}

		/* overriden click event */
		protected override void OnClick(EventArgs e)
		{
			// Clears the press and repaints the released look before base.OnClick raises Click.
			pressed = false;
			paintToScreen();
			base.OnClick(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// A stylus moves only while it touches the screen; a hovering mouse presses nothing.
			if (e.Button == MouseButtons.None) return;
			// Bounds is in parent coordinates and e is in the button's own, so Left and Top are
			// added. For example, Left 210 and e.X 35 give 245, which lies outside a 30-wide
			// button at 210 and cancels the press.
			if (!Bounds.Contains(e.X + Left, e.Y + Top))
			{
				pressed = false;
				// Releases capture when the pointer leaves. Moving back inside takes the branch
				// below, which sets pressed and Capture again.
				Capture = false;
				paintMe();
				display();
				//left button
			}
			else if (!pressed)
			{
				pressed = true;
				// Capture keeps move and up events arriving here after the pointer leaves, so the
				// branch above can detect the exit.
				Capture = true;
				if (Parent != null && Parent is BackgroundPanel)
				{
					((BackgroundPanel) Parent).showDescription(description);
				}
				paintToScreen();
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Only a press still active at release counts as a click; a press cancelled by
			// dragging out ends here without Click.
			if (pressed)
			{
				pressed = false;
				// OnClick clears pressed again, repaints and raises Click.
				OnClick(e);
			}
			base.OnMouseUp(e);
		}

		/* overriden painting method */
		protected override void paintMe()
		{
			// The parent first redraws its background under the button, so blended or XOR drawing
			// starts from the background instead of stacking on the previous frame.
			if (Parent != null && Parent is IRepaintable)
			{
				((IRepaintable) Parent).repaint(absoluteBounds);
			}
			// Pressed wins over the Enabled check. If an enabled button is pressed and its pressed
			// image has zero height, no image is drawn. Disabled buttons reuse the unpressed image
			// with disabledBlendFunction.
			if (pressed && pressedImage.Height > 0) 	GAPIwrap.drawPic(pressedImage, (ushort) absoluteBounds.X, (ushort) absoluteBounds.Y, 
				(ushort) absoluteBounds.Width,(ushort) absoluteBounds.Height, true, pressedBlendFunction);
			else if (Enabled && !pressed && backgroundImage.Height > 0) 	GAPIwrap.drawPic(backgroundImage, (ushort) absoluteBounds.X, (ushort) absoluteBounds.Y, 
				(ushort) absoluteBounds.Width, (ushort) absoluteBounds.Height, true, buttonBlendFunction);
			else if (!Enabled && backgroundImage.Width > 0)	 	GAPIwrap.drawPic(backgroundImage, (ushort) absoluteBounds.X, (ushort) absoluteBounds.Y,
				(ushort) absoluteBounds.Width,(ushort) absoluteBounds.Height, true, disabledBlendFunction);
			
			if (daText.Length > 0) {
				if (textPosX == NOT_YET_COMPUTED)
				{
					Size size = gFont.measureString(daText);
					// Centres the text using integer division. For example, X 210, width 30 and
					// text width 20 give 210 + 15 - 10 = 215. For Y 300, height 20 and text height
					// 24 the result is 300 + 10 - 12 = 298, which is clamped to 300.
					textPosX = (ushort)(absoluteBounds.X + absoluteBounds.Width / 2 - size.Width/2);
					// The vertical position is clamped to the button's top so text taller than the
					// button does not start above it.
					textPosY = (ushort)Math.Max(absoluteBounds.Y + absoluteBounds.Height / 2 - size.Height/2, absoluteBounds.Y);
				}
				// Disabled text uses disabledBlendFunction instead of textBlendFunction.
				if (!Enabled)
				{
					lock (daText)
					{
						GAPIwrap.drawString(daText, gFont, disabledColor.Color, disabledBlendFunction,
							textPosX, textPosY, absoluteBounds);
					}
				} else if (pressed)
				{
					lock (daText)
					{
						// Pressed text is drawn shifted one pixel right and one pixel down from
						// the cached position.
						GAPIwrap.drawString(daText, gFont, pressedColor.Color, textBlendFunction,
							(ushort)(textPosX + 1), (ushort)(textPosY + 1), absoluteBounds);
					}
				}
				else
				{
					lock (daText)
					{
						GAPIwrap.drawString(daText, gFont, enabledColor.Color, textBlendFunction,
							textPosX, textPosY, absoluteBounds);
					}
				}
			}
		}

		/* animate backgrounds */
		public void update()
		{
			// Only advances both images' animation frames; nothing is drawn here.
			pressedImage.proceedAnimation();
			backgroundImage.proceedAnimation();
		}

		/* set specific text for the button */
		public void setText(string nuText)
		{
			lock (daText)
			{
				// Resetting textPosX makes the next paintMe measure the new string and centre it
				// again.
				daText = nuText;
				textPosX = NOT_YET_COMPUTED;
			}
		}

		/* text must be readonly */	
		public override string Text {
			// Always reads as empty; the shown text lives in daText and changes only through
			// setText.
			get { return ""; }
		}

		public string getDescription()
		{
			return description;
		}

		public void setDescription(string nuDescription)
		{
			// Takes effect at the next press; nothing is repainted here.
			description = nuDescription;
		}
	}
}
