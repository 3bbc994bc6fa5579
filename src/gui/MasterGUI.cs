using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using PoRoBa.gapiControls;

namespace PoRoBa.gui {
	public class MasterGUI : Control {
		Game game;
		Map map;
		GameDialog menu;
		CharakterDetailDialog charDetailDialog;
		Logger logger;
		BoardGUI boardGUI;
		GameInputPanel inputPanel;

		bool finished = false;
		Coordinate lastClickedOn;
		byte requestedAction;
		/// <summary>
		/// Static so other GUI parts can read the active team and charakter through the static
		/// properties without holding this instance. Every MasterGUI shares them, and the last one
		/// to set them wins.
		/// </summary>
		static byte activeTeam;
		static Charakter activeChar;

		InteractionState state = InteractionState.nothing;

		public static byte ActiveTeam { get { return activeTeam; } }
		public static Charakter ActiveCharakter { get { return activeChar; } }

		/// <summary>
		/// Creates a new MasterGUI and adds it to the specified Parent.
		/// </summary>
		public MasterGUI(Control parent, Game game, Map map, byte playerTeam, Coordinate firstCenter) {
			// Fixed to the full 240x320 handheld screen, the same size the end screen draws into.
			this.Bounds = new Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V);
			this.Parent = parent;
			this.game = game;
			this.map = map;

			activeTeam = playerTeam;

			this.boardGUI = new BoardGUI(this, map, firstCenter);
			this.logger = new Logger(map);
			this.menu = new GameDialog(game, map, logger);
			this.charDetailDialog = new CharakterDetailDialog();
			this.inputPanel = new GameInputPanel(this, SkinLoader.getPic(enmSkinImage.Background), map, playerTeam, boardGUI);
			// The input panel is painted before the board starts running.
			this.inputPanel.paintToScreen();
			this.boardGUI.start();

			BringToFront();
		}


		#region actions called by the Game

		/// <summary>
		/// Sets the active charakter that must make it moves.
		/// </summary>
		public void setActiveCharakter(Charakter charakter) {
			MasterGUI.activeChar = charakter;
			this.boardGUI.setActiveChar(charakter);
			this.boardGUI.setNextCharakters(game.getNextCharakters(Constants.NEXT_CHARS_NUMBER, activeTeam));
			this.inputPanel.setActiveCharakter(charakter);
		}


		/// <summary>
		/// Sets the active team that must make it moves. Updates the input panel, so it
		/// becomes sure, no input from the input panel affects the wrong team.
		/// </summary>
		public void setActiveTeam(byte team) {
			// Skips the input panel update when the team has not changed.
			if (activeTeam == team) return;
			activeTeam = team;
			inputPanel.setActiveTeam(team);
		}


		/// <summary>
		/// Indicates the Charakter that has to move. Shows the board and the inputPanel and lets the user do his moves.
		/// This methode will not return until the user finished his moves.
		/// </summary>
		public void letMove(Charakter charakter) 
		{
			setActiveCharakter(charakter);
			finished = false;
			// Blocks the calling thread while still pumping Windows messages, so taps keep
			// arriving through clickedOnTile and the other handlers. The loop ends only when
			// finished becomes true: endTurn, endPainting, the menu quitting or quick-loading, or
			// the active charakter dying during a move or action. It spins without sleeping.
			while (!finished) {
				Application.DoEvents();
			}
		}


		/// <summary>
		/// Tells the MasterGUI abount special rounds at the beginning of each team-round.
		/// Used to show messages like "this round computer has double attacks"...
		/// </summary>
		public void showStartRound(StartRoundReporter startRoundReporter) {
			logger.addEntries(startRoundReporter);
			this.boardGUI.showStartRound(startRoundReporter);
		}


		/// <summary>
		/// Tells the MasterGUI about the visual effects of every 'touch'.
		/// </summary>
		public void showAction(ActionResultReporter reporter) 
		{
			logger.addEntries(reporter);
			this.boardGUI.showAction(reporter);
			inputPanel.updateMap();
			this.boardGUI.setNextCharakters(game.getNextCharakters(Constants.NEXT_CHARS_NUMBER, activeTeam));
		}


		/// <summary>
		/// Updates the AP-DP-Hint on the next-charakters-bar
		/// </summary>
		public void updateNextCharsBar() {
			this.boardGUI.setNextCharakters(game.getNextCharakters(Constants.NEXT_CHARS_NUMBER, activeTeam));
		}


		/// <summary>
		/// Tells the MasterGUI about the visual effects of a movement.
		/// </summary>
		public void showMovement(Charakter who, Coordinate to) 
		{
			// While a move is waiting for its second tap, the panel's charakter data is refreshed
			// so it matches the ongoing movement.
			if (state == InteractionState.moveConfirmation) inputPanel.updateActiveChar();
			// The movement is animated only when the active team sees both the start and the
			// target tile. Otherwise the move stays hidden from that team.
			if (map.getSeen(who.getPosition(), activeTeam) && map.getSeen(to, activeTeam))
			{
				boardGUI.showMovement(who, to);
			}
		}


		/// <summary>
		/// Inform the MasterGUI that a movement is over.
		/// </summary>
		public void moveFinished(Charakter who) 
		{
			inputPanel.updateMap();
			this.boardGUI.setNextCharakters(game.getNextCharakters(Constants.NEXT_CHARS_NUMBER, activeTeam));
		}


		/// <summary>
		/// Tells the MasterGUI that something dies --> the MasterGUI may inform the Logger about this and
		/// show an appropriate animation.
		/// </summary>
		public void showDying(Charakter whoDied) {
			logger.addEntries(whoDied);
			boardGUI.showDying(whoDied);
		}


		/// <summary>
		/// Notifies the MasterGUI that an Objective was finished.
		/// </summary>
		public void showObjectiveFinished(Objective finished) 
		{
			// The board is paused while a modal dialog is open and resumed afterwards. The panel
			// is then repainted because the dialog covered it.
			boardGUI.pause();
			ConfirmationDialog dialog = new ConfirmationDialog("objective finished", finished.getFinishedMassage(), ConfirmationDialog.ConfirmationDialogButtons.ok);
			dialog.switchToSkinDesign();
			dialog.ShowDialog();
			boardGUI.resume();
			inputPanel.invokePaintToScreen();
		}


		/// <summary>
		/// Tells the MasterGUI that a map is finished and the game is over now.
		/// </summary>
		public void showMapFinished(byte winningTeam) 
		{
			// Board painting stops first so it does not draw over the direct screen writes that
			// follow.
			boardGUI.stop();
			
			//fade the old screen to black
			for (int i=0; i<6; i++) {
				GAPIwrap.darkenScreen(1);
				Thread.Sleep(50);
				GAPIwrap.drawingDone();
			}

			// z-order of the new things is important, especially text-drawing is slow, so it has to be disjoint with other slow operations
			GAPIFont bigFont = SkinLoader.getFont(enmSkinFont.bigFont);
			Size s;
			if (winningTeam == activeTeam) {
				s = bigFont.measureString("YOU WON");
				// The darkened banner is the text height plus 10 pixels above and below, centred
				// vertically on the 320-pixel-high screen.
				GAPIwrap.fillRectangle(0, BlendFunctions.darker, 0, (ushort) ((Constants.SCREEN_PIXEL_V - (s.Height)) / 2 - 10), Constants.SCREEN_PIXEL_H, (ushort) (s.Height + 20));
				// The coloured text is drawn one pixel up and left of the reliefed text drawn
				// next, giving an offset edge.
				GAPIwrap.drawString("YOU WON", bigFont, GAPIcolor.Yellow.Color, BlendFunctions.solid, -1 + (Constants.SCREEN_PIXEL_H - s.Width) / 2, -1 + (Constants.SCREEN_PIXEL_V - s.Height) / 2, new Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V));
				GAPIwrap.drawStringReliefed("YOU WON", bigFont, (Constants.SCREEN_PIXEL_H - s.Width) / 2, (Constants.SCREEN_PIXEL_V - s.Height) / 2, new Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V));
			} else {
				s = bigFont.measureString("YOU LOST");
				GAPIwrap.fillRectangle(0, BlendFunctions.darker, 0, (ushort) ((Constants.SCREEN_PIXEL_V - (s.Height)) / 2 - 10), Constants.SCREEN_PIXEL_H, (ushort) (s.Height + 20));
				GAPIwrap.drawString("YOU LOST", bigFont, GAPIcolor.Red.Color, BlendFunctions.solid, -1 + (Constants.SCREEN_PIXEL_H - s.Width) / 2, -1 + (Constants.SCREEN_PIXEL_V - s.Height) / 2, new Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V));
				GAPIwrap.drawStringReliefed("YOU LOST", bigFont, (Constants.SCREEN_PIXEL_H - s.Width) / 2, (Constants.SCREEN_PIXEL_V - s.Height) / 2, new Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V));
			}
			GAPIwrap.drawingDone();
			// Keeps the result visible for two seconds before the final fade.
			Thread.Sleep(2000);
			GAPIwrap.fadeToBlack();
		}


		/// <summary>
		/// Unloops letMove. 
		/// </summary>
		public void endPainting() 
		{
			// Stops the board before releasing letMove.
			boardGUI.stop();
			finished = true;
		}


		/// <summary>
		/// Displays an error message.
		/// </summary>
		public void showERROR(string errorText) 
		{
			boardGUI.pause();
			ConfirmationDialog dialog = new ConfirmationDialog("ERROR", errorText, ConfirmationDialog.ConfirmationDialogButtons.ok);
			dialog.ShowDialog();
			boardGUI.resume();
			inputPanel.paintToScreen();
		}


		/// <summary>
		/// Called when the MasterGUI is in a non-active-state and a new map should be 
		/// handled. Eg. after Loading a Game when this thread sits in Game.turnCharakter
		/// </summary>
		public void setNewMap(Map newMap) 
		{
			this.map = newMap;
			boardGUI.setNewMap(newMap);
			inputPanel.setNewMap(newMap);
			logger.setNewMap(newMap);
			// After a map change no charakter is active until the game sets one.
			setActiveCharakter(null);
		}
		#endregion

		#region actions called by the GUI


		/// <summary>
		/// Indicates that some Coordinate was clicked on and the program should react to it.
		/// </summary>
		public void clickedOnTile(Coordinate clicked) 
		{
			//exit if tile is outside board
			if (!map.isValidCoordinate(clicked)) return;
			// do different things depending on the actual state
			switch (state) {
				// nothing shown --> show moveability and seeability of the clicked tile
				case InteractionState.nothing:
					inputPanel.setSelectedCoord(clicked);

					// Ranges are shown only for a charakter that the active team can see and that
					// is not the active one.
					if (map.getSeen(clicked, activeTeam) && map.getCharakterAt(clicked) != null && map.getCharakterAt(clicked) != activeChar) {
						boardGUI.unglow();
						boardGUI.glowMoveAndSeeRange(map.getCharakterAt(clicked).getPotentialLegalTargets(map), map.getCharakterAt(clicked).SeenCoords);
					} else {
						boardGUI.unglow();
					}
					break;

				case InteractionState.moveTargetSelection:
					// find the path to that tile and show it 
					if (activeChar.canMoveTo(clicked)) {
						lastClickedOn = clicked;
						state = InteractionState.moveConfirmation;
						// The path glow gets the AP the move would cost. With 10 ActionPoints and
						// 4 left at the target tile, it gets 6.
						boardGUI.glowPath(activeChar.getPathTo(clicked), activeChar.ActionPoints - activeChar.getRestAPat(clicked));
					}
					inputPanel.setSelectedCoord(clicked);
					break;

				// second click on the same tile means: really walk there
				case InteractionState.moveConfirmation:
					// Moves and actions need two taps on the same tile. The first tap only
					// previews the path or the hit area.
					if (clicked.equals(lastClickedOn)) {
						boardGUI.unglow();

						// recenter the map on the coordinate where the charakter will stand next
						Coordinate recenter = game.moveMe(activeChar, clicked);
						// moveMe returns a coordinate with a negative X when there is nothing to
						// recenter on.
						if (recenter.X >= 0) boardGUI.centerTo(recenter);

						boardGUI.glowMove(activeChar.getLegalTargets(map));
						// A move can kill the moving charakter, which ends letMove's wait.
						if (!activeChar.isLiving()) finished = true;
						inputPanel.updateActiveChar();
						state = InteractionState.moveTargetSelection;
					} else {
						state = InteractionState.moveTargetSelection;
						boardGUI.glowMove(activeChar.getLegalTargets(map));
						inputPanel.setSelectedCoord(clicked);
					}
					break;

				case InteractionState.actionTargetSelection:
					// show a red-glow of the area where the action will be performed
					if (activeChar.isValidActionTarget(map, clicked, requestedAction)) {
						lastClickedOn = clicked;
						state = InteractionState.actionConfirmation;
						boardGUI.glowTargetArea(activeChar.getAction(requestedAction).getHitCoords(map, activeChar.getPosition(), clicked));
					}
					inputPanel.setSelectedCoord(clicked);
					break;

				// second click on the same tile means: really perform the action
				case InteractionState.actionConfirmation:
					if (clicked.equals(lastClickedOn)) {
						game.executeAction(activeChar, clicked, activeChar.getAction(requestedAction));
						
						// but the charakter may have died (the action might have been harmful for him)
						if (!activeChar.isLiving()) finished = true;
						inputPanel.updateActiveChar();
						
						// the charakter may still be in the game --> show possible targets for the new action
						if (state == InteractionState.actionConfirmation) {
							state = InteractionState.actionTargetSelection;
							boardGUI.glowPossibleTargets(activeChar.getLegalTargets(map, requestedAction));
						}
					// click on a tile != the last clicked: return to target selection mode and interpret the click as the first click for selecting target
					} else {
						state = InteractionState.actionTargetSelection;
						boardGUI.glowPossibleTargets(activeChar.getLegalTargets(map, requestedAction));
						inputPanel.setSelectedCoord(clicked);
					}
					break;
			}
		}

		public void showMenu() 
		{
			this.boardGUI.pause();
			menu.ActiveTeam = activeTeam;
			menu.ShowDialog();
			GameDialog.GameDialogResult result = menu.MyDialogResult;
			if (result == GameDialog.GameDialogResult.OK) {
				this.boardGUI.resume();
				this.inputPanel.paintToScreen();
			} else if (result == GameDialog.GameDialogResult.QuitToMenu) {
				this.finished = true;
				// The autosave, when the options ask for it, is written before stopGame, while the
				// game state is still intact.
				if (Constants.AUTO_QUIT_SAVE)
					Saver.saveGame(Constants.AUTO_SAVE_FILE_NAME);
				this.game.stopGame();
			} else if (result == GameDialog.GameDialogResult.QuickLoaded) {
				game.quickLoad();
				// After a quick load the current charakter's wait is ended so the game can
				// continue from the loaded state.
				this.finished = true;				// this charakter's work is done
				this.boardGUI.resume();
				this.inputPanel.paintToScreen();
			}
		}




		/// <summary>
		/// Updates the position where the selection square is displayed (but doesn't trigger any actions)
		/// </summary>
		public void setSelectedCoordinate(Coordinate nuSelection) {
			inputPanel.setSelectedCoord(nuSelection);
		}
		public void charTurnedTo(Direction nuDirection) {
			game.turnCharakterTo(activeChar, nuDirection);
		}
		public void endTurn() {
			// Clears the glow and resets input so the next charakter starts with no pending
			// selection.
			boardGUI.unglow();
			state = InteractionState.nothing;
			finished = true;
		}
		public void executeAbility(HeroAbility toExecute) {
			// Throws InvalidCastException if the active charakter is not a Hero.
			game.executeHeroAbility((Hero) activeChar, toExecute);
		}
		public void showToolTip(string nuToolTip) {
			boardGUI.showToolTip(nuToolTip);
		}


		/// <summary>
		/// Displays a dialog with some special information about the specified charakter. 
		/// </summary>
		public void showCharakterDialog(Charakter forThisCharakter) {
			this.boardGUI.pause();
			this.charDetailDialog.prepareForDisplay(forThisCharakter, activeTeam);
			this.charDetailDialog.ShowDialog();
			this.boardGUI.resume();
			this.inputPanel.paintToScreen();
		}


		/// <summary>
		/// Switches to moving input --> shows the moveable tiles on the board.
		/// </summary>
		public void switchToMoveInput() {
			state = InteractionState.moveTargetSelection;
			boardGUI.glowMove(activeChar.getLegalTargets(map));
		}


		/// <summary>
		/// Tells the MasterGUI that no special input behavior should be done now.
		/// </summary>
		public void switchToNoInput() {
			state = InteractionState.nothing;
			boardGUI.unglow();
		}


		/// <summary>
		/// Switches to action input --> shows the actionable tiles on the board.
		/// </summary>
		public void switchToActionInput(byte actionNumber) {
			this.requestedAction = actionNumber;
			state = InteractionState.actionTargetSelection;
			boardGUI.glowPossibleTargets(activeChar.getLegalTargets(map, actionNumber));
		}
		#endregion


		/// <summary>
		/// Scrolls the map-display so the specified point is centered.
		/// </summary>
		public void centerTo(Coordinate nuCenter) {
			boardGUI.centerTo(nuCenter);
		}


		/// <summary>
		/// Selection states wait for the first tap on a target. Confirmation states wait for a
		/// second tap on the same tile.
		/// </summary>
		private enum InteractionState : byte {
			nothing,
			moveTargetSelection,
			moveConfirmation,
			actionTargetSelection,
			actionConfirmation
		}
	}
}
