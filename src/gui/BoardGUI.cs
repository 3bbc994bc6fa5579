/*
 * Draws a scrolling tile map with units, highlights, action and death animations and floating
 * result labels onto a GAPI surface, and turns stylus presses and drags into taps, scrolling, unit
 * turning, menu opening and next-unit selection. A background thread started by start() calls
 * paintBoard repeatedly; paintBoard copies the viewport (upperLeft tile plus pixel offset) under
 * lock and draws fixed layers from tiles up to the overlay. The show* methods run their own frame
 * loops on the caller's thread: they set paintPause so the background loop only sleeps, call
 * paintBoard directly, and set displayState so drawActionReporter knows which animation layer to
 * draw. The viewport fields are changed under lock(this) by floatMove, centerTo and scroll
 * handling. Result labels form a singly linked list with the newest at its head, and each label
 * counts down and is pruned once expired.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using PoRoBa;

namespace PoRoBa.gui
{
	public class BoardGUI : Control, IAnimatable
	{
        /// <summary>
        /// How far, in pixels on either axis, the stylus must move from the press point before a
        /// press counts as a drag instead of a tap.
        /// </summary>
        private static byte DRAG_THRESHOLD = 5;
		private MasterGUI masterGUI;
		private static GAPIFont interfaceFont;
		private GAPIimage moveGlowImage;
		private GAPIimage act1GlowImage;
		private GAPIimage act2GlowImage;
		private GAPIimage bothGlowImage;
		private GAPIimage pathGlowImage;
		private GAPIimage targetsGlowImage;
		private GAPIimage hitAreaGlowImage;
		private GAPIimage selectionCursor;
		private GAPIimage activeCharCursor;
		private GAPIimage menuImage;
		private GAPIimage snookImage;
		private Map map;
		/// <summary>
		/// Map tile shown in the top-left corner; together with offset it defines the viewport used
		/// by every draw and by pixel2Tile.
		/// </summary>
		private Coordinate upperLeft;
		/// <summary>
		/// Pixel shift into the upperLeft tile. The normalising loops keep it in [0, tile size),
		/// except at the right or bottom map edge, where it is set to a whole tile so that the last
		/// column or row is fully shown.
		/// </summary>
		private Coordinate offset;
		private Charakter activeChar;
		private Charakter[] nextChars;
		private static ushort NEXT_BARS_X = 237;
		private static byte  NEXT_BARS_WIDTH = 3;
		/// <summary>
		/// 200 pixels are shared among the bars, with one pixel gap each; with 10 bars each is 19
		/// pixels high and each slot is 20 pixels.
		/// </summary>
		private static byte  NEXT_BARS_HEIGHT = (byte)(200/Constants.NEXT_CHARS_NUMBER - 1);
		private Coordinate selectedCoordinate;
		/// <summary>
		/// Coordinates to highlight; in the move modes glows[i] is paired with possibilities[i], a
		/// byte code 0..3 that selects the glow image.
		/// </summary>
		private ArrayList glows = new ArrayList(1);
		private ArrayList possibilities = new ArrayList(1);
		private ArrayList seenCoords = new ArrayList(1);
		private GlowState glowState = GlowState.none;
		private GAPIimage glowImage;
		/// <summary>
		/// One list per team (four teams), holding the non-hidden CharakterObjectives rebuilt by
		/// computeObjectiveChars; drawCharakters reads it to pick a shadow colour.
		/// </summary>
		private ArrayList[] objectiveChars;
		/// <summary>
		/// AP cost drawn as "-N" on the first tile of a highlighted path.
		/// </summary>
		private short pathCost;
		private System.Threading.Thread paintThread;
		/// <summary>
		/// Read by the paint thread: painting keeps its loop alive, and paintPause makes it idle
		/// while another code path draws frames itself.
		/// </summary>
		private bool painting = false;
		private bool paintPause = false;
		private int paintTime;
		/// <summary>
		/// Most recent pointer position during a press or scroll; prevMouseDown is the one before
		/// it, and their difference seeds the fling velocity.
		/// </summary>
		private Coordinate mouseDownPixel;
		private Coordinate prevMouseDown;
		/// <summary>
		/// Fling velocity in pixels per frame, added to offset by floatMove and decayed each frame.
		/// </summary>
		private Coordinate movementVector;
		private DisplayState displayState = DisplayState.normal;
		private DragType dragType = DragType.None;
		private Charakter whoToMove;
		/// <summary>
		/// Pixel displacement of whoToMove from its tile while showMovement is running.
		/// </summary>
		private short xOffset;
		private short yOffset;
		private Particulator dyingParticulator;
		private Charakter dyingChar;
		private ActionResultReporter reporter;
		private GraphicEffect currentEffect;
		private GAPIimage projectile;
		/// <summary>
		/// Fixed-point pixel offset of the projectile from the source tile during
		/// showActionProjectile.
		/// </summary>
		private FPint projXOffset;
		private FPint projYOffset;
		private string toolTipText = "";
		/// <summary>
		/// Remaining frames for which the tooltip band is drawn; drawOverlay counts it down.
		/// </summary>
		private ushort restToolTipTime = 0;
		/// <summary>
		/// Index of the highlighted next-unit bar, or -1 for none.
		/// </summary>
		private sbyte activatedNextBar = -1;
		/// <summary>
		/// Head of the result label list; the newest label is pushed at the front.
		/// </summary>
		private ResultTagNode resultTags;
		/// <summary>
		/// 240x240 clip area passed to the draw calls, and the area that drawingDone presents.
		/// </summary>
		private static Rectangle paintRectangle = new Rectangle(0,0,240,240);

		public BoardGUI(MasterGUI masterGUI, Map map, Coordinate firstCenter)
		{
			this.masterGUI = masterGUI;
			
			// The control is one tile smaller per axis than the grid that gets drawn, so the extra
			// column and row cover the gap left when offset is non-zero.
			Bounds = new Rectangle(0, 0, Constants.TILE_PIXELS_H * (Constants.DISPLAYED_TILES_H - 1), Constants.TILE_PIXELS_V * (Constants.DISPLAYED_TILES_V - 1));
			
			Parent = masterGUI;
			this.map = map;

			// The per-team lists must exist before computeObjectiveChars runs, because it clears
			// them first.
			objectiveChars = new ArrayList[4];
			for (int i=0; i<objectiveChars.Length; i++) objectiveChars[i] = new ArrayList(2);
			computeObjectiveChars();
			
	
			interfaceFont = SkinLoader.getFont(enmSkinFont.bigFont);
			menuImage = SkinLoader.getPic(enmSkinImage.btnMenu);
			snookImage = SkinLoader.getPic(enmSkinImage.snook);
			
			moveGlowImage = SkinLoader.getPic(enmSkinImage.glowMove);
			act1GlowImage = SkinLoader.getPic(enmSkinImage.glowAct1);
			act2GlowImage = SkinLoader.getPic(enmSkinImage.glowAct2);
			bothGlowImage = SkinLoader.getPic(enmSkinImage.glowBoth);
			pathGlowImage = SkinLoader.getPic(enmSkinImage.glowPath);
			targetsGlowImage = SkinLoader.getPic(enmSkinImage.glowPossibleTargets);
			hitAreaGlowImage = SkinLoader.getPic(enmSkinImage.glowHitZone);
			glowImage = bothGlowImage;
			
			activeCharCursor = SkinLoader.getPic(enmSkinImage.cursorActiveCharakter);
			activeCharCursor.Animated = true;
			activeCharCursor.Delay = 1;
			selectionCursor = SkinLoader.getPic(enmSkinImage.cursorSelection);
			selectionCursor.Animated = true;
			selectionCursor.Delay = 0;
			
			// (-1, -1) lies outside the map and stands for "nothing selected".
			selectedCoordinate = new Coordinate(-1, -1);
			// Set the viewport last, because centerTo clamps against the map assigned above.
			centerTo(firstCenter);
		}
		
		/// <summary>
		/// Starts the background paint loop and registers the board with Animator.
		/// </summary>
		public void start() 
		{
			// The flag is set before the thread starts, so that paintLoop does not find it false
			// and return at once.
			painting = true;
			paintThread = new System.Threading.Thread(new System.Threading.ThreadStart(paintLoop));
			paintThread.Start();
			paintTime = Environment.TickCount;
			Animator.animateMe(this, 0, true);
		}
		
		/// <summary>
		/// Only clears the flag; the paint thread leaves its loop after the frame or sleep it is
		/// in.
		/// </summary>
		public void stop()
		{
			painting = false;
		}
		
		public void pause()
		{
			paintPause = true;
		}
		
		public void resume() 
		{
			paintPause = false;
		}
			
		/// <summary>
		/// Background frame loop: while paused it draws nothing and checks again every 80 ms;
		/// otherwise it draws one frame and sleeps 20 ms, so the frame rate depends on how long
		/// drawing takes.
		/// </summary>
		private void paintLoop() 
		{
			while (painting) 
			{
				if (paintPause) 
				{
					System.Threading.Thread.Sleep(80);
				} 
				else 
				{
					paintBoard();
					
					System.Threading.Thread.Sleep(20);
				}
			}
		}
		
		public void setNewMap(Map newMap)
		{
			map = newMap;
			computeObjectiveChars();
		}
		
		/// <summary>
		/// Units of the active team are always centred and selected. Other teams' units are only
		/// centred when the active team can see their tile, and the selection is left unchanged.
		/// Passing null clears the selection.
		/// </summary>
		public void setActiveChar(Charakter nuActiveChar) 
		{
			activeChar = nuActiveChar;
			if(nuActiveChar != null) 
			{
				if(nuActiveChar.Team == MasterGUI.ActiveTeam) 
				{
					centerTo(nuActiveChar.getPosition());
					
					selectedCoordinate = nuActiveChar.getPosition();
				}
				else 
				{
					if(map.getSeen(nuActiveChar.getPosition(), MasterGUI.ActiveTeam)) 
					{
						centerTo(nuActiveChar.getPosition());					
					}
				}
			}
			else 
			{
				selectedCoordinate = new Coordinate(-1, -1);
			}
		}
		
		public void setNextCharakters(Charakter[] nextChars)
		{
			this.nextChars = nextChars;
		}
		
		/// <summary>
		/// Builds one label for the unit starting its round. Regeneration and each temporary
		/// effect's hpChange are summed into healing (positive) and damage (negative). Example:
		/// regeneration 3 and effects +2 and -4 give heal 5 and damage 4. A total of 0 becomes -1,
		/// which paintYourself treats as "draw nothing". Effects removed after running are listed
		/// as "-Name", one per line.
		/// </summary>
		public void showStartRound(StartRoundReporter reporter)
		{
			// A unit the active team cannot see gets no tag, so its position is not revealed.
			if (!map.getSeen(reporter.roundStarter.getPosition(), MasterGUI.ActiveTeam)) return;
			
			ResultTagNode node = null;
			int dHP = 0; 
			int healHP = 0;
			if (reporter.regeneratedHP > 0) healHP = reporter.regeneratedHP;
			else if (reporter.regeneratedHP < 0) dHP = -reporter.regeneratedHP;
			int c;
			for (int i = 0; i < reporter.temporaryEffexReporter.Count; i++)
			{
				c = ((TemporaryEffectReporter)reporter.temporaryEffexReporter[i]).hpChange;
				if (c > 0) healHP += c;
				else dHP += -c;
			}		
			string temp = "";
			for (int i = 0; i < reporter.temporaryEffexReporter.Count; i++)
				if (((TemporaryEffectReporter)reporter.temporaryEffexReporter[i]).removedAfterExecution)
					temp += "-" + ((TemporaryEffectReporter)reporter.temporaryEffexReporter[i]).executedTempEffect.Name + "\n";
			if (dHP == 0) dHP = -1;
			if (healHP == 0) healHP = -1;
			node = new ResultTagNode(reporter.roundStarter.getPosition(), dHP, healHP, temp, false);
			node.next = resultTags;
			resultTags =node;
		}
		
		/// <summary>
		/// Plays an action synchronously on the caller's thread: the source effect, then a
		/// projectile when source and target differ, then the target effect, and finally it pushes
		/// one result label per hit field the active team can see. Background painting is paused
		/// for the whole sequence and resumed at the end.
		/// </summary>
		public void showAction(ActionResultReporter reporter) 
		{
			this.reporter = reporter;
			paintPause = true;
			int i, j, k;
			// An invalid source (for example an action with no origin tile) skips the source
			// effect and the projectile; the target phase still runs.
			if (map.isValidCoordinate(reporter.source))
			{
				if (!isVisible(reporter.source) && map.getSeen(reporter.source, MasterGUI.ActiveTeam))
				{
					centerTo(reporter.source);
				}
				currentEffect = reporter.executedAction.getInitiatorGEffect();
				// Animation is switched off so the loop below advances the effect exactly one step
				// per drawn frame.
				currentEffect.getEffect().Animated = false;
				currentEffect.getEffect().rewind();
				displayState = DisplayState.showActionSourceGE;
				for (i = 0; i<currentEffect.getEffect().AnimationSteps; i++) 
				{
					paintBoard();
					currentEffect.getEffect().proceedAnimation();
					System.Threading.Thread.Sleep(Constants.ANIMATOR_SLEEP);
				}
				if (!reporter.source.equals(reporter.target))
				{
					displayState = DisplayState.showActionProjectile;
					j = reporter.target.X - reporter.source.X;
					k = reporter.target.Y - reporter.source.Y;
					// The projectile picture is rotated by the angle of the (j, k) tile vector
					// plus a quarter turn.
					projectile = reporter.executedAction.getProjectile().getRotatedPic(FPint.arctan(k, j) + FPint.PI_HALF);
					// Scales the tile vector so that its length in pixels per frame is
					// PROJECTILE_SPEED. Example: j=3, k=4 has length 5; if PROJECTILE_SPEED were
					// 10, each frame would move 6 px right and 8 px down.
					float speedFactor = (float)(Constants.PROJECTILE_SPEED/Math.Sqrt(j*j + k*k));
					FPint xV = new FPint(j*speedFactor);
					FPint yV = new FPint(k*speedFactor);
					projXOffset = (FPint)0;
					projYOffset = (FPint)0;
					// Flight ends once either offset passes the tile distance converted to pixels
					// on its axis.
					while (Math.Abs((int)projXOffset) <= Math.Abs(j * Constants.TILE_PIXELS_H) && Math.Abs((int)projYOffset) <= Math.Abs(k * Constants.TILE_PIXELS_V)) 
					{
						paintBoard();
						projXOffset += xV;
						projYOffset += yV;
						System.Threading.Thread.Sleep(Constants.ANIMATOR_SLEEP);
					}
				}			
			}
			if (!isVisible(reporter.target) && map.getSeen(reporter.target, MasterGUI.ActiveTeam))
			{
				centerTo(reporter.target);
			}
			currentEffect = reporter.executedAction.getTargetGEffect();
			currentEffect.getEffect().Animated = false;
			currentEffect.getEffect().rewind();
			displayState = DisplayState.showActionTargetGE;
			for (i = 0; i<currentEffect.getEffect().AnimationSteps; i++) 
			{
				paintBoard();
				currentEffect.getEffect().proceedAnimation();
				System.Threading.Thread.Sleep(30);
			}
			ResultTagNode node;
			int totalDmg, totalHeal;
			string te = "";
			if (reporter.executedAction.hasTemporaryEffect()) te = reporter.executedAction.getTempEffect().Name;
			// Labels are pushed at the head, so after this loop the last hit field is first in the
			// list.
			for (i = 0; i < reporter.hitFields.Length; i++)
			{
				if (!map.getSeen(reporter.hitFields[i], MasterGUI.ActiveTeam)) continue;
				if (reporter.hitType[i] == HitType.MISSED)
				{
					node = new ResultTagNode(reporter.hitFields[i]);
				}
				else if (reporter.hitType[i] == HitType.NO_ENEMIES || reporter.hitType[i] == HitType.NO_TEAMMATES)
				{
					node = new ResultTagNode(reporter.hitFields[i], true);
				}
				else
				{
					// -1 means "no value to show"; a line only appears when the action has that
					// kind of effect.
					totalDmg = -1;
					totalHeal = -1;
					if (reporter.executedAction.hasAttack())
					{
						totalDmg = 0;
						// Damage for a hit field is the sum of its four components.
						for (j=0; j<4;j++) totalDmg += reporter.damage[i][j];
					}
					if (reporter.executedAction.hasHpHealing() || reporter.executedAction.hasSpHealing())
					{
						totalHeal = 0;
						totalHeal = reporter.hpHealing[i] + reporter.spHealing[i];
					}
					if (reporter.executedAction.hasTemporaryEffect())
					{
						// A positive hpChange counts as healing; zero or negative counts as
						// damage, so a change of 0 turns a hidden damage line into a shown 0.
						if (reporter.tempEffect[i].hpChange > 0)
						{
							if (totalHeal <= -1) totalHeal = 0;
							totalHeal += reporter.tempEffect[i].hpChange;
						}
						else 
						{
							if (totalDmg <=-1) totalDmg = 0;
							totalDmg += -reporter.tempEffect[i].hpChange;
						}
					}
					node = new ResultTagNode(reporter.hitFields[i], totalDmg, totalHeal, te, reporter.hitType[i] == HitType.CRITICAL_HIT);
				}
				node.next = resultTags;
				resultTags = node;
			}
			displayState = DisplayState.normal;
			paintPause = false;
		}
		
		/// <summary>
		/// Slides the unit one tile toward the given coordinate on screen only; the unit's map
		/// position is not changed here. Each step moves by tile delta times MOVEMENT_SPEED, and
		/// TILE_PIXELS_H / MOVEMENT_SPEED steps run. Example: 24-px tiles and speed 4 give 6 steps
		/// of 4 px, a total of 24 px. The step count uses the horizontal tile size for both axes.
		/// </summary>
		public void showMovement(Charakter who, Coordinate to) 
		{
			paintPause = true;
			displayState = DisplayState.showMovement;
			whoToMove = who;
			xOffset = 0;
			yOffset = 0;
			short xV = (short)((to.X - who.getPosition().X) * Constants.MOVEMENT_SPEED);
			short yV = (short)((to.Y - who.getPosition().Y) * Constants.MOVEMENT_SPEED);
			int numberOfSteps = Constants.TILE_PIXELS_H / Constants.MOVEMENT_SPEED;
			for (int i=0; i<numberOfSteps; i++) 
			{
				xOffset += xV;
				yOffset += yV;
				paintBoard();
				System.Threading.Thread.Sleep(30);
			}
			displayState = DisplayState.normal;
			paintPause = false;
		}
		
		/// <summary>
		/// Shows a death as particles starting at the unit's screen position, only if the active
		/// team sees that tile. The viewport is centred first when needed so that the position is
		/// computed against the final view.
		/// </summary>
		public void showDying(Charakter whoDied)
		{
			if (!map.getSeen(whoDied.getPosition(), MasterGUI.ActiveTeam)) return;
			if (!isVisible(whoDied.getPosition())) centerTo(whoDied.getPosition());
			dyingChar = whoDied;
			dyingParticulator = new Particulator(whoDied.getPic(), (whoDied.getPosition().X - upperLeft.X) * Constants.TILE_PIXELS_H - offset.X, 
				(whoDied.getPosition().Y - upperLeft.Y) * Constants.TILE_PIXELS_V - offset.Y, 
				ParticleEffectType.random, (FPint)Constants.randomizer.Next(2, 6));
			// Next(0, 2) returns 0 or 1, so either fade is picked at random; the wind is drawn
			// from -4..3.
			if (Constants.randomizer.Next(0, 2) >= 1) dyingParticulator.BlackensOut = true;
			else dyingParticulator.WhitensOut = true;
			dyingParticulator.Gravity = (FPint)0.2f;
			dyingParticulator.Wind = (FPint)Constants.randomizer.Next(-4, 4);
			dyingParticulator.HorizontalAcceleration = (FPint)0.6f;
			paintPause = true;
			displayState = DisplayState.showDying;
			// Runs a fixed 20 frames, 20 ms apart.
			for (int i = 0; i < 20; i++)
			{
				dyingParticulator.update();
				paintBoard();
				System.Threading.Thread.Sleep(20);
			}
			displayState = DisplayState.normal;
			paintPause = false;
		}
		
		public void showToolTip(string nuToolTip) 
		{
			// The text is wrapped to the control width, and the band stays for TOOL_TIP_FRAMES
			// drawn frames.
			toolTipText = interfaceFont.restructText(nuToolTip, Width, true);
			restToolTipTime = Constants.TOOL_TIP_FRAMES;		
		}
		
		/// <summary>
		/// Element 0 holds the coordinates and element 1 the matching byte codes for the glow
		/// image.
		/// </summary>
		public void glowMove(ArrayList[] coordsToGlow_possibilities)
		{
			glowState = GlowState.glowMove;
			possibilities = coordsToGlow_possibilities[1];
			glows = coordsToGlow_possibilities[0];
		}

		public void glowMoveAndSeeRange(ArrayList[] coordsToGlow_possibilities, ArrayList seenCoords)
		{
			glowState = GlowState.glowMoveAndSeeRange;
			possibilities = coordsToGlow_possibilities[1];
			glows = coordsToGlow_possibilities[0];
			this.seenCoords = seenCoords;
		}

		/// <summary>
		/// Highlights a path; glows[0] also receives the cost label, so the list must not be empty.
		/// </summary>
		public void glowPath(ArrayList coordsToGlow, int apCost)
		{
			glowState = GlowState.glowPath;
			glowImage = pathGlowImage;
			glows = coordsToGlow;
			pathCost = (short) apCost;
		}
		
		public void glowPossibleTargets(ArrayList coordsToGlow)
		{
			glowState = GlowState.glowSingleImage;
			glowImage = targetsGlowImage;
			glows = coordsToGlow;
		}
		
		public void glowTargetArea(Coordinate[] targetCoords)
		{
			ArrayList theCoords = new ArrayList(targetCoords);
			glowState = GlowState.glowSingleImage;
			glowImage = hitAreaGlowImage;
			glows = theCoords;
		}

		/// <summary>
		/// Only the state is reset; the lists are kept, and drawGlows returns early.
		/// </summary>
		public void unglow() 
		{
			glowState = GlowState.none;
		}

		/// <summary>
		/// Draws one frame. The drawing order is also the layering: tiles, highlights, active
		/// cursor under the units, units, selection cursor, action effects, result labels, overlay.
		/// </summary>
		private void paintBoard()
		{
			// Advances any fling once per frame before the viewport is read.
			floatMove();
			

			Coordinate storedUL, storedOffset;
			// The viewport is copied under the same lock as input and centring, so a frame never
			// mixes an old tile with a new offset.
			lock(this)
			{
				storedUL = upperLeft.clone();
				storedOffset = offset.clone();
			}
			drawTiles(storedUL, storedOffset);
			
			drawGlows(storedUL, storedOffset);
			drawActiveCursor(storedUL, storedOffset);
			drawCharakters(storedUL, storedOffset);
			
			drawSelectionCursor(storedUL, storedOffset);
			
			drawActionReporter(storedUL, storedOffset);
			drawResultTags(storedUL, storedOffset);

			drawOverlay();
			
            // Presents the finished frame for the paint area.
            GAPIwrap.drawingDone(paintRectangle);
        }
		
		/// <summary>
		/// Applies the fling velocity. Offset overflow is carried into upperLeft (with 24-px tiles,
		/// offset.X -5 becomes 19 and upperLeft.X drops by one). The view is then clamped to the
		/// map, reversing and damping the velocity at an edge so the view bounces. Finally the
		/// velocity decays by FLOAT_ATTENUATION.
		/// </summary>
		private void floatMove() 
		{
			if (!Constants.FLOAT_PAN) return;
			lock(this)
			{
				offset.X += movementVector.X;
				offset.Y += movementVector.Y;
				while (offset.X < 0)
				{
					offset.X += Constants.TILE_PIXELS_H;
					upperLeft.X --;
				}
				while (offset.Y < 0)
				{
					offset.Y += Constants.TILE_PIXELS_V;
					upperLeft.Y --;
				}
				while (offset.X >= Constants.TILE_PIXELS_H)
				{
					offset.X -= Constants.TILE_PIXELS_H;
					upperLeft.X ++;
				}
				while (offset.Y >= Constants.TILE_PIXELS_V)
				{
					offset.Y -= Constants.TILE_PIXELS_V;
					upperLeft.Y ++;
				}
			
				if (upperLeft.X < 0) 
				{
					upperLeft.X = 0;
					offset.X = 0;
					movementVector.X = -(int)(movementVector.X * Constants.FLOAT_BOUNCE_ATTENUATION);
				}
				else if (upperLeft.X + Constants.DISPLAYED_TILES_H > map.getLowerRight().X)
				{
					offset.X = Constants.TILE_PIXELS_H;
					upperLeft.X = map.getLowerRight().X - Constants.DISPLAYED_TILES_H;
					movementVector.X = -(int)(movementVector.X * Constants.FLOAT_BOUNCE_ATTENUATION);
				}
			
				if (upperLeft.Y < 0) 
				{
					upperLeft.Y = 0;
					offset.Y = 0;
					movementVector.Y = -(int)(movementVector.Y * Constants.FLOAT_BOUNCE_ATTENUATION);
				}
				else if (upperLeft.Y + Constants.DISPLAYED_TILES_V > map.getLowerRight().Y)
				{
					offset.Y = Constants.TILE_PIXELS_V;
					upperLeft.Y = map.getLowerRight().Y - Constants.DISPLAYED_TILES_V;
					movementVector.Y = -(int)(movementVector.Y * Constants.FLOAT_BOUNCE_ATTENUATION);
				}
				movementVector.X = (int)(movementVector.X * Constants.FLOAT_ATTENUATION);
				movementVector.Y = (int)(movementVector.Y * Constants.FLOAT_ATTENUATION);
			}
		}
		
		
		/// <summary>
		/// Draws every tile in one of three ways. A tile that is both visited and seen is drawn
		/// animated with its event, living decoration and graphic object. A tile that is visited
		/// but not seen gets frozen first frames with the unseen overlay and no decoration. A tile
		/// that was never visited is filled with colour 0.
		/// </summary>
		private void drawTiles(Coordinate storedUL, Coordinate storedOffset)
		{        
			GraphicObject gr;
			MapEvent me;
		
			int Y = storedUL.Y;
			// A top row at or beyond the map's lower-right edge restarts the row index at 0.
			if (Y >= map.getLowerRight().Y) 
			{
				Y = 0;
			}
			int PX, X;
			int PY = -storedOffset.Y;
			Rectangle maxRect;
			for (int y=0; y<Constants.DISPLAYED_TILES_H; y++) 
			{
				X = storedUL.X;
				PX = -storedOffset.X;
				for (int x=0; x<Constants.DISPLAYED_TILES_V; x++) 
				{
					if (map.getVisited(X, Y, MasterGUI.ActiveTeam))
					{
						if (map.getSeen(X, Y, MasterGUI.ActiveTeam)) 
						{
							GAPIwrap.drawPic(map.getTilePic(X, Y), PX, PY, false, paintRectangle);
							me = map.getMapEvent(X, Y);
							if (me != null && !me.isHidden(MasterGUI.ActiveTeam))
							{
								GAPIwrap.drawPic(me.Image, PX, PY, true, paintRectangle);
							}
							if (map.getDecoLiving(X, Y) != null) 
							{
								map.getDecoLiving(X, Y).drawYourself(storedUL, storedOffset, MasterGUI.ActiveTeam);
							}
							gr = map.getGraphicObject(X, Y);
							if (gr != null) GAPIwrap.drawPic(gr.getPic(), PX, PY, true, paintRectangle);
						}
						else // nicht gesehen
						{
							GAPIwrap.drawPic(map.getTilePic(X, Y).FirstImage, PX, PY, false, paintRectangle);
							me = map.getMapEvent(X, Y);
							if (me != null && !me.isHidden(MasterGUI.ActiveTeam))
							{
								GAPIwrap.drawPic(me.Image, PX, PY, true, paintRectangle);
							}
							gr = map.getGraphicObject(X, Y);
							if (gr != null) 
							{
								GAPIwrap.drawPic(gr.getPic().FirstImage, PX, PY, true, paintRectangle);
							}
							GAPIwrap.drawUnseenTile(PX, PY);
						}
					} 
					else // nicht visited
					{
						// Builds the fill rectangle manually clipped to the paint area, and skips
						// the fill when nothing is left.
						maxRect =  new Rectangle(PX, PY, Constants.TILE_PIXELS_H, Constants.TILE_PIXELS_V);
						if (PX < 0) maxRect.X = 0;
						if (PY < 0) maxRect.Y = 0;
						if (PX + Constants.TILE_PIXELS_H >= paintRectangle.Width) maxRect.Width = paintRectangle.Width - PX;
						if (PY + Constants.TILE_PIXELS_V >= paintRectangle.Height) maxRect.Height = paintRectangle.Height - PY;
						if (maxRect.Width > 0 && maxRect.Height > 0) GAPIwrap.fillRectangle(0, maxRect);
					}
					X++;
					PX += Constants.TILE_PIXELS_H;
				}
				Y++;
				PY += Constants.TILE_PIXELS_V;
			}
		}
		
		/// <summary>
		/// Draws the units on tiles the active team sees. The unit that showMovement is moving is
		/// drawn at its slide offset with no shadow. Other units get a team-coloured shadow shifted
		/// by 1 px, and units of other teams also get a coloured outline.
		/// </summary>
		private void drawCharakters(Coordinate storedUL, Coordinate storedOffset)
		{
			Charakter ac;
			int X = storedUL.X;
			int Y = storedUL.Y;
			int PX;
			int py = -storedOffset.Y;
			for (int y=0; y<Constants.DISPLAYED_TILES_H; y++) 
			{
				X = storedUL.X;
				PX = -offset.X;
				for (int x=0; x<Constants.DISPLAYED_TILES_V; x++) 
				{
					ac = map.getCharakterAt(X, Y);
					if (map.getSeen(X, Y, MasterGUI.ActiveTeam) && ac != null) 
					{
						if (displayState == DisplayState.showMovement && whoToMove == ac) 
						{
							GAPIwrap.drawPic(ac.getPic(), PX + xOffset, py + yOffset, true, paintRectangle);
						}
						else 
						{
							if (Constants.DRAW_TEAM_SHADOW) 
							{
								bool doDymToo = false;
								// The alternate colour marks a unit that is the Moriturus of one
								// of its own team's listed objectives.
								for (int i=0; i<objectiveChars[ac.Team].Count; i++) 
								{
									if (((CharakterObjective)objectiveChars[ac.Team][i]).Moriturus == ac)
									{
										doDymToo = true;
										break;
									}
								}
								if(doDymToo)
								{
									GAPIwrap.drawMask(Constants.TEAM_COLORS_DYM[ac.Team].Color, ac.getPic(), PX+1, py+1);
								}
								else 
								{
									GAPIwrap.drawMask(Constants.TEAM_COLORS[ac.Team].Color, ac.getPic(), PX+1, py+1);
								}
							}
							GAPIwrap.drawPic(ac.getPic(), PX, py, true, paintRectangle);
							if (ac.Team != MasterGUI.ActiveTeam) 
							{
								GAPIwrap.drawRectangle(Constants.TEAM_COLORS_DYM[ac.Team].Color, PX, py, 
									Constants.TILE_PIXELS_H, Constants.TILE_PIXELS_V, paintRectangle);
							}
						}
					}
					X++;
					PX += Constants.TILE_PIXELS_H;
				}
				Y++;
				py += Constants.TILE_PIXELS_V;
			}
		}


		/// <summary>
		/// Draws the highlights for the current glowState. The move modes choose an image per
		/// coordinate from its code, and the see-range mode also adds a blue rectangle inset by 1
		/// px. The other modes draw one image on every listed tile in the viewport without checking
		/// sight, and a path also gets its cost label.
		/// </summary>
		private void drawGlows(Coordinate storedUL, Coordinate storedOffset)
		{
			if (glowState == GlowState.none) return;
			Coordinate C;
			if (glowState == GlowState.glowMove || glowState == GlowState.glowMoveAndSeeRange) 
			{
				// In the move modes, nothing is drawn unless more than one coordinate is listed.
				if (glows.Count > 1) 
				{
					GAPIimage I = null;
					for (int i=0; i<possibilities.Count; i++) 
					{
						if (!(glows.Count > i)) break;
						C = (Coordinate) glows[i];
						if (isVisible(C) && map.getSeen(C, MasterGUI.ActiveTeam)) 						{						switch ((byte) possibilities[i]) 
							{
								// Codes 0..3 select the image; any other code reuses the image
								// chosen for the previous entry.
								case 0: I = moveGlowImage; break;
								case 1: I = act1GlowImage; break;
								case 2: I = act2GlowImage; break;
								case 3: I = bothGlowImage; break;
							}
							GAPIwrap.drawGlow(I, (C.X - storedUL.X) * Constants.TILE_PIXELS_H - offset.X, 
								(C.Y - storedUL.Y) * Constants.TILE_PIXELS_V - offset.Y);
						}
					}
				}
				if (glowState == GlowState.glowMoveAndSeeRange)
				{
					for (int i=0; i < seenCoords.Count; i++) 
					{
						C = (Coordinate)seenCoords[i];
						if (!map.isValidCoordinate(C) || !map.getSeen(C, MasterGUI.ActiveTeam)) continue;
						GAPIwrap.drawRectangle(GAPIcolor.DynBlue.Color, BlendFunctions.add,
							(C.X - storedUL.X) * Constants.TILE_PIXELS_H - offset.X+1, 
							(C.Y - storedUL.Y) * Constants.TILE_PIXELS_V - offset.Y+1, 
							Constants.TILE_PIXELS_H-2, Constants.TILE_PIXELS_V-2, paintRectangle);
					}
				}
			} 
			else 
			{
				for (int i=0; i<glows.Count; i++) 
				{
					C = (Coordinate) glows[i];
					if (isVisible(C))
					{
						GAPIwrap.drawGlow(glowImage, (C.X - storedUL.X) * Constants.TILE_PIXELS_H - offset.X, (C.Y - storedUL.Y) * Constants.TILE_PIXELS_V - offset.Y);		
					}
				}
				if (glowState == GlowState.glowPath)
				{
					C = (Coordinate) glows[0];
					Size s = interfaceFont.measureString("-" + pathCost);
					GAPIwrap.drawString("-" + pathCost, interfaceFont, GAPIcolor.DynGray.Color, BlendFunctions.blend, (C.X - storedUL.X) * Constants.TILE_PIXELS_H + Constants.TILE_PIXELS_H / 2 - s.Width / 2 - offset.X, (C.Y - storedUL.Y) * Constants.TILE_PIXELS_V + Constants.TILE_PIXELS_V / 2 - s.Height / 2 - offset.Y, paintRectangle);
				}
			}
		}
		
		/// <summary>
		/// The active cursor is drawn 3 px up and left of the tile and follows the slide offset
		/// while the unit is being moved.
		/// </summary>
		private void drawActiveCursor(Coordinate storedUL, Coordinate storedOffset) 
		{
			if (activeChar != null && map.getSeen(activeChar.getPosition(), MasterGUI.ActiveTeam)) 
			{	
				Coordinate ac = activeChar.getPosition();
				if (displayState == DisplayState.showMovement) 
				{
					GAPIwrap.drawMask(Constants.TEAM_COLORS_DYM[activeChar.Team].Color, activeCharCursor, 
						(ac.X - storedUL.X) * Constants.TILE_PIXELS_H + xOffset - 3 - storedOffset.X, 
						(ac.Y - storedUL.Y) * Constants.TILE_PIXELS_V + yOffset -3 - storedOffset.Y, BlendFunctions.blend, paintRectangle);
				} 
				else 
				{
					GAPIwrap.drawMask(Constants.TEAM_COLORS_DYM[activeChar.Team].Color, activeCharCursor, 
						(ac.X - storedUL.X) * Constants.TILE_PIXELS_H - 3 - storedOffset.X, 
						(ac.Y - storedUL.Y) * Constants.TILE_PIXELS_V - 3 - storedOffset.Y, BlendFunctions.blend, paintRectangle);
				}
			}
		}

		/// <summary>
		/// Drawn on every frame; with no selection its (-1, -1) tile is placed before the map's
		/// first column and row.
		/// </summary>
		private void drawSelectionCursor(Coordinate storedUL, Coordinate storedOffset) 
		{
			GAPIwrap.drawMask(GAPIcolor.Rainbow.Color, selectionCursor, 
				(selectedCoordinate.X - storedUL.X) * Constants.TILE_PIXELS_H - 3 - storedOffset.X, 
				(selectedCoordinate.Y - storedUL.Y) * Constants.TILE_PIXELS_V - 3 - storedOffset.Y, BlendFunctions.add, paintRectangle);
		}
	
		/// <summary>
		/// Draws the animation layer for the current displayState; in normal state it draws
		/// nothing.
		/// </summary>
		private void drawActionReporter(Coordinate storedUL, Coordinate storedOffset)
		{
			switch (displayState)
			{
				case DisplayState.showActionSourceGE:
					if (isVisible(reporter.source))
					{
						GAPIwrap.drawPic(currentEffect.getEffect(), (reporter.source.X - storedUL.X) * Constants.TILE_PIXELS_H - storedOffset.X,
							(reporter.source.Y - storedUL.Y) * Constants.TILE_PIXELS_V - storedOffset.Y, true, paintRectangle);
					}
					break;
				case DisplayState.showActionProjectile:
					GAPIwrap.drawPic(projectile, (reporter.source.X - storedUL.X) * Constants.TILE_PIXELS_H + (int)projXOffset - storedOffset.X,
						(reporter.source.Y - storedUL.Y) * Constants.TILE_PIXELS_V + (int)projYOffset - storedOffset.Y, true, paintRectangle);
					break;
				case DisplayState.showActionTargetGE:
					int i;
					// Some effects cover the whole attacked area. The others cover the hit fields,
					// and only actual hits unless showOnNonAffected is set.
					if (currentEffect.showOnNonTargets())
					{
						for (i=0; i<reporter.attackedArea.Length; i++)
						{
							if (isVisible(reporter.attackedArea[i]) && map.getSeen(reporter.attackedArea[i], MasterGUI.ActiveTeam))
							{
								GAPIwrap.drawPic(currentEffect.getEffect(), 
									(reporter.attackedArea[i].X - storedUL.X) * Constants.TILE_PIXELS_H - storedOffset.X,
									(reporter.attackedArea[i].Y - storedUL.Y) * Constants.TILE_PIXELS_V - storedOffset.Y, true, paintRectangle);
							}
						}
					}
					else 
					{
						for (i=0; i<reporter.hitFields.Length; i++)
						{
							if (!currentEffect.showOnNonAffected() && reporter.hitType[i] != HitType.CRITICAL_HIT && reporter.hitType[i] != HitType.NORMAL_HIT) continue;
							if (isVisible(reporter.hitFields[i]) && map.getSeen(reporter.hitFields[i], MasterGUI.ActiveTeam))
							{
								GAPIwrap.drawPic(currentEffect.getEffect(), 
									(reporter.hitFields[i].X - storedUL.X) * Constants.TILE_PIXELS_H - storedOffset.X,
									(reporter.hitFields[i].Y - storedUL.Y) * Constants.TILE_PIXELS_V - storedOffset.Y, true, paintRectangle);
							}
						}
					}
					break;
				case DisplayState.showDying:
					GAPIwrap.drawParticulator(dyingParticulator);
					break;
			}	
		}
		
		/// <summary>
		/// Prunes expired labels while drawing. The head is the newest label; if it has expired the
		/// whole list is dropped. Otherwise an expired successor cuts off everything after it.
		/// </summary>
		private void drawResultTags(Coordinate storedUL, Coordinate storedOffset)
		{
			if (resultTags != null && resultTags.Expired) resultTags = null;
			else 
			{
				for(ResultTagNode curNode = resultTags; curNode != null; curNode = curNode.next) 
				{
					curNode.paintYourself(storedUL, storedOffset);
					if (curNode.next != null && curNode.next.Expired) curNode.next = null;
				}
			}
		}
		
		/// <summary>
		/// Draws the fixed interface: the top-right menu button, next-unit bars from y=40 downward,
		/// the tooltip band, and the smallest non-negative remaining time among the active team's
		/// TimeObjectives (none shown when there is no such time).
		/// </summary>
		private void drawOverlay() 
		{
			GAPIwrap.drawPic(snookImage, 0, 230, true);
			GAPIwrap.drawPic(menuImage, (ushort) (Constants.SCREEN_PIXEL_H - menuImage.Width), 0, true);

			ushort NextY = 40;
			if (nextChars != null) 
			{
				for (int i=0; i<nextChars.Length; i++) 
				{
					if (i == activatedNextBar) 
					{
						// The highlighted bar gets a solid backing 2 px further left, drawn before
						// the team bar.
						GAPIwrap.fillRectangle(GAPIcolor.YellowWhite.Color, BlendFunctions.solid, 
							(ushort)(NEXT_BARS_X - 2), NextY, NEXT_BARS_WIDTH, NEXT_BARS_HEIGHT);
					}
					GAPIwrap.fillRectangle(Constants.TEAM_COLORS[nextChars[i].Team].Color, BlendFunctions.add, 
						NEXT_BARS_X, NextY, NEXT_BARS_WIDTH, NEXT_BARS_HEIGHT);
					NextY += (ushort) (NEXT_BARS_HEIGHT + 1);
				}
			}
			
			if (restToolTipTime > 0)
			{
				Rectangle toolTipBand =  new Rectangle(0, 0, Constants.SCREEN_PIXEL_H, interfaceFont.measureString(toolTipText).Height + 10);
				GAPIwrap.fillRectangle(GAPIcolor.Black.Color, BlendFunctions.darker, toolTipBand);
				GAPIwrap.drawStringCentered(toolTipText, interfaceFont, GAPIcolor.White, BlendFunctions.invert, toolTipBand);
				restToolTipTime--;
			}

			if (activeChar != null) 
			{
				Objective[] activeObjectives = map.getAllObjectives(activeChar.Team);
				int restTime = -1 ;
				int curTime;
				for (int i=0; i<activeObjectives.Length; i++) 
				{
					if (activeObjectives[i] is TimeObjective) 
					{
						curTime = ((TimeObjective)activeObjectives[i]).getRestTime();
						if (curTime >= 0 && (restTime < 0 || curTime < restTime)) restTime = curTime;
					}
				}
				if (restTime >= 0) 
				{
					GAPIwrap.drawStringReliefed("" + restTime, interfaceFont, 2, paintRectangle.Bottom - 15, paintRectangle);
				}
			}
		}
		
		/// <summary>
		/// Any press stops a running fling. Presses are ignored while an animation is showing. The
		/// press is sorted into menu button, next-unit bars, or the board, where a press on the
		/// active unit may become a turning gesture.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			movementVector = new Coordinate(0,0);
			if (displayState == DisplayState.normal)
			{
				if(onMenuButton(e.X, e.Y)) 
				{
					dragType = DragType.OnMenuButton;
				}
				else if (e.X >= NEXT_BARS_X) 
				{
					dragType = DragType.OnNextChars;
					// Bar index from the press height. Example: bar height 19 and y=85 give
					// (85-40)/20 = 2. Indices outside the list become -1.
					activatedNextBar = (sbyte)((e.Y - 40)/(NEXT_BARS_HEIGHT + 1));
					if (nextChars == null || activatedNextBar < 0 || activatedNextBar >= nextChars.Length)
					{
						activatedNextBar = -1;
					}
					else
					{
						Coordinate nuSelected = nextChars[activatedNextBar].getPosition();
						selectedCoordinate = nuSelected;
						if (!isVisible(nuSelected)) centerTo(nuSelected);
						masterGUI.setSelectedCoordinate(nuSelected);
					}
				} 
				else 
				{
					mouseDownPixel = new Coordinate(e.X, e.Y);
					prevMouseDown = mouseDownPixel.clone();
					// Pressing on the active unit may become a turn gesture; with no active unit
					// the press can only be a tap or a scroll.
					if (activeChar != null && pixel2Tile(e.X, e.Y).equals(activeChar.getPosition())) 
					{
						dragType = DragType.CharDirectInit;
					}
				}
			}
		}
		
		/// <summary>
		/// Ends the gesture. A press that never moved beyond the threshold selects the tapped tile.
		/// The menu opens only if the stylus is released over the button. Leaving the bars clears
		/// their highlight. Ending a scroll resumes background painting and may start a fling.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (displayState == DisplayState.normal)
			{
				if (dragType == DragType.None || dragType == DragType.CharDirectInit) 
				{
					Coordinate clicked = pixel2Tile(e.X, e.Y);
					selectedCoordinate = clicked;
					masterGUI.clickedOnTile(clicked);
				}
				else if (dragType == DragType.OnMenuButton && onMenuButton(e.X, e.Y))
				{
					masterGUI.showMenu();
				}
				else if (dragType == DragType.OnNextChars)
				{
					activatedNextBar = -1;
				}
				else 
				{
					paintPause = false;
					// The fling uses only the last two pointer positions, scaled by
					// FLOAT_START_GAIN, and only if they are at least FLOAT_THRESHOLD apart.
					if (Constants.FLOAT_PAN && prevMouseDown.distanceTo(mouseDownPixel) >= Constants.FLOAT_THRESHOLD)
					{
						movementVector.X = (int)((mouseDownPixel.X - prevMouseDown.X) * Constants.FLOAT_START_GAIN);
						movementVector.Y = (int)((mouseDownPixel.Y - prevMouseDown.Y) * Constants.FLOAT_START_GAIN);
					}
				}
				dragType = DragType.None;
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// A stylus moves only while it touches the screen; a hovering mouse is no drag.
			if (displayState == DisplayState.normal && e.Button != MouseButtons.None)
			{
				if (dragType == DragType.None || dragType == DragType.CharDirectInit) // noch unklar um was es geht, aufgrund der bewegung entscheiden
				{
					// The first move past the threshold decides the gesture: a plain press becomes
					// a scroll, and a press on the active unit becomes turning.
					if (Math.Abs(e.X - mouseDownPixel.X) > DRAG_THRESHOLD || Math.Abs(e.Y - mouseDownPixel.Y) > DRAG_THRESHOLD) // gedraggt!
					{
						if (dragType == DragType.None)
						{
							// The reference point is reset so the first scroll step does not jump
							// by the threshold distance; background painting pauses because this
							// handler paints each step itself.
							mouseDownPixel.X = e.X;
							mouseDownPixel.Y = e.Y;
							paintPause = true;
							dragType = DragType.Scroll;
						}
						else if (dragType == DragType.CharDirectInit) dragType = DragType.CharDirection;
					}
				}
				else if (dragType == DragType.Scroll)
				{
					lock(this)
					{
						// Applies the pointer delta, then carries and clamps exactly as floatMove
						// does, but without bouncing.
						offset.X += (int)((e.X - mouseDownPixel.X) * Constants.PANNING_SPEED_FACTOR);
						offset.Y += (int)((e.Y - mouseDownPixel.Y) * Constants.PANNING_SPEED_FACTOR);
						while (offset.X < 0)
						{
							offset.X += Constants.TILE_PIXELS_H;
							upperLeft.X --;
						}
						while (offset.Y < 0)
						{
							offset.Y += Constants.TILE_PIXELS_V;
							upperLeft.Y --;
						}
						while (offset.X >= Constants.TILE_PIXELS_H)
						{
							offset.X -= Constants.TILE_PIXELS_H;
							upperLeft.X ++;
						}
						while (offset.Y >= Constants.TILE_PIXELS_V)
						{
							offset.Y -= Constants.TILE_PIXELS_V;
							upperLeft.Y ++;
						}
					
						if (upperLeft.X < 0) 
						{
							upperLeft.X = 0;
							offset.X = 0;
						}
						else if (upperLeft.X + Constants.DISPLAYED_TILES_H > map.getLowerRight().X)
						{
							offset.X = Constants.TILE_PIXELS_H;
							upperLeft.X = map.getLowerRight().X - Constants.DISPLAYED_TILES_H;
						}
					
						if (upperLeft.Y < 0) 
						{
							upperLeft.Y = 0;
							offset.Y = 0;
						}
						else if (upperLeft.Y + Constants.DISPLAYED_TILES_V > map.getLowerRight().Y)
						{
							offset.Y = Constants.TILE_PIXELS_V;
							upperLeft.Y = map.getLowerRight().Y - Constants.DISPLAYED_TILES_V;
						}
					}
					prevMouseDown = mouseDownPixel.clone();
					mouseDownPixel = new Coordinate(e.X, e.Y);
					paintBoard();
				} 
				else if (dragType == DragType.CharDirection)
				{
					// On every move, the direction from the press point to the stylus is reported
					// as the unit's facing.
					masterGUI.charTurnedTo(mouseDownPixel.directionTo(new Coordinate(e.X, e.Y)));
				}
				else if (dragType == DragType.OnNextChars)
				{
					// Sliding outside the paint area clears the highlight; moving onto another bar
					// selects that bar's unit and scrolls to it if needed.
					if (!paintRectangle.Contains(e.X, e.Y)) 
					{
						activatedNextBar = -1;
					}
					else 
					{
						int i = (e.Y - 40) / (NEXT_BARS_HEIGHT + 1);
						if (i != activatedNextBar) 
						{
							activatedNextBar = (sbyte)i;
            						if (i<0 || i>=nextChars.Length)
            						{
            						    activatedNextBar = -1;
            						}
            						else
            						{
							        Coordinate nuSelected = nextChars[i].getPosition();
							        if (!isVisible(nuSelected)) centerTo(nuSelected);
                        				selectedCoordinate = nuSelected;
								masterGUI.setSelectedCoordinate(nuSelected);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Stops the paint loop and the animation registration, then waits 100 ms so the paint
		/// thread can see the flag before the control is disposed; the thread is not joined.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			painting = false;
			Animator.stopMyAnimation(this, 0);
			System.Threading.Thread.Sleep(100);
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Registered with Animator by start(), but does nothing per tick.
		/// </summary>
		void IAnimatable.update()
		{
		}
		
		/// <summary>
		/// Rebuilds the per-team lists of non-hidden CharakterObjectives for teams 0..3 from the
		/// current map.
		/// </summary>
		private void computeObjectiveChars()
		{
			for (byte team =0; team<4; team++)
			{
				objectiveChars[team].Clear();
				Objective[] allTeamObjectives = map.getAllObjectives(team);
				for (int i=0; i< allTeamObjectives.Length; i++) 
				{
					if (allTeamObjectives[i].isHidden()) continue; // hidden Objectives interessieren hier nicht.
					if (allTeamObjectives[i] is CharakterObjective)
					{
						objectiveChars[team].Add((CharakterObjective)allTeamObjectives[i]);
					}
				}
			}
		}
		
		/// <summary>
		/// Converts a control pixel to a map tile. Example: with 24-px tiles, offset.X 10 and pixel
		/// x 50, (50+10)/24 = 2 tiles right of upperLeft.X.
		/// </summary>
		private Coordinate pixel2Tile(int pixelX, int pixelY) 
		{
			return new Coordinate((pixelX + offset.X) / Constants.TILE_PIXELS_H + upperLeft.X, (pixelY + offset.Y) / Constants.TILE_PIXELS_V + upperLeft.Y);
		}
		
		private Coordinate pixel2Tile(Coordinate pixelCoord)
		{
			return new Coordinate((pixelCoord.X + offset.X) / Constants.TILE_PIXELS_H + upperLeft.X, (pixelCoord.Y + offset.Y) / Constants.TILE_PIXELS_V + upperLeft.Y);
		}
		
		/// <summary>
		/// Puts the coordinate near the middle of the view, clamped to the map. Example: with 11
		/// displayed columns, x=3 gives 3-5 = -2, which is clamped to 0. At the right or bottom
		/// edge the offset becomes a whole tile so the last column or row is fully shown. Any fling
		/// is cancelled.
		/// </summary>
		public void centerTo(Coordinate coord)
		{
			int ulX = coord.X;
			int ulY = coord.Y;
			int ofX = 0;
			int ofY = 0;
			ulX -= Constants.DISPLAYED_TILES_H / 2;
			ulY -= Constants.DISPLAYED_TILES_V / 2;
			if (ulX < 0) ulX = 0;
			if (ulX > map.getLowerRight().X - Constants.DISPLAYED_TILES_H) 
			{
				ulX = map.getLowerRight().X - Constants.DISPLAYED_TILES_H;
				ofX = Constants.TILE_PIXELS_H;
			}
			if (ulY < 0) ulY = 0;
			if (ulY > map.getLowerRight().Y - Constants.DISPLAYED_TILES_V)
			{
				ulY = map.getLowerRight().Y - Constants.DISPLAYED_TILES_V;
				ofY = Constants.TILE_PIXELS_V;
			}
			lock(this)
			{
				upperLeft.X = ulX;
				upperLeft.Y = ulY;
				movementVector = new Coordinate(0,0);
				offset = new Coordinate(ofX, ofY);
			}
		}

		/// <summary>
		/// Draws a frame only while the background loop is paused, so the loop and this call never
		/// both draw.
		/// </summary>
		public void paintImmediatly() 
		{
			if (paintPause) 
				paintBoard();
		}
		
		/// <summary>
		/// True when the tile lies in the half-open tile rectangle starting at upperLeft and
		/// spanning the displayed tile counts.
		/// </summary>
		private bool isVisible(Coordinate toTest) 
		{
			return toTest.X >= upperLeft.X && toTest.X < upperLeft.X + Constants.DISPLAYED_TILES_H 
				&& toTest.Y >= upperLeft.Y && toTest.Y < upperLeft.Y + Constants.DISPLAYED_TILES_V;
		}
		
		private bool onMenuButton(int pixelX, int pixelY) 
		{
			// Hits only opaque pixels of the button image, which is indexed row-major. Example: x
			// = SCREEN_PIXEL_H - Width + 3 and y = 2 read entry 3 + 2*Width.
			return pixelX > Constants.SCREEN_PIXEL_H - menuImage.Width && pixelY < menuImage.Height && !(menuImage.Image[(pixelX - Constants.SCREEN_PIXEL_H + menuImage.Width) + pixelY * menuImage.Width] == Constants.TRANSP_COLOR);
		}

		/// <summary>
		/// Windows Forms painting is left empty; the board is drawn only through GAPIwrap in
		/// paintBoard.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
		}
		
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			
		}

		/// <summary>
		/// Selects how drawGlows interprets glows and possibilities.
		/// </summary>
		private enum GlowState : byte
		{
			none = 0, glowMove = 1, glowMoveAndSeeRange = 2, glowSingleImage = 3, glowPath = 4
		}
		
		/// <summary>
		/// Selects which animation layer drawActionReporter adds; normal means none is running and
		/// input is accepted.
		/// </summary>
		private enum DisplayState : byte
		{
			normal = 0, showMovement = 1, showActionSourceGE = 2, showActionProjectile = 3, showActionTargetGE = 4,
			showDying = 5
		}

		/// <summary>
		/// Gesture chosen at press time or on the first move past DRAG_THRESHOLD; it is reset on
		/// release.
		/// </summary>
		private enum DragType : byte
		{
			None = 0, CharDirectInit = 1, CharDirection = 2, Scroll = 3, OnMenuButton = 4, OnNextChars = 5
		}
		
		/// <summary>
		/// One floating label (miss, no target, or damage, healing and effect name) anchored to a
		/// map tile, linked into the board's list. It registers itself with Animator on creation,
		/// counts down restCycles on each update, and reports Expired once the count reaches zero.
		/// </summary>
		private class ResultTagNode : IAnimatable
		{
			public static Rectangle paintRectangle = new Rectangle(0,0,240,240);
			/// <summary>
			/// Three shades per label kind, indexed by currentRise so that the text changes colour
			/// as it rises.
			/// </summary>
			private static GAPIcolor[] noTargetColors = {GAPIcolor.LightGray, GAPIcolor.Gray, GAPIcolor.DarkGray};
			private static GAPIcolor[] missedColors = {GAPIcolor.LightViolet, GAPIcolor.Violet, GAPIcolor.DarkViolet};
			private static GAPIcolor[] damageColors = {GAPIcolor.LightRed, GAPIcolor.Red, GAPIcolor.Brown};
			private static GAPIcolor[] healColors = {GAPIcolor.LightGreen, GAPIcolor.Green, GAPIcolor.DarkGreen};
			private static GAPIcolor[] teColors = {GAPIcolor.LightBlue, GAPIcolor.Blue, GAPIcolor.DarkBlue};
			
			private short restCycles = Constants.RESULT_DISPLAY_ROUNDS; 
			private Coordinate where;
			/// <summary>
			/// -1 means the line is not drawn; 0 and above are shown.
			/// </summary>
			private int damage = -1;
			private int heal = -1;
			private string teName = "";
			private Particulator criticalParticulator;
			private WhatToWrite writeTHIS = WhatToWrite.missed;
			public ResultTagNode next;
			
			public ResultTagNode (Coordinate missedHere)
			{
				writeTHIS = WhatToWrite.missed;
				where = missedHere;
				Animator.animateMe(this, 0, false);
			}
			
			public ResultTagNode(Coordinate here, bool noTarget)
			{
				writeTHIS = WhatToWrite.noTarget;
				where = here;
				Animator.animateMe(this, 0, false);
			}
			
			public ResultTagNode (Coordinate here, int damage, int heal, string teName, bool criticalHit)
			{
				if (criticalHit) writeTHIS = WhatToWrite.criticalHit;
				else writeTHIS = WhatToWrite.normalHit;
				where = here;
				this.damage = damage;
				this.heal = heal;
				this.teName = teName;
				Animator.animateMe(this, 0, false);
			}
			
			public void paintYourself(Coordinate storedUL, Coordinate storedOffset)
			{
				int ScreenX, ScreenY;
				// The critical-hit particles are created on the first paint, because their start
				// position depends on the viewport at that moment.
				if (writeTHIS == WhatToWrite.criticalHit && criticalParticulator == null) 
				{
					ScreenX = (where.X - storedUL.X) * Constants.TILE_PIXELS_H + Constants.TILE_PIXELS_H / 2 - interfaceFont.measureString("CRITICAL").Width / 2 - storedOffset.X;
					ScreenY = (where.Y - storedUL.Y) * Constants.TILE_PIXELS_V + Constants.TILE_PIXELS_V - interfaceFont.getHeight() / 2 - storedOffset.Y;
					criticalParticulator = new Particulator(interfaceFont, "CRITICAL", ScreenX, ScreenY, ParticleEffectType.random, (FPint)6);
					criticalParticulator.ClipRectangle = paintRectangle;
					criticalParticulator.WhitensOut = true;
				}
		
				// Goes from 0 to 2 while restCycles runs from RESULT_DISPLAY_ROUNDS down to 1; it
				// serves both as the rise in pixels and as the colour index. Example: with 30
				// rounds, 30 gives 0, 11 gives 19*3/30 = 1, and 1 gives 2.
				int currentRise = (Constants.RESULT_DISPLAY_ROUNDS - restCycles) * teColors.Length / Constants.RESULT_DISPLAY_ROUNDS;
				switch (writeTHIS)
				{
					case WhatToWrite.noTarget: 
						ScreenX = (where.X - storedUL.X) * Constants.TILE_PIXELS_H + Constants.TILE_PIXELS_H / 2 - interfaceFont.measureString("x").Width / 2 - storedOffset.X;
						ScreenY = (where.Y - storedUL.Y) * Constants.TILE_PIXELS_V + Constants.TILE_PIXELS_V / 2 - interfaceFont.getHeight() / 2 - storedOffset.Y;
						ScreenY-= currentRise;
						GAPIwrap.drawString("X", interfaceFont, noTargetColors[currentRise].Color, BlendFunctions.solid, ScreenX, ScreenY, paintRectangle);
						break;
					case WhatToWrite.missed:
						ScreenX = (where.X - storedUL.X) * Constants.TILE_PIXELS_H + Constants.TILE_PIXELS_H / 2 - interfaceFont.measureString("missed").Width / 2 - storedOffset.X;
						ScreenY = (where.Y - storedUL.Y) * Constants.TILE_PIXELS_V + Constants.TILE_PIXELS_V / 2 - interfaceFont.getHeight() / 2 - storedOffset.Y;
						ScreenY-= currentRise;
						GAPIwrap.drawString("missed", interfaceFont, missedColors[currentRise].Color, BlendFunctions.solid, ScreenX, ScreenY, paintRectangle);
						break;
					case WhatToWrite.normalHit:
					case WhatToWrite.criticalHit:
						if (damage >= 0) 
						{	
							ScreenX = (where.X - storedUL.X) * Constants.TILE_PIXELS_H + Constants.TILE_PIXELS_H / 2 - interfaceFont.measureString("" + damage).Width / 2 - storedOffset.X;
							// Damage sits one and a half lines above the tile centre, healing is
							// centred, and the effect name is one line below. A critical hit adds
							// a shifted red copy under the damage number.
							ScreenY = (where.Y - storedUL.Y) * Constants.TILE_PIXELS_V + Constants.TILE_PIXELS_V / 2 - 3 * interfaceFont.getHeight() / 2 - storedOffset.Y;
							ScreenY-= currentRise;
							if (writeTHIS == WhatToWrite.criticalHit)
							{
								GAPIwrap.drawString("" + damage, interfaceFont, GAPIcolor.DynRed.Color, BlendFunctions.solid, ScreenX+1, ScreenY-1, paintRectangle);
							}
							GAPIwrap.drawString("" + damage, interfaceFont, damageColors[currentRise].Color, BlendFunctions.solid, ScreenX, ScreenY, paintRectangle);
						}
						if (heal >= 0) 
						{
							ScreenX = (where.X - storedUL.X) * Constants.TILE_PIXELS_H + Constants.TILE_PIXELS_H / 2 - interfaceFont.measureString("" + heal).Width / 2 - storedOffset.X;
							ScreenY = (where.Y - storedUL.Y) * Constants.TILE_PIXELS_V + Constants.TILE_PIXELS_V / 2 - interfaceFont.getHeight() / 2 - storedOffset.Y;
							ScreenY-= currentRise;
							GAPIwrap.drawString("" + heal, interfaceFont, healColors[currentRise].Color, BlendFunctions.solid, ScreenX, ScreenY, paintRectangle);
						}
						if (!teName.Equals("")) 
						{
							ScreenX = (where.X - storedUL.X) * Constants.TILE_PIXELS_H + Constants.TILE_PIXELS_H / 2 - interfaceFont.measureString(teName).Width / 2 - storedOffset.X;
							ScreenY = (where.Y - storedUL.Y) * Constants.TILE_PIXELS_V + Constants.TILE_PIXELS_V / 2 + interfaceFont.getHeight() / 2 - storedOffset.Y;
							ScreenY-= currentRise;
							GAPIwrap.drawString(teName, interfaceFont, teColors[currentRise].Color, BlendFunctions.solid, ScreenX, ScreenY, paintRectangle);
						}
						if (criticalParticulator != null) GAPIwrap.drawParticulator(criticalParticulator);
						break;
				}
			}

			public void update() 
			{
				restCycles --;
				// The particles only start moving once CRITICAL_PARTICULATION_DELAY updates have
				// passed.
				if (criticalParticulator != null && restCycles < Constants.RESULT_DISPLAY_ROUNDS - Constants.CRITICAL_PARTICULATION_DELAY) criticalParticulator.update();
				if (restCycles <= 0) Animator.stopMyAnimation(this, 0);
			}
			
			public bool Expired 
			{
				get 
				{
					return restCycles <= 0;
				}
			}
			
			private enum WhatToWrite : byte {missed, noTarget, normalHit, criticalHit}
		}
	}
}
