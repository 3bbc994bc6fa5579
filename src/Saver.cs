/*
 * Writes two kinds of files: a plain-text config file built from the static Constants values, and
 * a binary save game for the campaign held in the shared static field. saveGame writes a header,
 * then campaign-wide data, and, only when a game is running, the full map state. Private helpers
 * each serialize one kind of object with BinaryWriter in a fixed field order, and they nest:
 * saveHero calls saveCharakter, saveAction calls saveTemporaryEffect, and saveHeroAbility calls
 * saveCharakter or saveAction. Apart from counts and string length prefixes, nothing marks where a
 * field starts, so a reader has to consume the fields in exactly this order and width.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace PoRoBa
{
	public class Saver
	{
		/// <summary>
		/// Shared by every save call and null until CampaignToSave is set; saveGame dereferences it
		/// inside its try block, so an unset campaign ends in the catch and returns false.
		/// </summary>
		private static Campaign daCampaign;
		public static Campaign CampaignToSave
		{
			get
			{
				return daCampaign;
			}
			set
			{
				daCampaign = value;
			}
		}
		/// <summary>
		///  saves the current config values
		/// </summary>
		public static void saveConstants()
		{
			// first delete the old steering file:
			if (File.Exists(Constants.CONSTANTS_FILE_NAME))
				File.Delete(Constants.CONSTANTS_FILE_NAME);

			// The whole text is built in memory first, so the file is only opened for one write
			// once every line is ready.
			System.Text.StringBuilder steering = new System.Text.StringBuilder();
			steering.Append("PoRoBa-Config FILE" + "\n");
			steering.Append("* This is the PoRoBa config-file." + "\n");
			steering.Append("* You may change this file manually - if you know what you are doing." + "\n");
			steering.Append("* If you messed it up, just delete the file and you new one with" + "\n");
			steering.Append("* default values will be created!" +"\n");
			steering.Append("*" + "\n");

			steering.Append("DIFFICULTY=" + Constants.DIFFICULTY_LEVEL + "\n");
			
			// Booleans are written as 1 or 0 rather than True or False.
			if (Constants.SHOW_INTRO)
				steering.Append("SHOW_INTRO=1" + "\n");
			else
				steering.Append("SHOW_INTRO=0" + "\n");

			if (Constants.FLOAT_PAN)
				steering.Append("USE_FLOATING=1" + "\n");
			else
				steering.Append("USE_FLOATING=0" + "\n");

			if (Constants.AUTO_QUIT_SAVE)
				steering.Append("AUTO_QUIT_SAVE=1" + "\n");
			else
				steering.Append("AUTO_QUIT_SAVE=0" + "\n");

			if (Constants.DRAW_TEAM_SHADOW)
				steering.Append("SHOW_TEAM_SHADOW=1" + "\n");
			else
				steering.Append("SHOW_TEAM_SHADOW=0" + "\n");

			if (Constants.MAKE_TRANSITIONS)
				steering.Append("MAKE_TRANSITIONS=1" + "\n");
			else
				steering.Append("MAKE_TRANSITIONS=0" + "\n");

			// Each array element gets its own key with the index appended, e.g. a three-entry
			// array yields ANIMATION_SPEED0 to ANIMATION_SPEED2; no count line is written, so the
			// number of lines alone reflects the array length.
			for (int i=0; i<Constants.ANIMATOR_SLEEPS.Length; i++)
				steering.Append("ANIMATION_SPEED" + i + "=" + Constants.ANIMATOR_SLEEPS[i] + "\n");
			for (int i=0; i<Constants.MOVEMENT_SPEEDS.Length; i++)
				steering.Append("MOVEMENT_SPEED" + i + "=" + Constants.MOVEMENT_SPEEDS[i] + "\n");
			for (int i=0; i<Constants.PROJECTLE_SPEEDS.Length; i++)
				steering.Append("PROJECTILE_SPEED" + i + "=" + Constants.PROJECTLE_SPEEDS[i] + "\n");
				
			// The currently chosen values follow the per-index tables.
			steering.Append("CHOSEN_ANIMATION_SPEED=" + Constants.ANIMATOR_SLEEP + "\n");
			steering.Append("CHOSEN_MOVEMENT_SPEED=" + Constants.MOVEMENT_SPEED + "\n");
			steering.Append("CHOSEN_PROJECTILE_SPEED=" + Constants.PROJECTILE_SPEED + "\n");
			steering.Append("RESULT_DISPLAY_ROUNDS=" + Constants.RESULT_DISPLAY_ROUNDS + "\n");

			// Any failure from here on is swallowed by the empty catch; because the old file was
			// already deleted above, a failed write leaves no config file and the caller gets no
			// signal.
			StreamWriter output = null;
			try
			{
				output = File.CreateText(Constants.CONSTANTS_FILE_NAME);
				output.Write(steering.ToString());
				output.Flush();
				output.Close();
			}
			catch
			{
			}
			finally
			{
				// Closes the writer on the failure path too; on success it was already closed in
				// the try, and closing a StreamWriter a second time is allowed.
				if (output != null)
					output.Close();
			}
		}

		/// <summary>
		/// saves all curretly important game data into a file
		/// </summary>
		/// <param name="fileName">the name of the to be created and written save file</param>
		/// <returns>true, if everything went fine, false otherwise</returns>
		public static bool saveGame(string fileName)
		{
			// EndsWith is case-sensitive, so "slot1" becomes "slot1.pos" while "slot1.POS" becomes
			// "slot1.POS.pos"; a null name throws here, outside the try, instead of returning
			// false.
			if (! fileName.EndsWith(".pos"))
				fileName += ".pos";
										  
			Stream stream = null;
         BinaryWriter writer = null;
			try
			{
				// FileMode.Create truncates an existing save with the same name, so the old
				// contents are lost as soon as this call succeeds.
				stream = File.Open(Loader.getGameRootDirectory() + "\\" + Constants.DIRECTORY_SAVES + "\\" + fileName, FileMode.Create);
				writer = new BinaryWriter(stream);

				// first we write general stuff, of which we don't scare if we loose track:

				// a header, in order to be sure we load in the right thing
				writer.Write("PoRoBa-SaveGame");
				// the version number
				writer.Write(Constants.VERSION_NUMBER);
				// a timestamp for the save, would'n be good to load the same save all the time
				writer.Write(DateTime.Now.Ticks);

				// the current playing time
				writer.Write(daCampaign.PlayTime); 

				// the name and FILE NAME of the current campaign
				writer.Write(daCampaign.Name);
				writer.Write(daCampaign.FileName);
         
				// the hero name
				writer.Write(daCampaign.SelectedHero.Name);   

				// the current active map's number
				writer.Write(daCampaign.ActiveMapNumber);

				// the campaign hero himself :)
				saveHero(daCampaign.SelectedHero, writer); 
				
				// permanent actions selected
				writer.Write((byte)daCampaign.PossibleActions.Length); 
				// Each count is cast to byte, keeping only the low 8 bits, so a length of 256
				// would be written as 0.
				for (int i=0; i < daCampaign.PossibleActions.Length; i++) {
					saveAction(daCampaign.PossibleActions[i], writer);
				}     

				// the companions the player might have
				writer.Write((byte)daCampaign.AllCompanions.Length);
				// Each companion record is followed directly by its RestPromotions value, which
				// saveCharakter does not cover.
				for (int i=0; i<daCampaign.AllCompanions.Length;i++) {
					saveCharakter(daCampaign.AllCompanions[i], writer);
					writer.Write (daCampaign.AllCompanions[i].RestPromotions);
				}

				// the campaign's hero abilities
				writer.Write((byte)daCampaign.PossibleAbilities.Length);
				for (int i=0; i<daCampaign.PossibleAbilities.Length; i++) {
					saveHeroAbility(daCampaign.PossibleAbilities[i], writer);
				} 

				// the campaign's items
				writer.Write((byte)daCampaign.PossibleItems.Length);
				for (int i=0; i<daCampaign.PossibleItems.Length; i++) {
					saveItem(daCampaign.PossibleItems[i], writer);
				}

				// write the cumulative character stuff		
				writer.Write((ushort)daCampaign.RestTalentPoints);
				writer.Write((ushort)daCampaign.RestPromotions);           
				writer.Write((ushort)daCampaign.RestEnhancements);
             
				// the currently running game
				if (daCampaign.RunningGame == null) {
					// there belongs no map to the current save, just write a "false"
					writer.Write(false);
				}
				else {
					// write (from now we have a map):
					writer.Write(true);

					// the active map
					Map map = daCampaign.ActiveMap; 

					// safe the stuff that has to be written in the very beginning:
					saveMapReporter(daCampaign.RunningGame.getMapReporter(), writer);

					// the world ticks
					writer.Write(daCampaign.RunningGame.WorldTicks);
				
					// the charakters still alive
					ArrayList charList = new ArrayList (20);                  
					// Characters and events are collected during the same scan, so they land in
					// the file in row-major order: Y outer, X inner.
					ArrayList events = new ArrayList(15);
					byte daFlags;
					for (int i=0; i<map.getLowerRight().Y; i++) {
						for (int j=0; j<map.getLowerRight().X; j++) {
							// One byte per cell, with bit n set when team n has visited it, e.g.
							// visited by teams 0 and 2 gives 0x05; the map size is not written, so
							// the number of cell bytes follows from the map itself.
							daFlags = 0x00;
							if (map.getVisited(j, i, 0))
								daFlags += 0x01;                
							if (map.getVisited(j, i, 1))
								daFlags += 0x02;                
							if (map.getVisited(j, i, 2))
								daFlags += 0x04;                
							if (map.getVisited(j, i, 3))
								daFlags += 0x08;
							
							// save the visited information
							writer.Write(daFlags);
							
							// remember that charakter for later saving
							if (map.getCharakterAt(j, i) != null)
								charList.Add(map.getCharakterAt(j, i)); 
							
							// rememner that mapevent for later saving
							if (map.getMapEvent(j, i) != null)
								events.Add(map.getMapEvent(j, i));
							
						} 
					}
					// Each character record starts with a flag telling whether it is a Hero, which
					// selects the hero or plain-character layout that follows.
					writer.Write((ushort)charList.Count);				
					for (int i=0; i<charList.Count; i++) {						
						writer.Write(charList[i] is Hero);   
						
						if (charList[i] is Hero) {
							saveHero((Hero)charList[i], writer);
							
							// also save the hero's ability recovery (is a bit more hero than character stuff)
							HeroAbility[] abilities = ((Hero)charList[i]).Abilities;
							// Recovery state follows in the same order in which saveHero just
							// wrote the abilities, with no extra count.
							for (int j=0; j<abilities.Length; j++) {
								writer.Write(abilities[j].RestRecovery);
                        writer.Write(abilities[j].WearOffTime);
							}
						}
						else {
							saveCharakter((Charakter)charList[i], writer);
						}
						
						// the rest - not included in the method above:
						Charakter cha = (Charakter)charList[i];               
						// the original team
						writer.Write(cha.OriginalTeam);
						// the position
						saveCoordinate(cha.getPosition(), writer);
						// the looking direction
						writer.Write((byte)cha.LookingTo);
						// and the temporary effects
						writer.Write(cha.RestLiveTime);             
						// Each effect record is followed by RoundsDone, so its elapsed time is
						// written next to its definition.
						writer.Write((byte)cha.getLinkedTempEffects().Count);
						for (int j=0; j<cha.getLinkedTempEffects().Count;j++){
							TemporaryEffect effex = (TemporaryEffect)cha.getLinkedTempEffects()[j];
							saveTemporaryEffect(effex, writer);
							// save how long the effect is already present:
							writer.Write(effex.RoundsDone);
						}
						// now the rest:
						writer.Write((ushort)cha.HP); 
						// Current HP, SP and AP are written here, while saveCharakter stores only
						// the base values.
						writer.Write((ushort)cha.SP);
						writer.Write((ushort)cha.ActionPoints);  						
						// and his ganglyon personality stuff												
						writer.Write((byte)cha.Ganglyon.Orders);
						saveCoordinate(cha.Ganglyon.PivotPosition, writer);
						writer.Write(cha.Ganglyon.RoamMaxRange);
						// Null waypoints are written as count 0, so null and an empty array look
						// the same in the file.
						if (cha.Ganglyon.WayPoints == null) {
							writer.Write((byte)0);
						}
						else {
							writer.Write((byte)cha.Ganglyon.WayPoints.Length);
							for (int j=0; j<cha.Ganglyon.WayPoints.Length; j++) {
								writer.Write (cha.Ganglyon.WayPoints[j]);
							}
						}
						saveCoordinate(cha.Ganglyon.WarningPosition, writer);
						writer.Write((byte)cha.Ganglyon.NextWayPointIndex);
					}
					
					// save event count
					writer.Write((ushort)events.Count);   
					// save the events              
					for (int i=0; i<events.Count; i++) {
						// These flags are the inverse of the cell flags: bit n is set when the
						// event is NOT hidden from team n, e.g. visible only to team 1 gives 0x02.
						saveCoordinate(((MapEvent)events[i]).Coord, writer);
						daFlags = 0x00;
						if (!((MapEvent)events[i]).isHidden(0))
							daFlags  += 0x01;
						if (!((MapEvent)events[i]).isHidden(1))
							daFlags += 0x02;
						if (!((MapEvent)events[i]).isHidden(2))
							daFlags += 0x04;
						if (!((MapEvent)events[i]).isHidden(3))
							daFlags += 0x08;
						writer.Write(daFlags);
						writer.Write(((MapEvent)events[i]).Activated);
						writer.Write(((MapEvent)events[i]).RestDelay);
						
						// A null SeenBefore list is written as count 0, the same as an empty one.
						if (((MapEvent)events[i]).SeenBefore == null)
							writer.Write((byte)0);
						else {                       
							writer.Write((byte)((MapEvent)events[i]).SeenBefore.Count);
							for (int j=0; j<((MapEvent)events[i]).SeenBefore.Count; j++) {								
								saveCoordinate((Coordinate)((MapEvent)events[i]).SeenBefore[j], writer);                     
							}
						}
					}
					
					// save map objectives:
					for (byte team = 0; team < 4; team ++) {
						// No objective count is written, so the number read back per team has to
						// match what the map itself provides.
						Objective[] obejectives = map.getAllObjectives(team);
						for (int i=0; i<obejectives.Length; i++) {
							writer.Write(obejectives[i].Accomplished);
							// Only an unaccomplished CharakterObjective stores extra data: the
							// current position of its target character.
							if (! obejectives[i].Accomplished &&
								obejectives[i] is CharakterObjective) {
								saveCoordinate(((CharakterObjective)obejectives[i]).Moriturus.getPosition(), writer);
							}
						}
					}			
				
					// the current charakter's position
					saveCoordinate(daCampaign.RunningGame.CurrentCharakter.getPosition(), writer); 
				} // end of "game is being saved"

			} 
			catch (Exception e)
			{
				// The error goes to the console only; the caller sees just false.
				Console.WriteLine(e.Message + " damn!");
				return false;
			}
			finally
			{
				// If File.Open failed, both references are still null and writer.Close throws; the
				// empty catch keeps this cleanup from raising a second exception. Closing the
				// BinaryWriter also closes the stream, and closing the stream again is harmless.
				try
				{
					writer.Close();
					stream.Close();
				}
				catch
				{
				}
			}

			// Reached only when the try block finished without an exception.
			return true;
		}

		/// <summary>
		/// Statistics are written per team in an interleaved pattern: all five values for team 0,
		/// then all five for team 1, and so on, rather than one array after another.
		/// </summary>
		private static void  saveMapReporter(MapReporter toSave, BinaryWriter writer)
		{
			writer.Write(toSave.playedTime);
			writer.Write((short)toSave.quickSafesLeft);
			for (int i=0; i<4; i++) {
				writer.Write(toSave.executedMoves[i]);
				writer.Write (toSave.executedActions[i]);
				writer.Write (toSave.executedAbilities[i]);
				writer.Write (toSave.causedDamage[i]);
				writer.Write (toSave.healedHPs[i]);
			}		
		}

		/// <summary>
		/// Stores the Original* base stats rather than the current ones; the live values of
		/// characters on the map are written separately by saveGame.
		/// </summary>
		private static void saveCharakter(Charakter toStore, BinaryWriter writer) 
		{					
			int i=0;
			writer.Write(toStore.Name);
			writer.Write(toStore.OriginalSeeRange);
			writer.Write (toStore.SeesThrough);
			writer.Write ((ushort)toStore.OriginalMaxHP);
			writer.Write ((ushort)toStore.OriginalTurnDelay);
			writer.Write ((ushort)toStore.OriginalMaxAP);
			writer.Write ((ushort)toStore.OriginalMaxSP);
			writer.Write ((ushort)toStore.OriginalEvasionPoints);
			writer.Write ((ushort)toStore.OriginalBasicArmor);
			for (i=0; i<4; i++)
			{
				// Four resistances are written, each narrowed to a byte.
				writer.Write ((byte)toStore.getAllResistencies() [i]);
			}
			writer.Write (toStore.OriginalHpRegRate);
			writer.Write (toStore.OriginalSpRegRate);
			// Exactly two actions, at indexes 0 and 1, are written.
			saveAction(toStore.getAction(0), writer);
			saveAction(toStore.getAction(1), writer);
         
			// the ganglyon
			saveGanglyon(toStore.Ganglyon, writer);

			// save the pictures:
			for (i=0; i<4; i++)
				writer.Write(toStore.getMapStandPix()[i].ExtractorIndex);
			// Pictures are stored only by their ExtractorIndex, not as image data, in groups of
			// four per kind.
			for (i=0; i<4; i++)
				writer.Write(toStore.getMovePix()[i].ExtractorIndex);
			for (i=0; i<4; i++)
				writer.Write(toStore.getGotHurtPix()[i].ExtractorIndex);
			writer.Write(toStore.getDetailPic().ExtractorIndex);
		}
      
		/// <summary>
		/// Writes the AI personality settings of a character.
		/// </summary>
		private static void saveGanglyon(Ganglyon toStore, BinaryWriter writer) 
		{
			writer.Write(toStore.Warnable);
			writer.Write(toStore.Warns);
			writer.Write (toStore.FleeBorder);
			writer.Write (toStore.MaxActionRange);
			// The float factors are scaled by 10 and truncated toward zero, keeping one decimal
			// place, e.g. 0.75 becomes 7.5, which is stored as 7.
			writer.Write ((ushort)(toStore.Egoism * 10f));
			writer.Write((ushort)(toStore.Comradeship * 10f));
			writer.Write((ushort)(toStore.Fierceness * 10f));
			writer.Write((ushort)(toStore.ObjectiveFactor * 10f));
		}

		/// <summary>
		/// Hero-only fields come first and the shared character record follows, so a reader must
		/// take this order; the detail picture index ends up in the file twice, once inside
		/// saveCharakter and once right after it.
		/// </summary>
		private static void saveHero(Hero toStore, BinaryWriter writer)
		{
			writer.Write(toStore.Name);
			writer.Write(toStore.Description);
			writer.Write((byte)toStore.MaxAbilityNumber);
			// Maximum talent levels are written in the order robustness, dexterity, concentrate,
			// power, and the current levels follow in the same order.
			writer.Write(toStore.getMaxTalentLevels(Hero.HeroTalent.robustness));
			writer.Write(toStore.getMaxTalentLevels(Hero.HeroTalent.dexterity));
			writer.Write(toStore.getMaxTalentLevels(Hero.HeroTalent.concentrate));
			writer.Write(toStore.getMaxTalentLevels(Hero.HeroTalent.power));
			writer.Write(toStore.getTalentLevels(Hero.HeroTalent.robustness));
			writer.Write(toStore.getTalentLevels(Hero.HeroTalent.dexterity));
			writer.Write(toStore.getTalentLevels(Hero.HeroTalent.concentrate));
			writer.Write(toStore.getTalentLevels(Hero.HeroTalent.power));         
			saveCharakter(toStore, writer);
			writer.Write(toStore.getDetailPic().ExtractorIndex);
			writer.Write((byte)toStore.Abilities.Length);
			int i=0;
			for (i=0; i < toStore.Abilities.Length; i++)
			{
				saveHeroAbility(toStore.Abilities[i], writer);
			}
			writer.Write((byte)toStore.Items.Length);
			for (i=0; i<toStore.Items.Length; i++)
			{
				saveItem(toStore.Items[i], writer);
			}
		}

		/// <summary>
		/// An item is written as its name, description, type byte and image index, followed by a
		/// byte count and then that many virtue records.
		/// </summary>
		private static void saveItem(HeroItem toStore, BinaryWriter writer) 
		{
			writer.Write(toStore.Name);
			writer.Write(toStore.Description);
			writer.Write((byte)toStore.Type);
			// the pix
			writer.Write(toStore.Image.ExtractorIndex);
			// the virtues
			writer.Write((byte)toStore.Virtues.Length);
			for (int i=0; i<toStore.Virtues.Length; i++)
			{
				saveItemVirtue(toStore.Virtues[i], writer);
			}
		}

		private static void saveItemVirtue(HeroItemVirtue toStore, BinaryWriter writer) 
		{
			writer.Write((byte)toStore.itemEffect);
			writer.Write(toStore.amount);
			writer.Write(toStore.enhancables);
		}

		/// <summary>
		/// Optional blocks are each preceded by a bool, so the reader knows whether their fields
		/// follow; the hit zone is written as a byte count plus relative coordinates.
		/// </summary>
		private static void saveAction(Action toStore, BinaryWriter writer)
		{         
			writer.Write(toStore.getName());
			writer.Write (toStore.getDescription());
			writer.Write((short)toStore.getApCost());
			writer.Write((short)toStore.getSpCost());
			writer.Write (toStore.getRange());
			writer.Write (toStore.getIgnoresCharakters());
			writer.Write(toStore.getIgnoresLandscape());
         
			Coordinate[] toSave = toStore.getRelativeHitZone();
			writer.Write((byte)toSave.Length);
			byte t = 0;
			for (; t<toSave.Length; t++) {
				saveCoordinate(toSave[t], writer);
			}
         
			writer.Write(toStore.getHitsEnemies());
			writer.Write (toStore.getHitsTeamMates());
			writer.Write ((short)toStore.getAttackPoints());
			writer.Write((short)toStore.getCriticalHitPossibility());
         
			// hit damages
			writer.Write(toStore.hasAttack());
			if (toStore.hasAttack()) {
				// Minimum and maximum damage are interleaved for each of the four entries.
				for (int i=0; i<4; i++)				{               
					writer.Write (toStore.getMinDamages()[i]);
					writer.Write (toStore.getMaxDamages()[i]);
				}
			}              

			// temp effect:
			writer.Write(toStore.hasTemporaryEffect());
			if (toStore.hasTemporaryEffect()) {
				writer.Write((byte)toStore.getTempEffectType());
				saveTemporaryEffect(toStore.getTempEffect(), writer);
			}

			// hp and sp healing
			bool healingPresent = toStore.hasHpHealing() || toStore.hasSpHealing();
			writer.Write(healingPresent);
			if (healingPresent) {
				writer.Write((short)toStore.getMinHpHeal());
				writer.Write((short)toStore.getMaxHpHeal());
				writer.Write((short)toStore.getMinSpHeal());
				writer.Write((short)toStore.getMaxSpHeal());
				writer.Write(toStore.getRemovesTempEffex());
			}
			// initiator gan effect
			writer.Write(toStore.getInitiatorGEffect().getEffect().ExtractorIndex);

			// target gan effect
			writer.Write(toStore.getTargetGEffect().showOnNonTargets());
			// The target effect is written as its two visibility flags followed by its effect
			// image index.
			writer.Write(toStore.getTargetGEffect().showOnNonAffected());
			writer.Write (toStore.getTargetGEffect().getEffect().ExtractorIndex);

			// the projectile
			writer.Write(toStore.getProjectile().ExtractorIndex);
		}

		/// <summary>
		/// A temporary effect is written field by field with no tag or count, so the reader must
		/// follow exactly this sequence.
		/// </summary>
		private static void saveTemporaryEffect(TemporaryEffect toStore, BinaryWriter writer)
		{
			writer.Write(toStore.Name);
			writer.Write(toStore.Description);
			writer.Write(toStore.Duration);
			writer.Write(toStore.HpRoundChange);
			writer.Write(toStore.SpRoundChange);
			writer.Write(toStore.ChangeTeam);
			writer.Write(toStore.ArmorChange);
			writer.Write(toStore.EvasionPointsChange);
			writer.Write (toStore.MaxHpChange);
			writer.Write (toStore.MaxSpChange);
			writer.Write (toStore.MaxApChange);
			writer.Write (toStore.SpeedChange);
			writer.Write (toStore.SeeRangeChange);
			writer.Write (toStore.HpRegChange);
			writer.Write (toStore.SpRegChange);
		}

		/// <summary>
		/// A tag byte selects the layout: 0 for far-seeing, 1 for summoning, 2 for everything else.
		/// FarSeeing is checked first, so an ability with both flags set is saved as far-seeing.
		/// </summary>
		private static void saveHeroAbility(HeroAbility toStore, BinaryWriter writer) 
		{         
			writer.Write(toStore.Name);
			writer.Write (toStore.Description);
			writer.Write (toStore.InitiatorEffect.ExtractorIndex);
			writer.Write (toStore.RecoveryTime);         
			if (toStore.FarSeeing) {
				writer.Write((byte)0);
				writer.Write(toStore.Range);
				writer.Write(toStore.Duration);
				writer.Write (toStore.SeeThrough);
			}
			else if (toStore.Summoning) { 
				writer.Write((byte)1);
				writer.Write(toStore.Duration);
				writer.Write(toStore.SummonedNumber);
				saveCharakter(toStore.SummonedCharakter, writer);
			}
			else {
				writer.Write((byte)2);
				writer.Write(toStore.Range);            
				saveAction(toStore.ActionToUnleash, writer);
			}
		}            

		/// <summary>
		/// Each axis is narrowed to short, so values outside -32768 to 32767 wrap.
		/// </summary>
		private static void saveCoordinate(Coordinate toStore, BinaryWriter writer) 
		{
			writer.Write((short)toStore.X);
			writer.Write ((short)toStore.Y);
		}
	}
}
