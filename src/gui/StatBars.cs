/*
 * Draws three stacked bars for the hit points, special points and action points of one character,
 * where one bar is tall and labelled with its numbers and the other two are short. The constructor
 * derives the tall and short heights from the control height and stacks the bars through
 * computeBars. Mouse presses and moves call checkForChanged, which makes the bar under the pointer
 * the tall one and repaints. paintMe fills each bar in proportion to current over maximum, or
 * paints all three gray when no character is set.
 */
using System.Drawing;
using System;

namespace PoRoBa.gui
{
	/**
	 * This GAPI-enhanced class encapsulates three status bars, one for hit points (hp), one for
	 * special points (sp) and one for action points (ap). 
	 * 
	 * Byte variable BIG_BAR_HEIGHT
	 * Byte variable SMALL_BAR_HEIGHT
	 * Rectangle variable hpRect
	 * Rectangle variable hpInner
	 * Rectangle variable spRect
	 * Rectangle variable spInner
	 * Rectangle variable apRect
	 * Rectangle variable apInner
	 * GAPIContainer variable daddy
	 * GAPIFont variable gFont
	 * Charakter variable activeCharakter
	 * float variable BIG_BAR_PERCENTAGE = 0.5f
	 * Byte variable INTER_BAR_SPACE = 1
	 * BlendFunction variable blendFunction = BlendFunctions.solid
	 */
	public class StatBars : global::PoRoBa.gapiControls.GapiControl
	{
		#region member variables

		private float BIG_BAR_PERCENTAGE = 0.5f;
		private byte BIG_BAR_HEIGHT, SMALL_BAR_HEIGHT;
		private byte INTER_BAR_SPACE = 1;
		private Rectangle hpRect, hpInner, spRect, spInner, apRect, apInner;
		private BlendFunction blendFunction = BlendFunctions.solid;
		/// <summary>
		/// Asked to redraw the area under the bars at the start of each paint, so the old bars are
		/// covered before the new ones are drawn.
		/// </summary>
		private global::PoRoBa.gapiControls.IRepaintable daddy;
		private GAPIFont gFont;
		private Charakter activeCharakter;

		#endregion


		#region properties

		public BlendFunction BarBlendFunction {
			get { return blendFunction; }
			set { blendFunction = value; }
		}

		#endregion


		#region constructors

		/**
		 * Standard constructor.
		 * This will create a StatBars instance with default behavior with regard to aspect ratios and
		 * font styles. There may be an additional constructor with the opportunity to set some of these
		 * properties.
		 */

		public StatBars (global::PoRoBa.gapiControls.IRepaintable daddy, Rectangle bounds, Rectangle absoluteBounds) 
			: base()
		{
			this.daddy = daddy;
			Bounds = bounds;
			this.absoluteBounds = absoluteBounds;
			gFont = SkinLoader.getFont (enmSkinFont.smallFont);
			// The height left after the two 1-pixel gaps goes half to the tall bar and the rest
			// evenly to the two short ones; a height of 30 gives (30 - 2) * 0.5 = 14 and (30 - 2 -
			// 14) / 2 = 7, and 14 + 7 + 7 + 2 fills it exactly. An odd remainder loses one pixel
			// to integer division.
			BIG_BAR_HEIGHT = (byte)((absoluteBounds.Height - (2 * INTER_BAR_SPACE)) * BIG_BAR_PERCENTAGE);
			SMALL_BAR_HEIGHT = (byte)((absoluteBounds.Height - (2 * INTER_BAR_SPACE) - BIG_BAR_HEIGHT) / 2);
			// All three bars start at the top with the hit point bar tall; computeBars then moves
			// the special and action bars below it.
			hpRect = new Rectangle (absoluteBounds.X, absoluteBounds.Y, absoluteBounds.Width, BIG_BAR_HEIGHT);
			spRect = new Rectangle (absoluteBounds.X, absoluteBounds.Y, absoluteBounds.Width, SMALL_BAR_HEIGHT);
			apRect = new Rectangle (absoluteBounds.X, absoluteBounds.Y, absoluteBounds.Width, SMALL_BAR_HEIGHT);
			computeBars ();
			MouseDown += new System.Windows.Forms.MouseEventHandler (StatBars_MouseDown);
			MouseMove += new System.Windows.Forms.MouseEventHandler (StatBars_MouseMove);
		} 

		#endregion


		#region methods

		public void setCharakter (Charakter nuCharakter)
		{
			// Only stores the character; nothing is repainted until paintMe runs again.
			activeCharakter = nuCharakter;
		}

		protected override void paintMe ()
		{
			daddy.repaint (absoluteBounds);
			if (activeCharakter != null)
			{
				GAPIwrap.fillRectangle (GAPIcolor.DarkBrown.Color, blendFunction,
					hpInner);
				// Filled width is the current value times the inner width over the maximum, with
				// Math.Max keeping the divisor at least 1 when a maximum is 0; for 30 of 120 hp
				// and an inner width of 98 it is 30 * 98 / 120 = 24 pixels.
				GAPIwrap.fillRectangle (GAPIcolor.Red.Color, blendFunction,
						(ushort)hpInner.X,(ushort)hpInner.Y, (ushort) (activeCharakter.HP * hpInner.Width / Math.Max (activeCharakter.MaxHP, 1)),
						(ushort)hpInner.Height);
				GAPIwrap.fillRectangle (GAPIcolor.Brown.Color, blendFunction,
					spInner);
				GAPIwrap.fillRectangle (GAPIcolor.Gold.Color, blendFunction,
						(ushort)spInner.X,(ushort)spInner.Y, (ushort) (activeCharakter.SP * spInner.Width / Math.Max (activeCharakter.MaxSP, 1)),
						(ushort)spInner.Height);
				GAPIwrap.fillRectangle (GAPIcolor.DarkBlue.Color, blendFunction,
					apInner);
				GAPIwrap.fillRectangle (GAPIcolor.Blue.Color, blendFunction,
						(ushort)apInner.X,(ushort)apInner.Y, (ushort) (activeCharakter.ActionPoints * apInner.Width / Math.Max (activeCharakter.MaxAP, 1)),
						(ushort)apInner.Height);
				// The numbers are drawn only on the tall bar, found by comparing each height with
				// BIG_BAR_HEIGHT.
				if (hpRect.Height == BIG_BAR_HEIGHT)
				{
					GAPIwrap.drawStringCentered (activeCharakter.HP + "/" + activeCharakter.MaxHP + " hp", gFont, GAPIcolor.White.Color, blendFunction, hpRect);
				} else if (spRect.Height == BIG_BAR_HEIGHT)
				{
					GAPIwrap.drawStringCentered (activeCharakter.SP + "/" + activeCharakter.MaxSP + " sp", gFont, GAPIcolor.White.Color, blendFunction, spRect);
				} else
				{
					GAPIwrap.drawStringCentered (activeCharakter.ActionPoints+"/"+activeCharakter.MaxAP+" ap", gFont, GAPIcolor.White.Color, blendFunction, apRect);
				}

				GAPIwrap.drawRectangle (GAPIcolor.LightRed.Color, hpRect);
				GAPIwrap.drawRectangle (GAPIcolor.LightYellow.Color, spRect);
				GAPIwrap.drawRectangle (GAPIcolor.LightBlue.Color, apRect);
			} else
			{
				// if the controller isn't set, paint everything gray
				GAPIwrap.fillRectangle (GAPIcolor.Gray.Color, blendFunction, hpInner);
				GAPIwrap.fillRectangle (GAPIcolor.Gray.Color, blendFunction, spInner);
				GAPIwrap.fillRectangle (GAPIcolor.Gray.Color, apInner);

				GAPIwrap.drawRectangle (GAPIcolor.Gray.Color, hpRect);
				GAPIwrap.drawRectangle (GAPIcolor.Gray.Color, spRect);
				GAPIwrap.drawRectangle (GAPIcolor.Gray.Color, apRect);
			}
		}

		private void computeBars ()
		{
			// Inner rectangles sit 1 pixel inside each outline, leaving room for the border, and
			// each bar starts INTER_BAR_SPACE below the previous bar's bottom, so changing any
			// height restacks the bars below it.
			hpInner = new Rectangle (hpRect.X + 1, hpRect.Y + 1, hpRect.Width - 2, hpRect.Height - 2);
			spRect.Y = hpRect.Bottom + INTER_BAR_SPACE;
			spInner = new Rectangle (spRect.X + 1, spRect.Y + 1, spRect.Width - 2, spRect.Height - 2);
			apRect.Y = spRect.Bottom + INTER_BAR_SPACE;
			apInner = new Rectangle (apRect.X + 1, apRect.Y + 1, apRect.Width - 2, apRect.Height - 2);
		}

		private void checkForChanged (int eX, int eY)
		{
			bool changed = false;
			// Mouse coordinates are relative to the control and are shifted by absoluteBounds to
			// match the bar rectangles; a bar that is already tall does not match, so moving
			// within it causes no repaint.
			if (hpRect.Contains (new Point (absoluteBounds.X + eX, absoluteBounds.Y + eY))&&hpRect.Height<BIG_BAR_HEIGHT)
			{
				hpRect.Height = BIG_BAR_HEIGHT;
				spRect.Height = SMALL_BAR_HEIGHT;
				apRect.Height = SMALL_BAR_HEIGHT;
				changed = true;
			} else if (spRect.Contains (new Point (absoluteBounds.X + eX, absoluteBounds.Y + eY)) && spRect.Height < BIG_BAR_HEIGHT)
			{
				hpRect.Height = SMALL_BAR_HEIGHT;
				spRect.Height = BIG_BAR_HEIGHT;
				apRect.Height = SMALL_BAR_HEIGHT;
				changed = true;
			} else if(apRect.Contains (new Point (absoluteBounds.X + eX, absoluteBounds.Y + eY)) && apRect.Height < BIG_BAR_HEIGHT)
			{
				hpRect.Height = SMALL_BAR_HEIGHT;
				spRect.Height = SMALL_BAR_HEIGHT;
				apRect.Height = BIG_BAR_HEIGHT;
				changed = true;
			}
			// Only a change restacks, repaints and flushes the bars' screen area with drawingDone.
			if (changed)
			{
				computeBars ();
				paintMe ();
				GAPIwrap.drawingDone (absoluteBounds);
			}
		}

		#endregion

		#region event handlers

		private void StatBars_MouseDown (object sender, System.Windows.Forms.MouseEventArgs e)
		{
			checkForChanged (e.X, e.Y);
		}

		private void StatBars_MouseMove (object sender, System.Windows.Forms.MouseEventArgs e)
		{
			checkForChanged (e.X, e.Y);
		}

		#endregion
	}
}
