using System.Drawing;
using System.Windows.Forms;
using PoRoBa;

namespace PoRoBa.gapiControls
{
	public class GapiScrollBar : GapiControl, IRepaintable, IAnimatable
	{
		protected enum Scrolling : byte
		{
			none = 0,
			up = 1,
			down = 2
		}

		protected const ushort SCROLL_BAR_WIDTH = 20;
		protected const ushort SCROLL_SPEED = 2;

		public event ScrolledHandler Scrolled;

		protected int minValue;
		public int MinValue
		{
			set
			{
				// Raising the minimum pulls the maximum and the current value up with it. No
				// repaint happens here.
				minValue = value;
				//ggf. nachziehen
				if(value > maxValue) maxValue = minValue;
				if(value > currentValue) currentValue = value;
			}

			get
			{
				return minValue;
			}
		}

		protected int maxValue;
		public int MaxValue
		{
			set
			{
				// Lowering the maximum pulls the minimum and the current value down with it. No
				// repaint happens here.
				maxValue = value;
				//ggf. nachziehen
				if(value < minValue) minValue = maxValue;
				if(value < currentValue) currentValue = value;
			}

			get
			{
				return maxValue;
			}
		}

		protected int currentValue = 0;
		/// <summary>
		/// The value is clamped to [minValue, maxValue]. Painting is skipped until the bar has a
		/// parent and buttons, so the setter works during construction. It never raises Scrolled.
		/// </summary>
		public int CurrentValue
		{
			set
			{
				//Grenzen beachten
				if(value < minValue) currentValue = minValue;
				else if(value > maxValue) currentValue = maxValue;
				else currentValue = value;
				//neu darstellen -> falls nicht im Parent so kann es nicht
				//	nachgezogen werden, da Breite unbekannt
				if(Parent != null && upButton != null) paintToScreen();
			}

			get
			{
				return currentValue;
			}
		}

		protected PictureButton upButton;
		protected PictureButton downButton;

		/// <summary>
		/// true wenn der Schieber vorhanden ist (nur für hinreichende Höhen)
		/// </summary>
		protected bool hasSlider;
		protected GAPIimage sliderPic;
		protected GAPIimage sliderPicPressed;

		protected GAPIcolor lineColor;

		protected bool directScroll;

		protected bool mousePressed;
		protected Scrolling scrolling;

		protected bool animated;

		public GapiScrollBar(System.Drawing.Rectangle bounds, System.Drawing.Rectangle absoluteBounds)
		{
			//Kontrollwerte setzen
			Bounds = bounds;
			this.absoluteBounds = absoluteBounds;
			animated = false;

			GAPIimage up, up_pressed, down, down_pressed;
			//Verhalten abhängig von den Proportionalitäten einrichten
			//geringe Größe - Bilder auf die halbe Höhe anpassen
			if(absoluteBounds.Height < 50)
			{
				// Below 50 px the bar has no slider and each arrow is scaled to half the height,
				// so the two buttons fill it. From 50 to 64 px the original images are used
				// without a slider, and from 65 px on the slider appears.
				hasSlider = false;
				up = ((GAPIimage)RessourceManager.getRessource("Image:scrollUp")).
					getResizedImage(SCROLL_BAR_WIDTH, (ushort)(absoluteBounds.Height/2));
				up_pressed = ((GAPIimage)RessourceManager.getRessource("Image:scrollUp_pressed")).
					getResizedImage(SCROLL_BAR_WIDTH, (ushort)(absoluteBounds.Height/2));
				down = ((GAPIimage)RessourceManager.getRessource("Image:scrollDown")).
					getResizedImage(SCROLL_BAR_WIDTH, (ushort)(absoluteBounds.Height/2));
				down_pressed = ((GAPIimage)RessourceManager.getRessource("Image:scrollDown_pressed")).
					getResizedImage(SCROLL_BAR_WIDTH, (ushort)(absoluteBounds.Height/2));
			}
			//ausreichende Höhe - Bilder in Originalgröße
			else
			{
				//Pics in Originalgröße laden
				up = (GAPIimage)RessourceManager.getRessource("Image:scrollUp");
				up_pressed = (GAPIimage)RessourceManager.getRessource("Image:scrollUp_pressed");
				down = (GAPIimage)RessourceManager.getRessource("Image:scrollDown");
				down_pressed = (GAPIimage)RessourceManager.getRessource("Image:scrollDown_pressed");
				//ggf. Slider verbergen
				if(absoluteBounds.Height < 65) hasSlider = false;
				else hasSlider = true;
			}

			lineColor = GAPIcolor.Yellow;
			//up
			upButton = new PictureButton(up, up_pressed,
				new Rectangle(0, 0, SCROLL_BAR_WIDTH, up.Height), this,
				new Rectangle(absoluteBounds.X, absoluteBounds.Y, SCROLL_BAR_WIDTH, up.Height));
			upButton.setText("");
			upButton.setDescription("");
			upButton.MouseDown +=new MouseEventHandler(upButton_MouseDown);
			upButton.MouseUp +=new MouseEventHandler(upButton_MouseUp);
			//down
			downButton = new PictureButton(down, down_pressed, new Rectangle(0, bounds.Height-down.Height,
				SCROLL_BAR_WIDTH, down.Height), this, new Rectangle(absoluteBounds.X,
				absoluteBounds.Bottom-down.Height, SCROLL_BAR_WIDTH, down.Height));
			downButton.setText("");
			downButton.setDescription("");
			downButton.MouseDown += new MouseEventHandler(downButton_MouseDown);
			downButton.MouseUp += new MouseEventHandler(downButton_MouseUp);
			//slider
			sliderPic = (GAPIimage)RessourceManager.getRessource("Image:verticalSlider");
			sliderPicPressed = (GAPIimage)RessourceManager.getRessource("Image:verticalSlider_pressed");
			MouseDown += new MouseEventHandler(GapiScrollBar_MouseDown);
			MouseMove += new MouseEventHandler(GapiScrollBar_MouseMove);
			MouseUp +=new MouseEventHandler(GapiScrollBar_MouseUp);
		}

		public void switchToSkinImages()
		{
			//Pics für den Slider
			sliderPic = SkinLoader.getPic(enmSkinImage.menuSlider);
			sliderPicPressed = SkinLoader.getPic(enmSkinImage.menuSliderPressed);
			//Pics für die Buttons
			upButton.UnpressedImage = SkinLoader.getPic(enmSkinImage.menuScrollUp);
			upButton.PressedImage = SkinLoader.getPic(enmSkinImage.menuScrollUpPressed);
			downButton.UnpressedImage = SkinLoader.getPic(enmSkinImage.menuScrollDown);
			downButton.PressedImage = SkinLoader.getPic(enmSkinImage.menuScrollDownPressed);
			//Auswahlfarbe aus Skin
			lineColor = SkinLoader.getColor(enmSkinColor.menuSelectedColor);
		}

		// zeichnet die Komponente der Scrollbar selbst
		protected override void paintMe()
		{
			//falls benötigt Schieber zeichnen
			if(hasSlider)
			{
				//-> parentbereich für Leere neu und unten zeichnen, falls etwas
				//weggezeichnet wird
				((IRepaintable)Parent).repaint(new Rectangle(absoluteBounds.X,
					absoluteBounds.Y + 25, SCROLL_BAR_WIDTH, absoluteBounds.Height - 50));
				//Linie
				GAPIwrap.drawLine(lineColor.Color, (ushort)(absoluteBounds.X + 3), (ushort)(absoluteBounds.Y + 25 + 4),
					0, absoluteBounds.Height - 50 - 8);

				//nur falls Slider beweglich -> wenn max == min, dann fix und keine Darstellung
				if(minValue < maxValue)
				{
					//gedrücktes Bild falls zurzeit direkter
					//Slider-Scroll
					if(directScroll)
					{
						// The track runs from Y+25 to Bottom-25, and the line is inset a further 4
						// px at each end. The pressed image shows only during a direct drag. When
						// min equals max, no slider is drawn.
						GAPIwrap.drawPic(sliderPicPressed, (ushort)(absoluteBounds.X),
							(ushort)(absoluteBounds.Y + 25 + (ushort)((float)(currentValue - minValue)
							/(float)(maxValue - minValue) * (absoluteBounds.Height - 50
							- sliderPic.Height))), true);
					}
					//Nicht direkter Scroll
					else
					{
						// The slider top is Y + 25 + (currentValue - min) / (max - min) × (height -
						// 50 - slider height). For example, height 100, slider 10, range 0–40 and
						// value 20 give Y + 25 + 0.5 × 40 = Y + 45.
						GAPIwrap.drawPic(sliderPic, (ushort)(absoluteBounds.X),
							(ushort)(absoluteBounds.Y + 25 + (ushort)((float)(currentValue - minValue)
							/(float)(maxValue - minValue) * (absoluteBounds.Height - 50
							- sliderPic.Height))), true);
					}
				}
			}
		}

		public GAPIimage getBackgroundFor(Rectangle r)
		{
			return null;
		}

		//IAnimatable
		public bool isStatic()
		{
			return false;
		}

		//IRepaintable
		public void repaint(Rectangle r)
		{
			((IRepaintable)Parent).repaint(r);
		}

		public void update()
		{
			// Hold-to-scroll runs here: each call moves the value by SCROLL_SPEED, clamps it, and
			// clears scrolling once a limit is reached.
			if(scrolling == Scrolling.none) return;

			if(scrolling == Scrolling.up)
			{
				if(currentValue > minValue)
				{
					// This writes the field and not CurrentValue, so the property's direct paint
					// is skipped and invokePaintToScreen repaints instead.
					currentValue -= SCROLL_SPEED;

					if(currentValue < minValue) currentValue = minValue;

					invokePaintToScreen();
					OnScrolled();
				}
				else
				{
					scrolling = Scrolling.none;
				}
			}
			else
			{
				if(currentValue < maxValue)
				{
					currentValue += SCROLL_SPEED;

					if(currentValue > maxValue) currentValue = maxValue;

					invokePaintToScreen();
					OnScrolled();
				}
				else
				{
					scrolling = Scrolling.none;
				}
			}

		}

		public virtual void OnScrolled()
		{
			// Raised here only for user scrolling; setting CurrentValue does not raise it.
			if(Scrolled != null)
			{
				Scrolled();
			}
		}

		/// <summary>
		/// Stops the animation that the first press registered. If there was no press, nothing was
		/// registered.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			//auf eventuelle Animation unten reagieren
			if(animated) Animator.stopMyAnimation(this, 0);
		}


		/// <summary>
		/// The animated flag keeps this control registered with the Animator only once, until
		/// Dispose. Only scrolling decides whether update moves the value.
		/// </summary>
		private void upButton_MouseDown(object sender, MouseEventArgs e)
		{
			//nur wenn noch nicht animiert
			if(!animated) { Animator.animateMe(this, 0, true); animated = true; }

			scrolling = Scrolling.up;
		}

		private void upButton_MouseUp(object sender, MouseEventArgs e)
		{
			scrolling = Scrolling.none;
		}

		private void downButton_MouseDown(object sender, MouseEventArgs e)
		{
			//nur wenn noch nicht animiert
			if(!animated) { Animator.animateMe(this, 0, true); animated = true; }

			scrolling = Scrolling.down;
		}

		private void downButton_MouseUp(object sender, MouseEventArgs e)
		{
			//nur wenn noch nicht animiert
			if(!animated) { Animator.animateMe(this, 0, true); animated = true; }

			scrolling = Scrolling.none;
		}

		/// <summary>
		/// Slider am aktuellen Y-Punkt "einclicken" und direkten Scroll einleiten
		/// </summary>
		private void GapiScrollBar_MouseDown(object sender, MouseEventArgs e)
		{
			// This is set even without a slider, and MouseMove ignores input until it is set.
			mousePressed = true;
			//Falls noch nicht animiert Animation starten
			if(!animated) { Animator.animateMe(this, 0, true); animated = true; }
			//falls Slider aktiv ist aktiviere Sliderscroll
			if(hasSlider)
			{
				directScroll = true;
				//gehe vom Vertikalkontext des Scrollers in den des Wertebereichs über
				if(maxValue - minValue <= 0)return;
				// 29 px down the bar (25 button zone + 4 line inset) maps to min, and the track is
				// height - 63 px long. For example, height 113 and e.Y 54 give min + 25/50 × range
				// 40 = min + 20, which is then clamped.
				int realY = e.Y - 25 - 4;
				int newScrolled = (int)(((float)realY) / (float)(absoluteBounds.Height - 50 - 8 - 5)
					* (maxValue - minValue)) + minValue;
				if(newScrolled < minValue) newScrolled = minValue;
				else if(newScrolled > maxValue) newScrolled = maxValue;
				if(newScrolled != currentValue)
				{
					// Repaint and Scrolled happen only on a real change, so a tap at the current
					// position raises nothing.
					currentValue = newScrolled;
					paintToScreen();
					OnScrolled();
				}
			}
		}

		private void GapiScrollBar_MouseUp(object sender, MouseEventArgs e)
		{
			mousePressed = false;
			//beenden des eventuellen dyn. Scrollens
			if(hasSlider)
			{
				// Repainted so the slider returns to its unpressed image.
				directScroll = false;
				//aktualisieren
				paintToScreen();
			}
		}

		/// <summary>
		/// nachziehen des Sliders am feststehenden Maustab - wie beim MouseDown
		/// beschrieben.
		/// </summary>
		private void GapiScrollBar_MouseMove(object sender, MouseEventArgs e)
		{
			//ohne gedrückte Maus nicht beachten
			if(!mousePressed) return;

			//falls aktiv den Slider anheften
			if(hasSlider)
			{
				//gehe vom Vertikalkontext des Scrollers in den des Wertebereichs über
				if(maxValue - minValue <= 0)return;
				// This mapping must match MouseDown.
				int realY = e.Y - 25 - 4;
				int newScrolled = (int)(((float)realY) / (float)(absoluteBounds.Height - 50 - 8 - 5)
					* (maxValue - minValue)) + minValue;
				//Maustab am Slider anpassen
				if(newScrolled < minValue) newScrolled = minValue;
				else if(newScrolled > maxValue) newScrolled = maxValue;
				//nur bei Wertänderung neu zeichnen
				if(newScrolled != currentValue)
				{
					currentValue = newScrolled;
					paintToScreen();
					OnScrolled();
				}
			}
		}
	}
}
