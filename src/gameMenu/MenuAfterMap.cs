/*
 * Shows the end-of-map screen: per-team statistics from a MapReporter, a verdict text, and two
 * arrow buttons whose effect depends on whether the campaign's player team won. Clicking one of
 * four team tabs rebuilds the statistics for that team. Replaying and advancing both reopen the
 * campaign file, skip to the wanted map and hand the reader to a MenuLoadMap. Advancing first
 * grants the rewards of the fulfilled objectives, or shows the debriefing after the last map.
 */
using System;
using System.Windows.Forms;
using System.IO;
using PoRoBa.gapiControls;


namespace PoRoBa.gameMenu {
	public class MenuAfterMap:BackgroundPanel {
		protected PictureButton backButton;
		protected PictureButton goOnButton;
		protected GapiTextBox[] tabButtons;
		protected GapiTextBox results;
		protected BlendFunction unselected; 
		protected BlendFunction selected; 
		protected MapReporter reporter;
		protected bool won;

		public MenuAfterMap(PoRoBa parent,MapReporter reporter) {
			image = SkinLoader.getPic(enmSkinImage.menuBackGround);
			poroba = parent;
			Bounds = new System.Drawing.Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V);	
			this.reporter = reporter;
			// won sets both button texts and actions. After a win, back replays and forward goes
			// to the next map. After a loss, back goes to the main menu and forward replays.
			won = (reporter.winnerTeam == poroba.getCampaign().PlayerTeam);

			// backbutton
			backButton = new PictureButton(
				SkinLoader.getPic(enmSkinImage.menuArrowLeft),
				SkinLoader.getPic(enmSkinImage.menuArrowLeftPressed),
				new System.Drawing.Rectangle(0,280,35,35),
				this);
			backButton.setText("");
			if (won)
				backButton.setDescription("Play this map again");
			else
				backButton.setDescription("Go to main-menu");
			backButton.Click += new System.EventHandler(this.backButton_Click);

			// gooOn
			goOnButton = new PictureButton(
				SkinLoader.getPic(enmSkinImage.menuArrowRight),
				SkinLoader.getPic(enmSkinImage.menuArrowRightPressed),
				new System.Drawing.Rectangle(205,280,35,35),
				this);
			goOnButton.setText("");
			if (won)
				goOnButton.setDescription("OK, go on to next map");
			else	goOnButton.setDescription("Play this map again");
			goOnButton.Click += new System.EventHandler(this.goOnButton_Click);
	
			// setup tabButtons
			unselected=BlendFunctions.blend; 
			selected=BlendFunctions.solid; 
			tabButtons = new GapiTextBox[4];

			// Tab i stands for team i: its Tag carries i for the click handler, and its background
			// uses that team's colour, blended until selected.
			for (int i=0;i<4;i++) {
				tabButtons[i] = new GapiTextBox(new System.Drawing.Rectangle(10+i*55,10,55,20));
				tabButtons[i].Parent = this;
				tabButtons[i].setText("enemy "+i);
				tabButtons[i].TextFont = SkinLoader.getFont(enmSkinFont.menuFont);
				tabButtons[i].BorderColor = SkinLoader.getColor(enmSkinColor.menuBackColor);
				tabButtons[i].TextColor = GAPIcolor.White;
				tabButtons[i].TextBlendFunction = BlendFunctions.solid;
				tabButtons[i].BackColor = Constants.TEAM_COLORS[i];
				tabButtons[i].BackBlendFunction = unselected;
				tabButtons[i].Tag = i;
				tabButtons[i].Click += new System.EventHandler(this.MenuAfterMap_Click);
			}
			// Tab 0 is relabelled and starts selected.
			tabButtons[0].setText("you");
			tabButtons[0].HasBorder = true;
			tabButtons[0].TextBlendFunction = BlendFunctions.solid;
			tabButtons[0].BackBlendFunction = selected;
			tabButtons[0].Click += new System.EventHandler(this.MenuAfterMap_Click);
						
			results = new GapiTextBox (new System.Drawing.Rectangle(10,30,220,240)); 
			results.Parent = this;
			results.switchToDesign(GapiTextBox.Designs.skinStandard);
			results.DrawTextCentered = false;
			results.setText(makeResultText(poroba.getCampaign().PlayerTeam));
	
			// setup textfield

			descriptor = new GapiTextBox (new System.Drawing.Rectangle(40,280,160,35)); 
			descriptor.switchToDesign(GapiTextBox.Designs.skinStandard);
			descriptor.Parent = this;
			if (won) {
				descriptor.setText("Well done!");
			}else {
				descriptor.setText("Better luck next time!");
			}

			Controls.Add(backButton);
			Controls.Add(goOnButton);
			Controls.Add(descriptor);

		}
		private void backButton_Click (object sender,System.EventArgs e) {
			if (won) {
				playAgain();
			}else {
				poroba.setCurrentMenu(new MenuRunningMain(poroba,this));
			}
		}

		private void goOnButton_Click (object sender,System.EventArgs e) {
			if (won) {
				goToNextMap();
			}else {
				playAgain();
			}
		}
		private void MenuAfterMap_Click (object sender, System.EventArgs e) {
			// Tag was set to an int, so it unboxes straight to the team index.
			int index = (int)((GapiTextBox)sender).Tag; 
			for (int i=0; i<4; i++) {
				if (i==index)
					continue;
				tabButtons[i].HasBorder=false;
				tabButtons[i].BackBlendFunction=unselected;
			}
			tabButtons[index].HasBorder=true;
			tabButtons[index].BackBlendFunction=selected;

			// Only the results box and the tabs are repainted, not the whole panel.
			results.setText(makeResultText((byte)index));
			results.paintToScreen();
			for (int i=0;i<4;i++)
				tabButtons[i].paintToScreen();

		}
		/// <summary>
		/// team is used as the index into each per-team collection of the reporter.
		/// </summary>
		private string makeResultText(byte team) {
			string result = "";
			string hs,ms,ss;
			int hiddenCount;
			
			result +="turns:  "+reporter.executedMoves[team]+"\n";
			
			// just make it look nice...
			hs = ""+(reporter.playedTime/3600000);
			if (hs.Length<2)
				hs="0"+hs;
			ms = ""+(reporter.playedTime/60000)%60;
			if (ms.Length<2)
				ms="0"+ms;
			ss = ""+(reporter.playedTime/1000)%60;
			if (ss.Length<2)
				ss="0"+ss;

			result +="playTime:  "+hs+":"+ms+":"+ss+"\n";
			
			// revealedMap holds a fraction; the cast truncates, so 0.457 prints as 45 %.
			result +="explored map:  "+(int)(reporter.revealedMap[team]*100f)+" %\n";

			result +="\n";

			result +="executed actions:  "+reporter.executedActions[team]+"\n";
			result +="caused damage:  "+reporter.causedDamage[team]+"\n";
			result +="healed HPs:  "+reporter.healedHPs[team]+"\n";
			result +="unleashed hero-abilities:  "+reporter.executedAbilities[team]+"\n";
			result +="fullfilled goals:  "+reporter.fullFilledObjectives[team].Count+"\n";
			for (int i=0; i<reporter.fullFilledObjectives[team].Count; i++)
			result +="- "+((Objective)reporter.fullFilledObjectives[team][i]).getDescription()+"\n\n";
			result +="missed goals:  "+reporter.failedObjectives[team].Count+"\n";
			hiddenCount=0;
			// Hidden failed objectives are only counted, so their descriptions stay unrevealed.
			for (int i=0; i<reporter.failedObjectives[team].Count; i++) {
				if (((Objective)reporter.failedObjectives[team][i]).isHidden())
					hiddenCount++;
				else
					result +="- "+((Objective)reporter.failedObjectives[team][i]).getDescription()
						+"\n\n";		
				}
			if (hiddenCount>0)
				result +=hiddenCount+" hidden objectives missed\n";
			return result;
		}
		private void playAgain() {
			// Both outcomes call Invalidate so the panel repaints after the dialog closes; cancel
			// changes nothing else.
			ConfirmationDialog cf = new ConfirmationDialog("play again?","Are you sure, you want to play this map again?");
			if ( cf.ShowDialog() == DialogResult.OK) {
		
				Invalidate();

				// loadCampaign reads the file header, then ActiveMapNumber maps are skipped so the
				// reader stands at the current map. The open reader is passed to MenuLoadMap,
				// which loads from that position.
				BinaryReader input1 = 
					new BinaryReader( File.OpenRead(Loader.getCampaignsDirectory()+poroba.getCampaign().FileName+".cam") );
				Loader.loadCampaign(input1);
				for (int i=0;i<poroba.getCampaign().ActiveMapNumber;i++) {
					Loader.skipMap(input1);
				}
				MenuLoadMap loadMenu = new MenuLoadMap(poroba, input1);
				poroba.setCurrentMenu(loadMenu);
				loadMenu.startLoading();
			}else { 
				Invalidate();
			}
		}

		private void goToNextMap() {

			// The last map has number MapCount-1. Reaching it shows the debriefing, and the
			// rewards of this map are not granted.
			if (poroba.getCampaign().ActiveMapNumber >= poroba.getCampaign().MapCount-1) {
				poroba.setCurrentMenu(new MenuBriefing(poroba, poroba.getCampaign().getDeBriefing(),null,new MenuMain(poroba),false) );
				return;
			}


			
			System.Collections.ArrayList toGet;
			Reward spoil;
			// Each objective the player's team fulfilled adds its reward to the campaign: actions,
			// abilities, companions, items, ability slots for the selected hero, and enhancement,
			// promotion and talent-point counters.
			toGet=reporter.fullFilledObjectives[poroba.getCampaign().PlayerTeam];
			for (int i=0; i<toGet.Count; i++) {
				spoil = ((Objective)toGet[i]).getReward();
				poroba.getCampaign().addActions(spoil.NewActions);
				poroba.getCampaign().addAbilities(spoil.NewAbilities);
				poroba.getCampaign().addCompanions(spoil.NewCharakters);
				poroba.getCampaign().addItems(spoil.NewItems);
				poroba.getCampaign().SelectedHero.MaxAbilityNumber+=spoil.NewAbilitySlots;
				poroba.getCampaign().RestEnhancements += spoil.ItemEnhancements;
				poroba.getCampaign().RestPromotions += spoil.Promotions;
				poroba.getCampaign().RestTalentPoints += spoil.TalentPoints;
			}
			
			// load next map
			BinaryReader input2 = 
				new BinaryReader( File.OpenRead(Loader.getCampaignsDirectory()+poroba.getCampaign().FileName+".cam") );
			Loader.loadCampaign(input2);
			// The number is raised before skipping, so the reader ends at the next map. After map
			// 0 it becomes 1, and one map is skipped.
			poroba.getCampaign().ActiveMapNumber = (byte)(poroba.getCampaign().ActiveMapNumber+1);
			for (int i=0;i<poroba.getCampaign().ActiveMapNumber;i++) {
				Loader.skipMap(input2);
			}
			MenuLoadMap loadMenu2 = new MenuLoadMap(poroba, input2);
			poroba.setCurrentMenu(loadMenu2);
			loadMenu2.startLoading();
			
		}
	}
}
