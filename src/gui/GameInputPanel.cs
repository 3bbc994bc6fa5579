/*
 * Builds and runs the bottom control strip of the game screen, an 80-pixel band at screen y 240.
 * It holds the active unit panel, the move and action mode buttons, an end-turn button and a row
 * of tab buttons that choose one info box. The mode buttons tell masterGUI which input mode
 * applies. The tab handlers check a tab back on when it is clicked off and uncheck the others.
 * makeActiveBox then swaps the shown box and records it in activeInfoBox. Game code drives the
 * strip through setActiveCharakter, setSelectedCoord, updateMap and updateActiveChar, which read
 * map, playerTeam, selectedCoordinate and activeChar to decide which buttons are enabled and which
 * box is visible. As IRepaintable, the panel redraws parts of its background for child controls
 * that paint over it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PoRoBa.gapiControls;

namespace PoRoBa.gui
{
	public class GameInputPanel : GapiControl, IRepaintable
	{
		private MasterGUI masterGUI;

		private GAPIimage backGround;
		private Map map;
		/// <summary>
		/// The tile the info boxes describe; it is kept so updateMap and the map-event tab can read
		/// it again later.
		/// </summary>
		private Coordinate selectedCoordinate;

		/// <summary>
		/// Set only to a unit of playerTeam, otherwise null; setActiveCharakter keeps this rule.
		/// </summary>
		private Charakter activeChar;
		private byte playerTeam;

		private ActiveCharPanel activeCharPanel;
		private StateButton btnMove;
		private StateButton btnAct1;
		private StateButton btnAct2;
		private PictureButton btnEndTurn;
		private StateButton btnInfoTile;
		private InfoBoxTile tileBox;
		private StateButton btnInfoChar;
		private InfoBoxCharakter charBox;
		private StateButton btnMapEvent;
		private InfoBoxMapEvent mapEventBox;
		private StateButton btnInfoAction;
		private InfoBoxAction actionBox;
		private StateButton btnInfoHero;
		private InfoBoxHero heroBox;
		private StateButton btnMiniMap;
		private InfoBoxMiniMap miniMapBox;

		/// <summary>
		/// The one info box added to Controls by this class. It starts as tileBox and changes only
		/// in makeActiveBox.
		/// </summary>
		private GapiControl activeInfoBox;

		public GameInputPanel(MasterGUI masterGUI, GAPIimage backGround, Map map, byte playerTeam, BoardGUI boardGUI) : base()
		{
			this.masterGUI = masterGUI;
			this.backGround = backGround;
			this.map = map;
			this.playerTeam = playerTeam;

			// The panel spans the screen width below the first 240 rows. Children get Bounds
			// relative to it, so a child at relative y 0 sits at screen y 240.
			Bounds = new Rectangle(0, 240, Constants.SCREEN_PIXEL_H, 80);
			absoluteBounds = Bounds;
			
			activeCharPanel = new ActiveCharPanel(this);

			// StateButtons receive their screen rectangle in the constructor and then get Bounds
			// relative to the panel, which is 240 pixels lower. Move is at screen (210,240) and at
			// panel (210,0).
			btnMove = new StateButton(SkinLoader.getPic(enmSkinImage.btnMove),
				SkinLoader.getPic(enmSkinImage.btnMovePressed), new Rectangle(210, 240, 30, 20));
			btnMove.Bounds = new Rectangle(210, 0, 30, 20);
			btnMove.TextFont = SkinLoader.getFont(enmSkinFont.mediumFont);
			btnMove.Parent = this;
			btnMove.setText("move");
			btnMove.PressedChanged += btnMove_PressedChanged;
			btnAct1 = new StateButton(SkinLoader.getPic(enmSkinImage.btnAct1),
				SkinLoader.getPic(enmSkinImage.btnAct1Pressed), new Rectangle(210, 260, 30, 20));
			btnAct1.TextFont = SkinLoader.getFont(enmSkinFont.mediumFont);
			btnAct1.Bounds = new Rectangle(210, 20, 30, 20);
			btnAct1.Parent = this;
			btnAct1.setText("");
			// The action buttons show the action's projectile as an overlay image, which
			// setActiveCharakter sets; their text stays empty.
			btnAct1.UseOverlayImage = true;
			btnAct1.PressedChanged += btnAct1_PressedChanged;
			btnAct2 = new StateButton(SkinLoader.getPic(enmSkinImage.btnAct2),
				SkinLoader.getPic(enmSkinImage.btnAct2Pressed), new Rectangle(210, 280, 30, 20));
			btnAct2.Bounds = new Rectangle(210, 40, 30, 20);
			btnAct2.TextFont = SkinLoader.getFont(enmSkinFont.mediumFont);
			btnAct2.Parent = this;
			btnAct2.setText("");
			btnAct2.UseOverlayImage = true;
			btnAct2.PressedChanged += btnAct2_PressedChanged;
			// The end-turn button uses the PictureButton constructor with explicit screen bounds:
			// relative y 60 plus the panel's 240 gives 300. Its parent is this panel, so its
			// paintMe calls repaint for that area first.
			btnEndTurn = new PictureButton(SkinLoader.getPic(enmSkinImage.btnEndTurn),
				SkinLoader.getPic(enmSkinImage.btnEndTurnPressed), new Rectangle(210, 60, 30, 20), this,
				new Rectangle(210, 300, 30, 20));
			btnEndTurn.TextFont = SkinLoader.getFont(enmSkinFont.mediumFont);
			btnEndTurn.setText("DONE");
			btnEndTurn.TextBlendFunction = BlendFunctions.solid;
			btnEndTurn.TextColor = GAPIcolor.LightRed;
			btnEndTurn.PressedTextColor  = GAPIcolor.Yellow;
			btnEndTurn.Click += btnEndTurn_Click;

			// The six tab buttons share these two images and are spaced 24 pixels apart, 23 wide
			// plus a 1-pixel gap, from x 63 to x 183.
			GAPIimage unpressed = SkinLoader.getPic(enmSkinImage.btnMini);
			GAPIimage pressed = SkinLoader.getPic(enmSkinImage.btnMiniPressed);

			btnInfoTile = new StateButton(unpressed, pressed, new Rectangle(63, 240, 23, 12));
			btnInfoTile.Bounds = new Rectangle(63, 0, 23, 12);
			btnInfoTile.setText("t");
			btnInfoTile.UnpressedColor = SkinLoader.getColor(enmSkinColor.skinTextColor);
			btnInfoTile.Parent = this;
			btnInfoTile.PressedChanged += btnInfoTile_PressedChanged;
			btnInfoChar = new StateButton(unpressed, pressed, new Rectangle(87, 240, 23, 12));
			btnInfoChar.Bounds = new Rectangle(87, 0, 23, 12);
			btnInfoChar.setText("c");
			btnInfoChar.UnpressedColor = SkinLoader.getColor(enmSkinColor.skinTextColor);
			btnInfoChar.Parent = this;
			btnInfoChar.PressedChanged += btnInfoChar_PressedChanged;
			btnMapEvent = new StateButton(unpressed, pressed, new Rectangle(111, 240, 23, 12));
			btnMapEvent.Bounds = new Rectangle(111, 0, 23, 12);
			btnMapEvent.setText("me");
			btnMapEvent.UnpressedColor = SkinLoader.getColor(enmSkinColor.skinTextColor);
			btnMapEvent.Parent = this;
			btnMapEvent.PressedChanged += btnMapEvent_PressedChanged;
			btnInfoAction = new StateButton(unpressed, pressed, new Rectangle(135, 240, 23, 12));
			btnInfoAction.Bounds = new Rectangle(135, 0, 23, 12);
			btnInfoAction.setText("?");
			btnInfoAction.UnpressedColor = SkinLoader.getColor(enmSkinColor.skinTextColor);
			btnInfoAction.Parent = this;
			// The action tab starts disabled; showActionBox enables it.
			btnInfoAction.Enabled = false;
			btnInfoAction.PressedChanged += btnInfoAction_PressedChanged;
			btnMiniMap = new StateButton(unpressed, pressed, new Rectangle(159, 240, 23, 12));
			btnMiniMap.Bounds = new Rectangle(159, 0, 23, 12);
			btnMiniMap.setText("m");
			btnMiniMap.UnpressedColor = SkinLoader.getColor(enmSkinColor.skinTextColor);
			btnMiniMap.Parent = this;
			btnMiniMap.PressedChanged += btnMiniMap_PressedChanged;
			btnInfoHero = new StateButton(unpressed, pressed, new Rectangle(183, 240, 23, 12));
			btnInfoHero.Bounds = new Rectangle(183, 0, 23, 12);
			btnInfoHero.setText("h");
			btnInfoHero.UnpressedColor = SkinLoader.getColor(enmSkinColor.skinTextColor);
			btnInfoHero.Parent = this;
			// The hero tab is enabled only while the active unit is a Hero.
			btnInfoHero.Enabled = false;
			btnInfoHero.PressedChanged += btnInfoHero_PressedChanged;

			tileBox = new InfoBoxTile(this, map);
			charBox = new InfoBoxCharakter(this, map);
			actionBox = new InfoBoxAction(this);
			mapEventBox = new InfoBoxMapEvent(this);
			miniMapBox = new InfoBoxMiniMap(this, map, playerTeam, boardGUI);
			heroBox = new InfoBoxHero(this, map);

			// Tile info is the starting tab. Only tileBox is added here; the other boxes join
			// Controls through makeActiveBox.
			btnInfoTile.Checked = true;
			tileBox.Parent = this;
			activeInfoBox = tileBox;

			Parent = masterGUI;
		}

		protected override void paintMe()
		{
			// Draws the whole background at x 0 and at the panel's screen y.
			GAPIwrap.drawPic(backGround, 0, (ushort) absoluteBounds.Y);
		}

		public void setNewMap(Map newMap)
		{
			map = newMap;
			// Every box that reads the map gets the new one; actionBox and mapEventBox take no
			// map.
			tileBox.setNewMap(newMap);
			charBox.setNewMap(newMap);
			miniMapBox.setNewMap(newMap);
			heroBox.setNewMap(newMap);
		}

		public void setActiveCharakter(Charakter nuCharak)
		{
			// Only a unit of the player's own team becomes active. A null unit or an enemy clears
			// the selection, fills both info boxes with the (-1,-1) no-tile coordinate and
			// disables both action buttons.
			if (nuCharak != null && nuCharak.Team == playerTeam)
			{
				activeChar = nuCharak;
				tileBox.setInfo(nuCharak.getPosition());
				charBox.setInfo(nuCharak.getPosition());
				// Each action button shows the projectile of action 0 or 1 and is enabled only if
				// the unit can perform that action now.
				btnAct1.OverlayImage = activeChar.getAction(0).getProjectile();
				btnAct1.Enabled = activeChar.canPerformAction(0);
				btnAct2.OverlayImage = activeChar.getAction(1).getProjectile();
				btnAct2.Enabled = activeChar.canPerformAction(1);
				// The hero tab is repainted whenever a Hero is set. For other units it is
				// repainted only when its enabled state changes.
				if (nuCharak is Hero)
				{
					btnInfoHero.Enabled = true;
					btnInfoHero.paintToScreen();
				}
				else if (btnInfoHero.Enabled)
				{
					btnInfoHero.Enabled = false;
					btnInfoHero.paintToScreen();
				}
				// Moves the selection to the unit's tile, which also picks the tab to show.
				setSelectedCoord(nuCharak.getPosition());
			}
			else
			{
				activeChar = null;
				tileBox.setInfo(new Coordinate(-1, -1));
				charBox.setInfo(new Coordinate(-1, -1));
				btnAct1.setText("");
				btnAct1.Enabled = false;
				btnAct1.OverlayImage = null;
				btnAct2.setText("");
				btnAct2.Enabled = false;
				btnAct2.OverlayImage = null;
				if (btnInfoHero.Enabled)
				{
					btnInfoHero.Enabled = false;
					btnInfoHero.paintToScreen();
				}
			}
			// Both action buttons are repainted in either branch, and the unit panel then receives
			// the unit or null.
			btnAct1.paintToScreen();
			btnAct2.paintToScreen();
			activeCharPanel.setActiveCharakter(activeChar);
		}

		public void setActiveTeam(byte nuTeam)
		{
			// Nothing happens for the same team. Otherwise the minimap receives the new team
			// before playerTeam is stored, and it is redrawn now only if it is the visible box.
			if (playerTeam == nuTeam) return;
			miniMapBox.setPlayerTeam(nuTeam);
			if (activeInfoBox == miniMapBox)
			{
				miniMapBox.updateMap();
			}
			playerTeam = nuTeam;
		}

		public void setSelectedCoord(Coordinate toShow)
		{
			selectedCoordinate = toShow;

			// A tile the team has never visited shows nothing: both boxes get (-1,-1) and the view
			// falls back to the tile tab, which disables the unit tab if it was enabled.
			if (!map.getVisited(toShow, playerTeam))
			{
				tileBox.setInfo(new Coordinate(-1, -1));
				charBox.setInfo(new Coordinate(-1, -1));
				if (!btnInfoTile.Checked)
				{
					btnInfoTile.Checked = true;
					if (btnInfoChar.Enabled)
					{
						btnInfoChar.Enabled = false;
						btnInfoChar.Checked = false;
					}
					makeActiveBox(tileBox);
				}
				else
				{
					// The tile tab is already checked, so the box is only repainted to show the
					// cleared info.
					tileBox.paintToScreen();
				}
			}
			else
			{
				tileBox.setInfo(toShow);
				charBox.setInfo(toShow);
				// A unit is shown only if the team currently sees the tile; a visited but unseen
				// tile with a unit still opens the tile tab.
				if (map.getSeen(toShow, playerTeam) && map.getCharakterAt(toShow) != null)
				{
					btnInfoChar.Enabled = true;
					btnInfoChar.Checked = true;
					btnInfoTile.Checked = false;
					btnMiniMap.Checked = false;
					btnInfoHero.Checked = false;
					makeActiveBox(charBox);
				}
				else
				{
					btnInfoChar.Enabled = false;
					if (!btnInfoChar.Checked)
						btnInfoChar.paintToScreen();
					btnInfoTile.Checked = true;
					btnInfoChar.Checked = false;
					btnMiniMap.Checked = false;
					btnInfoHero.Checked = false;
					makeActiveBox(tileBox);
				}
				// The map-event tab is offered only for an event that is not hidden from the
				// player's team. It is unchecked when enabled, so the user must click it to open
				// it.
				if (map.getMapEvent(toShow) != null
					&& !map.getMapEvent(toShow).isHidden(playerTeam))
				{
					btnMapEvent.Checked = false;
					btnMapEvent.Enabled = true;
					btnMapEvent.paintToScreen();
				}
				else
				{
					btnMapEvent.Enabled = false;
					btnMapEvent.paintToScreen();
				}
			}
			// Every selection unchecks the minimap tab and disables and unchecks the action tab.
			btnMiniMap.Checked = false;
			btnInfoAction.Enabled = false;
			btnInfoAction.Checked = false;
		}

		public void updateMap()
		{
			// Reads the selected tile again after a map change, using the same visited rule as
			// setSelectedCoord.
			if (!map.getVisited(selectedCoordinate, playerTeam))
			{
				tileBox.setInfo(new Coordinate(-1, -1));
				charBox.setInfo(new Coordinate(-1, -1));
			}
			else
			{
				tileBox.setInfo(selectedCoordinate);
				charBox.setInfo(selectedCoordinate);
			}

			// Only state transitions are handled here; when the presence of a unit the team sees
			// matches the button state, just the active unit box is repainted. As in
			// setSelectedCoord, units in unseen tiles stay hidden.
			if ((map.getCharakterAt(selectedCoordinate) == null || !map.getSeen(selectedCoordinate, playerTeam)) && btnInfoChar.Enabled)
			{
				btnInfoChar.Enabled = false;
				if (!btnInfoChar.Checked)
					btnInfoChar.paintToScreen();
				btnInfoChar.Checked = false;
				if (activeInfoBox == charBox)
				{
					makeActiveBox(tileBox);
				}
			}
			else if (map.getCharakterAt(selectedCoordinate) != null && map.getSeen(selectedCoordinate, playerTeam) && !btnInfoChar.Enabled)
			{
				btnInfoTile.Checked = false;
				btnInfoChar.Enabled = true;
				btnInfoChar.Checked = true;
				btnInfoAction.Checked = false;
				btnInfoHero.Checked = false;
				makeActiveBox(charBox);
			}
			else if (activeInfoBox == charBox)
			{
				charBox.paintToScreen();
			}
			// The minimap is rebuilt here only while it is visible; its tab handler rebuilds it
			// when the tab is opened.
			if (activeInfoBox == miniMapBox)
			{
				miniMapBox.updateMap();
			}
		}

		public void updateActiveChar()
		{
			if (activeChar != null)
			{
				bool tempBool = activeChar.canPerformAction(0);
				// An action button is repainted only when its availability changes.
				if (btnAct1.Enabled != tempBool)
				{
					btnAct1.Enabled = tempBool;
					btnAct1.paintToScreen();
				}
				tempBool = activeChar.canPerformAction(1);
				if (btnAct2.Enabled != tempBool)
				{
					btnAct2.Enabled = tempBool;
					btnAct2.paintToScreen();
				}
				// If the checked mode's action is no longer possible, the button is unchecked and
				// the board leaves action input.
				if (btnAct1.Checked && !btnAct1.Enabled)
				{
					btnAct1.Checked = false;
					masterGUI.switchToNoInput();
				}
				if (btnAct2.Checked && !btnAct2.Enabled)
				{
					btnAct2.Checked = false;
					masterGUI.switchToNoInput();
				}
			
				// The unit box is refreshed only when it shows the active unit's own tile.
				if (activeInfoBox == charBox && activeChar.getPosition().equals(selectedCoordinate))
				{
					charBox.setInfo(selectedCoordinate);
					charBox.paintToScreen();
				}
			}
			// The unit panel's bars are updated even when activeChar is null.
			activeCharPanel.updateBars();
		}

		public void centerTo(Coordinate nuCenter)
		{
			// This method and the next three pass the call straight to masterGUI.
			masterGUI.centerTo(nuCenter);
		}

		public void useAbility(HeroAbility toExecute)
		{
			masterGUI.executeAbility(toExecute);
		}

		public void showCharakterDetailDialog(Charakter nuActiveCharakter)
		{
			masterGUI.showCharakterDialog(nuActiveCharakter);
		}

		public void showToolTip(string nuToolTip)
		{
			masterGUI.showToolTip(nuToolTip);
		}

		public void showActionBox(Action toShow)
		{
			// Opens the action tab: the other tabs are unchecked, the action tab is enabled and
			// checked, and actionBox shows the action.
			btnInfoTile.Checked = false;
			btnInfoChar.Checked = false;
			btnInfoAction.Enabled = true;
			btnInfoAction.Checked = true;
			btnMapEvent.Checked = false;
			btnMiniMap.Checked = false;
			btnInfoHero.Checked = false;
			actionBox.setInfo(toShow);
			makeActiveBox(actionBox);
		}

		public void repaint(Rectangle thisArea)
		{
			// Redraws only thisArea of the background placed at the panel's screen origin.
			// PictureButton.paintMe calls this with its screen bounds before it draws.
			GAPIwrap.drawPic(backGround, absoluteBounds.X, absoluteBounds.Y , false, thisArea);
		}

		public bool isStatic()
		{
			return true;
		}

		public GAPIimage getBackgroundFor(Rectangle rect)
		{
			// Converts a screen rectangle into background-image coordinates; for example, the
			// end-turn area (210,300,30,20) becomes (210,60,30,20).
			return backGround.getPartPic(new Rectangle(rect.X - absoluteBounds.X, rect.Y - absoluteBounds.Y, rect.Width, rect.Height));
		}

		private void btnMove_PressedChanged()
		{
			// Move, action 1 and action 2 form an exclusive mode group. Checking one unchecks the
			// other two before the mode switch, so the requested mode is the last call made here;
			// unchecking falls back to no input.
			if (btnMove.Checked)
			{
				btnAct1.Checked = false;
				btnAct2.Checked = false;
				masterGUI.switchToMoveInput();
			}
			else masterGUI.switchToNoInput();
		}

		private void btnAct1_PressedChanged()
		{
			if (btnAct1.Checked)
			{
				btnMove.Checked = false;
				btnAct2.Checked = false;
				masterGUI.switchToActionInput(0);
				// This reads an action of activeChar, so it relies on a unit being active;
				// setActiveCharakter disables both action buttons when it clears the unit.
				showActionBox(activeChar.getAction(0));
			}
			else masterGUI.switchToNoInput();
		}

		private void btnAct2_PressedChanged()
		{
			if (btnAct2.Checked)
			{
				btnMove.Checked = false;
				btnAct1.Checked = false;
				masterGUI.switchToActionInput(1);
				showActionBox(activeChar.getAction(1));
			}
			else masterGUI.switchToNoInput();
		}

		private void btnEndTurn_Click(object sender, EventArgs e)
		{
			// All mode buttons are released before masterGUI ends the turn.
			btnMove.Checked = false;
			btnAct1.Checked = false;
			btnAct2.Checked = false;
			masterGUI.endTurn();
		}

		private void btnInfoTile_PressedChanged()
		{
			// Clicking the checked tab again would leave no tab selected, so the handler checks it
			// back. Otherwise it unchecks the other tabs and shows its box.
			if (!btnInfoTile.Checked)
			{
				btnInfoTile.Checked = true;
			}
			else
			{
				btnInfoChar.Checked = false;
				// Switching to the tile, unit or minimap tab disables the action tab, so it comes
				// back only through showActionBox; the map-event and hero tabs only uncheck it.
				btnInfoAction.Enabled = false;
				btnInfoAction.Checked = false;
				btnMapEvent.Checked = false;
				btnMiniMap.Checked = false;
				btnInfoHero.Checked = false;
				makeActiveBox(tileBox);
			}
		}

		private void btnInfoChar_PressedChanged()
		{
			if (!btnInfoChar.Checked)
			{
				btnInfoChar.Checked = true;
			}
			else
			{
				btnInfoTile.Checked = false;
				btnInfoAction.Enabled = false;
				btnInfoAction.Checked = false;
				btnMapEvent.Checked = false;
				btnMiniMap.Checked = false;
				btnInfoHero.Checked = false;
				makeActiveBox(charBox);
			}
		}

		private void btnMiniMap_PressedChanged()
		{
			if (!btnMiniMap.Checked)
			{
				btnMiniMap.Checked = true;
			}
			else
			{
				btnInfoTile.Checked = false;
				btnInfoChar.Checked = false;
				btnMapEvent.Checked = false;
				btnInfoAction.Enabled = false;
				btnInfoAction.Checked = false;
				btnInfoHero.Checked = false;
				// The minimap is rebuilt before it is shown.
				miniMapBox.updateMap();
				makeActiveBox(miniMapBox);
			}
		}

		private void btnInfoAction_PressedChanged()
		{
			if (!btnInfoAction.Checked)
			{
				btnInfoAction.Checked = true;
			}
			else
			{
				btnInfoTile.Checked = false;
				btnInfoChar.Checked = false;
				btnMapEvent.Checked = false;
				btnMiniMap.Checked = false;
				btnInfoHero.Checked = false;
				makeActiveBox(actionBox);
			}
		}

		private void makeActiveBox(GapiControl nuActive)
		{
			// For the same box, the box is only repainted. Otherwise the old box leaves Controls
			// and the new one joins, so this class keeps a single info box as a child.
			if (activeInfoBox == nuActive)
			{
				activeInfoBox.paintToScreen();
			}
			else
			{
				Controls.Remove(activeInfoBox);
				Controls.Add(nuActive);
				activeInfoBox = nuActive;
				nuActive.paintToScreen();
			}
		}

		private void btnMapEvent_PressedChanged()
		{
			if (!btnMapEvent.Checked)
			{
				btnMapEvent.Checked = true;
			}
			else
			{
				btnInfoTile.Checked = false;
				btnInfoChar.Checked = false;
				btnInfoAction.Checked = false;
				btnMiniMap.Checked = false;
				btnInfoHero.Checked = false;
				// Reads the event at the selected tile again each time the tab is opened.
				mapEventBox.setInfo(map.getMapEvent(selectedCoordinate));
				makeActiveBox(mapEventBox);
			}
		}

		private void btnInfoHero_PressedChanged()
		{
			// Works like the other tabs with the branches in reverse order. It reads activeChar,
			// which is set whenever this tab is enabled, because the tab is enabled only for an
			// active Hero.
			if (btnInfoHero.Checked)
			{
				btnInfoTile.Checked = false;
				btnInfoChar.Checked = false;
				btnMapEvent.Checked = false;
				btnInfoAction.Checked = false;
				btnMiniMap.Checked = false;
				heroBox.setInfo(activeChar.getPosition());
				makeActiveBox(heroBox);
			}
			else
			{
				btnInfoHero.Checked = true;
			}
		}
	}
}
