namespace PoRoBa
{
	using System;
	using System.Drawing;
	using System.IO;
	using System.Collections;
	using System.Reflection;
	
	public class Loader
	{
		/// <summary>
		/// Loads the constants from CONSTANTS_FILE_NAME, if it exists.
		/// </summary>
		public static void loadConstants()
		{
			if (! File.Exists(Constants.CONSTANTS_FILE_NAME))
				return;
			StreamReader reader = null;
			try
			{
				reader = File.OpenText(Constants.CONSTANTS_FILE_NAME);
				// The first line must match this header exactly; otherwise the file is ignored and
				// all constants keep their defaults.
				if (! "PoRoBa-Config FILE".Equals(reader.ReadLine()))
				{
					return;
				}
				
				string buf;
				// Reading stops at the first empty line, so any settings after a blank line are
				// never applied.
				while ((buf = reader.ReadLine()) != null && buf.Length > 0)
				{
					// "*" is a comment line
					if (buf.StartsWith("*"))
						continue;
					
					// the "="
					if (buf.IndexOf("=") > 0)
					{
						string type = buf.Substring(0, buf.IndexOf("=")).Trim();
						string value = buf.Substring(buf.IndexOf("=") + 1).Trim();
						
						constantsLoadHelper(type, value);
					}
				}
			}
			catch (IOException)
			{
				// no problem, we just don't use the loaded constants
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
		}
		/// <summary>
		/// tries to read the given type and value of a constant
		/// </summary>
		/// <param name="type">the name of the constant</param>
		/// <param name="value">its new value, as a string</param>
		private static void constantsLoadHelper(string type, string value)
		{
			// A value that fails to parse, or a too-large index, leaves the previous value in
			// place because every exception is swallowed here.
			try
			{
				if (type.Equals("SHOW_INTRO", StringComparison.CurrentCultureIgnoreCase))
					Constants.SHOW_INTRO = (value != "0");
				else if (type.Equals("USE_FLOATING", StringComparison.CurrentCultureIgnoreCase))
					Constants.FLOAT_PAN = (value != "0");
				else if (type.Equals("SHOW_TEAM_SHADOW", StringComparison.CurrentCultureIgnoreCase))
					Constants.DRAW_TEAM_SHADOW = (value != "0");
				else if (type.Equals("AUTO_QUIT_SAVE", StringComparison.CurrentCultureIgnoreCase))
					Constants.AUTO_QUIT_SAVE = (value != "0");
				else if (type.Equals("MAKE_TRANSITIONS", StringComparison.CurrentCultureIgnoreCase))
					Constants.MAKE_TRANSITIONS = (value != "0");
				else if (type.Equals("DIFFICULTY", StringComparison.CurrentCultureIgnoreCase))
					Constants.DIFFICULTY_LEVEL = Byte.Parse(value);
				
				// This clamp is not part of the else-if chain above and runs for every key; any
				// ANIMATION, MOVEMENT, PROJECTILE or RESULT_DISPLAY_ROUNDS key is only reached
				// when the clamp does not fire, because those branches hang off this if.
				if (Constants.DIFFICULTY_LEVEL >= Constants.DIFFICULTY_ALLY_LEVEL_DELTAS.Length)
					Constants.DIFFICULTY_LEVEL = (byte) (Constants.DIFFICULTY_ALLY_LEVEL_DELTAS.Length - 1);
				
				else if (type.Equals("ANIMATION_SPEED0", StringComparison.CurrentCultureIgnoreCase))
					Constants.ANIMATOR_SLEEPS[0] = Int16.Parse(value);
				else if (type.Equals("ANIMATION_SPEED1", StringComparison.CurrentCultureIgnoreCase))
					Constants.ANIMATOR_SLEEPS[1] = Int16.Parse(value);
				else if (type.Equals("ANIMATION_SPEED2", StringComparison.CurrentCultureIgnoreCase))
					Constants.ANIMATOR_SLEEPS[2] = Int16.Parse(value);
				else if (type.Equals("ANIMATION_SPEED3", StringComparison.CurrentCultureIgnoreCase))
					Constants.ANIMATOR_SLEEPS[3] = Int16.Parse(value);
				else if (type.Equals("ANIMATION_SPEED4", StringComparison.CurrentCultureIgnoreCase))
					Constants.ANIMATOR_SLEEPS[4] = Int16.Parse(value);
				else if (type.Equals("CHOSEN_ANIMATION_SPEED", StringComparison.CurrentCultureIgnoreCase))
					Constants.ANIMATOR_SLEEP = Int16.Parse(value);
				
				else if (type.Equals("MOVEMENT_SPEED0", StringComparison.CurrentCultureIgnoreCase))
					Constants.MOVEMENT_SPEEDS[0] = UInt16.Parse(value);
				else if (type.Equals("MOVEMENT_SPEED1", StringComparison.CurrentCultureIgnoreCase))
					Constants.MOVEMENT_SPEEDS[1] = UInt16.Parse(value);
				else if (type.Equals("MOVEMENT_SPEED2", StringComparison.CurrentCultureIgnoreCase))
					Constants.MOVEMENT_SPEEDS[2] = UInt16.Parse(value);
				else if (type.Equals("MOVEMENT_SPEED3", StringComparison.CurrentCultureIgnoreCase))
					Constants.MOVEMENT_SPEEDS[3] = UInt16.Parse(value);
				else if (type.Equals("MOVEMENT_SPEED4", StringComparison.CurrentCultureIgnoreCase))
					Constants.MOVEMENT_SPEEDS[4] = UInt16.Parse(value);
				else if (type.Equals("CHOSEN_MOVEMENT_SPEED", StringComparison.CurrentCultureIgnoreCase))
					Constants.MOVEMENT_SPEED = UInt16.Parse(value);
				
				else if (type.Equals("PROJECTILE_SPEED0", StringComparison.CurrentCultureIgnoreCase))
					Constants.PROJECTLE_SPEEDS[0] = UInt16.Parse(value);
				else if (type.Equals("PROJECTILE_SPEED1", StringComparison.CurrentCultureIgnoreCase))
					Constants.PROJECTLE_SPEEDS[1] = UInt16.Parse(value);
				else if (type.Equals("PROJECTILE_SPEED2", StringComparison.CurrentCultureIgnoreCase))
					Constants.PROJECTLE_SPEEDS[2] = UInt16.Parse(value);
				else if (type.Equals("PROJECTILE_SPEED3", StringComparison.CurrentCultureIgnoreCase))
					Constants.PROJECTLE_SPEEDS[3] = UInt16.Parse(value);
				else if (type.Equals("PROJECTILE_SPEED4", StringComparison.CurrentCultureIgnoreCase))
					Constants.PROJECTLE_SPEEDS[4] = UInt16.Parse(value);
				else if (type.Equals("CHOSEN_PROJECTILE_SPEED", StringComparison.CurrentCultureIgnoreCase))
					Constants.PROJECTILE_SPEED = UInt16.Parse(value);
				
				else if (type.Equals("RESULT_DISPLAY_ROUNDS", StringComparison.CurrentCultureIgnoreCase))
					Constants.RESULT_DISPLAY_ROUNDS = Byte.Parse(value);
			}
			catch
			{
				// nothing to do in here, we'll use the old or default value
			}
		}
		/// <summary>
		/// returns the directory, where the game is installed.
		/// ends in "\"
		/// </summary>
		/// <returns></returns>
		public static string getGameRootDirectory()
		{
			Assembly exe = Assembly.GetExecutingAssembly();
			string pathName = exe.GetModules()[0].FullyQualifiedName;
			pathName = Path.GetDirectoryName(pathName);
			
			// GetDirectoryName can return a path without the trailing separator; adding it lets
			// callers simply append names.
			if (! pathName.EndsWith("\\"))
			{
				pathName += "\\";
			}
			return pathName;
		}
		/// <summary>
		/// returns the folder, where campaign information is placed
		/// </summary>
		/// <returns>ends with "\"</returns>
		public static string getCampaignsDirectory()
		{
			return getGameRootDirectory() + Constants.DIRECTORY_CAMPAIGN + "\\";
		}
		/// <summary>
		/// reads the teaser-informations that are already in the stream.
		/// The stream will not be read to its end!
		/// </summary>
		public static string[] getCampaignTeaser(BinaryReader reader)
		{
			string[] res = new string[2];
			try 
			{
				byte version = reader.ReadByte();
				if (version != Constants.VERSION_NUMBER)
					return null;
				
				res[0] = reader.ReadString(); // name
				res[1] = reader.ReadString(); // description
				
				return res;
			} 
			catch 
			{
				// if you can't read something, return null
				return null;
			}
		}
		
		/// <summary>
		/// reads a whole Campaign-Object from a given BinaryReader
		/// </summary>
		public static Campaign loadCampaign(BinaryReader reader)
		{
			try 
			{
				// if the if is false, this is a real exception, because getCampaignTeaser was already called
				byte version = reader.ReadByte();
				if (version != Constants.VERSION_NUMBER)
					throw new Exception("invalid version");
				
				string name = reader.ReadString();
				string description = reader.ReadString();
				
				// brief
				GAPIrichText briefing = loadRichText(reader, Constants.CAMP_BRIEF_WIDTH);
				GAPIrichText debriefing = loadRichText(reader, Constants.CAMP_BRIEF_WIDTH);
				
				// possible heroes
				Hero[] possibleHeroes = new Hero[reader.ReadByte()];
				byte i;
				for (i = 0; i < possibleHeroes.Length; i++)
				{
					possibleHeroes[i] = loadHero(reader);
				}
				
				// rest Actions
				Action[] actions = new Action[reader.ReadByte()];
				for (i = 0; i < actions.Length; i++)
					actions[i] = loadAction(reader);
				
				// companions
				Charakter[] companions = new Charakter[reader.ReadByte()];
				for (i = 0; i < companions.Length; i++)
				{
					companions[i] = loadCharakter(reader);
					// The relative level must be set before adjustToRelativeLevel, which uses it.
					companions[i].setRelativeLevel(reader.ReadSByte());
					companions[i].adjustToRelativeLevel();
					companions[i].RestPromotions = reader.ReadByte();
				}
				byte playerTeam = reader.ReadByte();
				byte restTalentPoints = reader.ReadByte();
				byte restEnhancements = reader.ReadByte();
				byte restPromotions = reader.ReadByte();
				
				// The team byte comes after heroes and companions in the file, so their team is
				// set in a second pass.
				for (i = 0; i < possibleHeroes.Length; i++)
				{
					possibleHeroes[i].setOriginalTeam(playerTeam);
				}
				for (i = 0; i < companions.Length; i++)
				{
					companions[i].setOriginalTeam(playerTeam);
				}
				
				// skin
				String skinName = "";
				if (reader.ReadBoolean())
				{
					skinName = reader.ReadString();
				}
				
				// gameplay constants
				Constants.GENERAL_LEVEL_GAIN 		= 1f + reader.ReadUInt16() / 100f;
				Constants.AP_LEVEL_GAIN 			= 1f + reader.ReadUInt16() / 100f;
				Constants.SP_LEVEL_GAIN 			= 1f + reader.ReadUInt16() / 100f;
				Constants.SEE_RANGE_LEVEL_GAIN 		= 1f + reader.ReadUInt16() / 100f;
				Constants.HERO_TALENT_GENERAL_LEVELS		= reader.ReadByte();
				Constants.HERO_TALENT_TALENT_LEVELS			= reader.ReadByte();
				// Unlike the level gains above, this is a plain fraction without the added 1: a
				// stored 50 gives 0.5.
				Constants.ENHANCEMENT_GAIN			= reader.ReadUInt16() / 100f;
				// Exactly four effect type names are always read, one per slot.
				for (i = 0; i < 4; i++)
					Constants.EFFECT_TYPE_NAMES[i]			= reader.ReadString();
				
				// number of maps
				byte mapsCount 				= reader.ReadByte();
				
				Campaign res =  new Campaign(name, description, briefing, debriefing,
                                                  possibleHeroes, actions, companions, 
				                                  playerTeam, 
				                                  mapsCount, skinName);
				res.RestTalentPoints = restTalentPoints;
				res.RestPromotions = restPromotions;
				res.RestEnhancements = restEnhancements;
				return res;
			}
			catch (Exception e)
			{
				System.Console.WriteLine("CampaignLoader: Bad things while loading happened: " + e.ToString());
				return null;
			}
		}
		/// <summary>
		/// reads a complete SaveGame from the Stream. This includes the rest of the Campaign
		/// </summary>
		public static Campaign loadSaveGame(BinaryReader reader)
		{
			// throw away the first informations, as we already have loaded them elsewhere
			reader.ReadString();
			reader.ReadByte();
			reader.ReadInt64();
			int playTime = reader.ReadInt32();
			reader.ReadString();
			string campaignFileName = reader.ReadString();
			Constants.HERO_NAME = reader.ReadString();
			byte currMap = reader.ReadByte();
			
			// now, load the campaign (only a plain file name inside the campaigns folder is accepted)
			if (campaignFileName.Length == 0 || Path.GetFileName(campaignFileName) != campaignFileName)
				throw new FileNotFoundException("invalid campaign file name", campaignFileName);
			// The campaign file is read from its start again, so loadCampaign must consume exactly
			// the header, leaving the stream at the first map.
			BinaryReader campReader = new BinaryReader(File.OpenRead(Loader.getCampaignsDirectory() + campaignFileName + ".cam"));
			Campaign res;
			int i;
			try
			{
				res = loadCampaign(campReader);
				res.ActiveMapNumber = currMap;
				res.PlayTime = playTime;
				
				// go to the right map-part
				// Each map in a campaign file is prefixed by its byte length, so maps before the
				// active one are skipped rather than parsed; currMap 2 skips two maps and loads the
				// third.
				for (i = 0; i < currMap; i++)
				    skipMap(campReader);
				// load the right part
				res.ActiveMap = loadMap(campReader);
			}
			finally
			{
				campReader.Close();
			}
			
			// now come the savegame-specific informations
			res.SelectedHero = loadHero(reader);
			byte howManyActions = reader.ReadByte();
			Action[] tmpActions = new Action[howManyActions];
			for (i = 0; i < howManyActions; i++)
			{
			    tmpActions[i] = loadAction(reader);
			}
			res.PossibleActions = tmpActions;
			byte howManyChars = reader.ReadByte();
			Charakter[] tmpChars = new Charakter[howManyChars];
			for (i = 0; i < howManyChars; i++)
			{
				tmpChars[i] = loadCharakter(reader);
				// In a save the companion's remaining promotions are an Int16, while the campaign
				// file stores a byte for the same field.
				tmpChars[i].RestPromotions = reader.ReadInt16();
			}
			res.AllCompanions = tmpChars;
			byte howManyAbilities = reader.ReadByte();
			HeroAbility[] tmpAbilities = new HeroAbility[howManyAbilities];
			for (i = 0; i < howManyAbilities; i++)
			{
			    tmpAbilities[i] = loadAbility(reader);
			}
			res.PossibleAbilities = tmpAbilities;
			byte howManyItems = reader.ReadByte();
			HeroItem[] tmpItems = new HeroItem[howManyItems];
			for (i = 0; i < howManyItems; i++)
			{
			    tmpItems[i] = loadItem(reader);
			}
			res.PossibleItems = tmpItems;
			// The hero's actions, abilities and items are entries of these lists, where the menus
			// look for them; the hero was read with copies of its own, so it takes the entries of
			// the same names.
			for (i = 0; i < 2; i++)
			    for (int j = 0; j < howManyActions; j++)
			        if (tmpActions[j].getName() == res.SelectedHero.getAction(i).getName())
			            res.SelectedHero.setAction(tmpActions[j], i);
			for (i = 0; i < res.SelectedHero.Abilities.Length; i++)
			    for (int j = 0; j < howManyAbilities; j++)
			        if (tmpAbilities[j].Name == res.SelectedHero.Abilities[i].Name)
			            res.SelectedHero.Abilities[i] = tmpAbilities[j];
			for (i = 0; i < res.SelectedHero.Items.Length; i++)
			    for (int j = 0; j < howManyItems; j++)
			        if (tmpItems[j].Name == res.SelectedHero.Items[i].Name)
			            res.SelectedHero.Items[i] = tmpItems[j];
			// These UInt16 values replace the byte-sized defaults set by loadCampaign.
			res.RestTalentPoints = reader.ReadUInt16();
			res.RestPromotions = reader.ReadUInt16();
			res.RestEnhancements = reader.ReadUInt16();
			
			// the game
			if (reader.ReadBoolean())
			{
			    // we ARE playing in the savegame
				// first the reporter
				MapReporter reporter = loadMapReporter(reader);
				
				// then the Fog
				uint worldTicks = reader.ReadUInt32();
				byte fogByte;
				int x, y;
				// The fog block has one byte per tile, row by row, sized by the map's lower-right
				// corner; bit n (0x01 to 0x08) marks the tile as visited by team n.
				for (y = 0; y < res.ActiveMap.getLowerRight().Y; y++)
				    for (x = 0; x < res.ActiveMap.getLowerRight().X; x++)
					{
						fogByte = reader.ReadByte();
						if ((fogByte & 0x01) != 0)
							res.ActiveMap.setVisited(x, y, 0);
						if ((fogByte & 0x02) != 0)
							res.ActiveMap.setVisited(x, y, 1);
						if ((fogByte & 0x04) != 0)
							res.ActiveMap.setVisited(x, y, 2);
						if ((fogByte & 0x08) != 0)
							res.ActiveMap.setVisited(x, y, 3);
						// Every tile's character reference is cleared here because loadMap already
						// placed the map's original characters; only the saved units read next are
						// put back.
						res.ActiveMap.setCharakter(x, y, null); // delete all references TO existing charakters 
				    }
				
				// to-be-placed charakters and their current state
				ushort howManyOpen = reader.ReadUInt16();
				Charakter toBec;
				for (i = 0; i < howManyOpen; i++)
				{
					// Charakters and Heroes are different in the rest HeroAbilities
					if (reader.ReadBoolean())
					{
						// Hero
						toBec = loadHero(reader);
						// Heroes store, per ability in order, the remaining recovery and the
						// wear-off time; the count comes from the loaded hero's ability array, not
						// from the stream.
						HeroAbility[] tmpAbs = ((Hero)toBec).Abilities;
						int ab;
						for (ab = 0; ab < tmpAbs.Length; ab++)
						{
						    tmpAbs[ab].RestRecovery = reader.ReadInt16();
						    tmpAbs[ab].WearOffTime = reader.ReadUInt32();
						}
					}
					else
					{
						// not a Hero
					    toBec = loadCharakter(reader);
					}
					toBec.setOriginalTeam(reader.ReadByte());
					toBec.place(res.ActiveMap, new Coordinate(reader.ReadInt16(), reader.ReadInt16()));
					toBec.LookingTo = (Direction) reader.ReadSByte();
					// tell the map he is there
					res.ActiveMap.setCharakter(toBec.getPosition(), toBec);
					// restore the state
					toBec.RestLiveTime = reader.ReadInt32();
					byte howManyEffects = reader.ReadByte();
					int k;
					for (k = 0; k < howManyEffects; k++)
					{
						TemporaryEffect toBeAdded = loadTemporaryEffect(reader);
						toBeAdded.LinkedTo = toBec;
						toBeAdded.RoundsDone = reader.ReadInt16();
						// Each effect is linked to its owner and given its progress before it is
						// added, so adding it can take the elapsed rounds into account.
						toBec.addTemporaryEffect(toBeAdded, res.ActiveMap);
					}
					toBec.HP = reader.ReadUInt16();
					toBec.SP = reader.ReadUInt16();
					toBec.ActionPoints = reader.ReadUInt16();
					
					// now the Ganglyon
					// Ganglyon.OrderType
					Ganglyon.OrderType ot = (Ganglyon.OrderType) reader.ReadByte();
					// Coordinate pivotPosition
					Coordinate pivotPosition = new Coordinate(
						reader.ReadInt16(),
						reader.ReadInt16());
					// roam range
					byte roamMaxRange = reader.ReadByte();
					// way
					byte[] way = new byte[reader.ReadByte()];
					int j;
					for (j = 0; j < way.Length; j++)
					{
					    way[j] = reader.ReadByte();
					}
					// Orders are given before the Ganglyon state, which sets the warning position
					// and way-point index afterwards and so overwrites what giveOrders set up.
					toBec.giveOrders(ot, pivotPosition, roamMaxRange, way);
					// Ganglyon-State
					toBec.Ganglyon.WarningPosition = new Coordinate(reader.ReadInt16(), reader.ReadInt16());
					toBec.Ganglyon.NextWayPointIndex = reader.ReadByte();
				}
				
				// now all remaining MapEvents (as we do not have to place charakters
				// anymore, we can use the map here)
				ArrayList reallyLeft = new ArrayList(res.ActiveMap.getAllMapEvents());
				MapEvent tmpME;
				ushort howManyLeft = reader.ReadUInt16();
				for (i = 0; i < howManyLeft; i++)
				{
					// coordinate
					tmpME = res.ActiveMap.getMapEvent(reader.ReadInt16(), reader.ReadInt16());
					// Order of restoration matters: characters are placed before events and
					// objectives, since objectives look characters up by map position.
					reallyLeft.Remove(tmpME); // this one is active and has to be removed
					// and the rest
					fogByte = reader.ReadByte();
					if ((fogByte & 0x01) != 0)
						tmpME.setUnHidden(0);
					if ((fogByte & 0x02) != 0)
						tmpME.setUnHidden(1);
					if ((fogByte & 0x04) != 0)
						tmpME.setUnHidden(2);
					if ((fogByte & 0x08) != 0)
						tmpME.setUnHidden(3);
					tmpME.Activated = reader.ReadBoolean();
					tmpME.RestDelay = reader.ReadInt16();
					Coordinate[] tmpCs = new Coordinate[reader.ReadByte()];
					int j;
					for (j = 0; j < tmpCs.Length; j++)
					{
						tmpCs[j] = new Coordinate(reader.ReadInt16(), reader.ReadInt16());
					}
					tmpME.SeenBefore = new ArrayList(tmpCs);
					// The fields an event shows to the unit standing on it are seen again, as when
					// it stepped on; stepping off takes them back.
					if (tmpCs.Length > 0)
						res.ActiveMap.setSeen(tmpME.SeenBefore, res.ActiveMap.getCharakterAt(tmpME.Coord).Team);
				}
				// delete the rest
				for (i = 0; i < reallyLeft.Count; i++)
				{
					res.ActiveMap.setMapEvent(((MapEvent)reallyLeft[i]).Coord, null);
				}
				
				// read the Objectives
				Objective[] o;
				byte side = 0;
				for (; side < 4; side++)
				{
				    o = res.ActiveMap.getAllObjectives(side);
					for (i = 0; i < o.Length; i++)
					{
					    o[i].Accomplished = reader.ReadBoolean();
						// if the objective is not to be accomplished, read the hints for this to-do...
						if (! o[i].Accomplished && o[i] is CharakterObjective)
						{
						    ((CharakterObjective)o[i]).Moriturus = res.ActiveMap.getCharakterAt(reader.ReadInt16(), reader.ReadInt16());
						}
						// Unfinished tile objectives rebuild their state from the restored map and
						// read nothing more from the stream.
						if (! o[i].Accomplished && o[i] is TileObjective)
						{
						    o[i].buildUp(res.ActiveMap);
						}
					}
				}
				
				// Only the player's team starts active; the other three sides get false.
				bool[] active = new bool[4];
				active[res.PlayerTeam] = true;
				res.RunningGame = new Game(res.ActiveMap, active);
				// The starting character is found by position, so this must come after all units
				// are placed.
				res.RunningGame.StartCharakter = res.ActiveMap.getCharakterAt(reader.ReadInt16(), reader.ReadInt16());
				res.RunningGame.WorldTicks = worldTicks;
				res.RunningGame.setMapReporter(reporter);
			}
			
			return res;
		}
		/// <summary>
		/// reads informations about a SaveGame
		/// </summary>
		public static SaveTeaser loadSaveGameTeaser(BinaryReader reader)
		{
			SaveTeaser res = new SaveTeaser();
			res.dateTicks = reader.ReadInt64();
			res.playTime = reader.ReadInt32();
			res.campaignName = reader.ReadString();
			res.campaignFileName = reader.ReadString();
			res.heroName = reader.ReadString();
			res.mapNumber = reader.ReadByte();
			
			return res;
		}
		/// <summary>
		/// reads the teaser of a save file, its fileName the bare file name; null when the file is
		/// no save: another header string or version byte, or too short for header and teaser
		/// </summary>
		public static SaveTeaser loadSaveGameTeaser(string path)
		{
			BinaryReader reader = new BinaryReader(File.OpenRead(path));
			try
			{
				// The version byte is only read if the header string matched.
				if (!reader.ReadString().Equals("PoRoBa-SaveGame") || reader.ReadByte() != Constants.VERSION_NUMBER)
					return null;
				SaveTeaser res = loadSaveGameTeaser(reader);
				res.fileName = Path.GetFileNameWithoutExtension(path);
				return res;
			}
			catch (Exception)
			{
				return null;
			}
			finally
			{
				reader.Close();
			}
		}
		/// <summary>
		/// skips the next map in the stream
		/// </summary>
		public static void skipMap(BinaryReader reader)
		{
			// The length prefix lets a map be passed over without parsing it.
			int length = reader.ReadInt32();
			reader.ReadBytes(length);
		}
		/// <summary>
		/// loads a MapReporter from a stream
		/// </summary>
		public static MapReporter loadMapReporter(BinaryReader reader)
		{
			MapReporter res = new MapReporter();
			
			int i;
			res.playedTime = reader.ReadInt32();
			res.quickSafesLeft = reader.ReadInt16();
			for (i = 0; i < 4; i++)
			{
				res.executedMoves[i] = reader.ReadInt32();
				res.executedActions[i] = reader.ReadInt32();
				res.executedAbilities[i] = reader.ReadInt32();
				res.causedDamage[i] = reader.ReadInt32();
				res.healedHPs[i] = reader.ReadInt32();
			}
			return res;
		}
		/// <summary>
		/// reads a map from a given Stream. Returns an object that is set.
		/// </summary>
		public static Map loadMap(BinaryReader reader)
		{
			// The length prefix is read and ignored here; the map body is parsed directly.
			reader.ReadUInt32(); // byte-size of the map...
			
			Map res = null;
			// this is not loaded by the map-constructor, so we have to do it by ourselves
			short ctsX, ctsY, numberOfTTs, numberOfCharakters;
			ushort numberOfDecos, numberOfMapEvents;
			string nameOfMap="";
			GAPIrichText briefing, debriefing;
			Objective[] team0Objectives = null, team1Objectives = null, team2Objectives = null, team3Objectives = null;
			TileType[] tileTypes = null;
			Tile[,] tiles = null;
			TemporaryEffect mapTempEffect = null;
			Charakter[] charakters = null;
			MapEvent[] mapEvents = null;
			// The way points always hold 256 entries, all read from the file.
			Coordinate[] respawnPoints = null, wayPoints = new Coordinate[256];
			
			try 
			{
				if (keepInformed != null)
				{
					keepInformed.receiveStatusReport(0f, "loading Briefing");
				}
				
				ctsX = reader.ReadInt16();
				ctsY = reader.ReadInt16();
				
				nameOfMap = reader.ReadString();
				briefing = loadRichText(reader, Constants.MAP_BRIEF_WIDTH);
				
				if (keepInformed != null)
				{
					keepInformed.receiveStatusReport(0.1f, "loading Debriefing");
				}
				debriefing = loadRichText(reader, Constants.MAP_BRIEF_WIDTH);
				
				// the Tiles
				if (keepInformed != null)
				{
					keepInformed.receiveStatusReport(0.2f, "loading TileTypes");
				}
				numberOfTTs = reader.ReadInt16();
				tileTypes = new TileType[numberOfTTs];
				short i, j;
				string ttName;
				short trespassCost, effectModifier, attackPointModifier;
				Color ttMapColor;
				byte howManyTransitions;
				TileType.Transition[] transitions;
				byte k;
				for (i = 0; i < numberOfTTs; i++)
				{
					ttName 				= reader.ReadString();
					trespassCost 		= reader.ReadInt16();
					effectModifier 		= reader.ReadInt16();
					attackPointModifier = reader.ReadInt16();
					ttMapColor 			= Color.FromArgb(reader.ReadInt32());
					howManyTransitions	= reader.ReadByte();
					transitions			= new TileType.Transition[howManyTransitions];
					for (k = 0 ; k < howManyTransitions; k++)
					{
						// the Transition
						transitions[k]			= loadTransition(reader);
					}
					tileTypes[i] = new TileType(ttName, trespassCost, effectModifier, attackPointModifier, ttMapColor, transitions);
				}
				// the Tiles themselves
				tiles = new Tile[ctsX, ctsY]; // stays [x, y]
				if (keepInformed != null)
				{
					keepInformed.receiveStatusReport(0.3f, "loading Tiles");
				}
				short 	ttID;
				GAPIimage tilePic, gObjectPic;
				GraphicObject gObject;
				for (j = 0; j < ctsY; j++)
				{
					for (i = 0; i < ctsX; i++)
					{
						// normal stuff
						ttID 			= reader.ReadInt16();
						tilePic 		= DataExtractor.getPic(reader.ReadUInt16());
						tilePic.Delay   = Constants.ANIMATION_DELAY_TILE;
						
						// the picture of the GraphicObject should always be correct,
						// even though it might still be null
						if (reader.ReadBoolean())
						{
							gObjectPic 		= DataExtractor.getPic(reader.ReadUInt16());
							gObjectPic.Delay = Constants.ANIMATION_DELAY_GRAPHIC_OBJECT;
							gObject 		= new GraphicObject(gObjectPic);
						}
						else
						{
							gObject 		= null;
						}
						// now save it
						tiles[i, j] = new Tile(ttID, tilePic, gObject);
					}
				}
				// create transition pics now
				if (Constants.MAKE_TRANSITIONS)
				{
					if (keepInformed != null)
					{
						keepInformed.receiveStatusReport(0.4f, "creating transitions");
					}
					// Transitions are built after all tiles exist, since each one depends on
					// neighbouring tiles.
					TransitionBuilder.buildTransitions(tiles, tileTypes, keepInformed);
				}
				// end Tiles
				
				// the MapProperties
				if (keepInformed != null)
				{
					keepInformed.receiveStatusReport(0.6f, "loading MapProperties");
				}
				team0Objectives				= loadObjectives(reader);
				team1Objectives				= loadObjectives(reader);
				team2Objectives				= loadObjectives(reader);
				team3Objectives				= loadObjectives(reader);
				respawnPoints				= new Coordinate[4];
				for (i = 0; i < 4; i++)
					respawnPoints[i] 			= new Coordinate(reader.ReadInt16(), reader.ReadInt16());
				byte[] 	optionalCharakterCounts 	= new byte[4];
				for (i = 0; i < 4; i++)
					optionalCharakterCounts[i] 	= reader.ReadByte(); // the heroes!
				for (i = 0; i < 256; i++)
					wayPoints[i] 				= new Coordinate(reader.ReadInt16(), reader.ReadInt16());
				enmActionTypes mapTempEffectType	= enmActionTypes.magic;
				if (reader.ReadBoolean())
				{
					// he has one
					mapTempEffect					= loadTemporaryEffect(reader);
					mapTempEffectType				= (enmActionTypes) reader.ReadByte();
				}
				
				// now we can create the Map
				res = new Map(nameOfMap, briefing, debriefing, tiles, tileTypes,  
				              respawnPoints, wayPoints, optionalCharakterCounts, mapTempEffect, 
				              mapTempEffectType, team0Objectives, team1Objectives, team2Objectives, team3Objectives);
				// A false flag means the map has no fog of war.
				if (!reader.ReadBoolean())
				{
					// delete the map's fog of war	
					res.disableFogOfWar();
				}
				
				// charakters
				if (keepInformed != null)
				{
					keepInformed.receiveStatusReport(0.7f, "loading Charakters");
				}
				numberOfCharakters = reader.ReadInt16();
				charakters = new Charakter[numberOfCharakters];
				for (i = 0; i < numberOfCharakters; i++)
				{
					// every character
					charakters[i] = loadCharakter(reader);
					charakters[i].setOriginalTeam(reader.ReadByte());
					// pack them into the map
					Coordinate respCoord = new Coordinate(reader.ReadInt16(), reader.ReadInt16());
					
					// Here the relative level is an Int16; campaign companions and reward friends
					// store it as an SByte.
					charakters[i].setRelativeLevel(reader.ReadInt16());
					
					Ganglyon.OrderType ot = (Ganglyon.OrderType) reader.ReadByte();
					Coordinate pivotPosition = new Coordinate(
						reader.ReadInt16(),
						reader.ReadInt16());
					byte roamMaxRange = reader.ReadByte();
					byte[] way = new byte[reader.ReadByte()];
					for (int jj = 0; jj < way.Length; jj++)
					{
					    way[jj] = reader.ReadByte();
					}
					charakters[i].giveOrders(ot, pivotPosition, roamMaxRange, way);
					
					res.setCharakter(respCoord, charakters[i]);
				}
				
				// map events
				if (keepInformed != null)
				{
					keepInformed.receiveStatusReport(0.8f, "loading MapEvents");
				}
				numberOfMapEvents = reader.ReadUInt16();
				mapEvents = new MapEvent[numberOfMapEvents];
				int n;
				for (n = 0; n < numberOfMapEvents; n++)
				{
				    mapEvents[n] = loadMapEvent(reader);
					res.setMapEvent(mapEvents[n].Coord, mapEvents[n]);
				}
				
				// additional decorations (not living)
				if (keepInformed != null)
				{
					keepInformed.receiveStatusReport(0.9f, "loading Decorations");
				}
				numberOfDecos = reader.ReadUInt16();
				for (n = 0; n < numberOfDecos; n++)
				{
				    DecoLiving toPlace = loadDecoLiving(reader);
					toPlace.place(res);
				    res.setDecoLiving(toPlace.Position, toPlace);
				}
				
				// at last: map-depending constants
				Constants.BACKSTAB_FACTOR			= reader.ReadUInt16() / 10f;
				Constants.SIDEATTACK_FACTOR			= reader.ReadUInt16() / 10f;
				Constants.CRITICAL_HIT_ARMOR_FACTOR	= reader.ReadUInt16() / 10f;
				Constants.CRITICAL_HIT_DAMAGE_FACTOR= reader.ReadUInt16() / 10f;
				
				System.GC.Collect();
			}
			catch (Exception e)
			{
				System.Console.WriteLine("Map: Bad things happened while loading");
				System.Console.WriteLine(e.Message);
			}
			System.GC.Collect();
			return res;
		}
		#region private helper-methods
		/// <summary>
		/// reads a single Hero
		/// </summary>
		/// <param name="reader"></param>
		/// <returns></returns>
		private static Hero loadHero(BinaryReader reader)
		{
			string name = reader.ReadString();
			string description = reader.ReadString();
			byte maxAbilityNumber = reader.ReadByte();
			sbyte roblLvs = reader.ReadSByte();
			sbyte dextLvs = reader.ReadSByte();
			sbyte concLvs = reader.ReadSByte();
			sbyte powerLvs = reader.ReadSByte();
			sbyte currRoblLvs = reader.ReadSByte();
			sbyte currDextLvs = reader.ReadSByte();
			sbyte currConcLvs = reader.ReadSByte();
			sbyte currPowerLvs = reader.ReadSByte();
			Charakter tmpC = loadCharakter(reader);
			GAPIimage picture = DataExtractor.getPic(reader.ReadUInt16());
			HeroAbility[] abilities = new HeroAbility[reader.ReadByte()];
			int i;
			for (i = 0; i < abilities.Length; i++)
			{
				abilities[i] = loadAbility(reader);
			}
			HeroItem[] items = new HeroItem[reader.ReadByte()];
			for (i = 0; i < items.Length; i++)
			{
				items[i] = loadItem(reader);
			}
			Hero res = new Hero(tmpC, name, description, picture, abilities, (sbyte) maxAbilityNumber, items);
			
			// The talents come in the order Saver.saveHero writes them: robustness, dexterity,
			// concentrate, power, first the maximum levels, then the current ones.
			res.setMaxTalentLevels(Hero.HeroTalent.robustness, roblLvs);
			res.setMaxTalentLevels(Hero.HeroTalent.dexterity, dextLvs);
			res.setMaxTalentLevels(Hero.HeroTalent.concentrate, concLvs);
			res.setMaxTalentLevels(Hero.HeroTalent.power, powerLvs);
			
			res.setTalentLevels(Hero.HeroTalent.robustness, currRoblLvs);
			res.setTalentLevels(Hero.HeroTalent.dexterity, currDextLvs);
			res.setTalentLevels(Hero.HeroTalent.concentrate, currConcLvs);
			res.setTalentLevels(Hero.HeroTalent.power, currPowerLvs);		
			
			return res;
		}
		/// <summary>
		/// reads a HeroAbility
		/// </summary>
		/// <param name="reader"></param>
		/// <returns></returns>
		private static HeroAbility loadAbility(BinaryReader reader)
		{
			string name = reader.ReadString();
			string info = reader.ReadString();
			GAPIimage pic = DataExtractor.getPic(reader.ReadUInt16());
			ushort maxRecover = reader.ReadUInt16();
			byte abType = reader.ReadByte();
			HeroAbility res;
			// The ability type selects the layout: 0 range, duration and a see-through flag; 1
			// duration, amount and a summoned character; any other value range and an action.
			if (abType == 0)
			{
				byte range = reader.ReadByte(); // this is always present
				ushort time = reader.ReadUInt16();
				bool seeThrough = reader.ReadBoolean();
				res = new HeroAbility(name, info, pic, maxRecover, range, time, seeThrough);
			}
			else if (abType == 1)
			{
				ushort time = reader.ReadUInt16();
				byte amount = reader.ReadByte();
				Charakter tmpC = loadCharakter(reader);
				res = new HeroAbility(name, info, pic, maxRecover, time, amount, tmpC);
			}
			else
			{
				byte range = reader.ReadByte();
				Action ac = loadAction(reader);
				res = new HeroAbility(name, info, pic, maxRecover, range, ac);
			}
			return res;
		}
		/// <summary>
		/// reads a HeroItem
		/// </summary>
		/// <param name="reader"></param>
		/// <returns></returns>
		private static HeroItem loadItem(BinaryReader reader)
		{
			string name = reader.ReadString();
			string description = reader.ReadString();
			HeroItemType hit = (HeroItemType) reader.ReadByte();
			GAPIimage pic = DataExtractor.getPic(reader.ReadUInt16());
			HeroItemVirtue[] virtues = new HeroItemVirtue[reader.ReadByte()];
			for (int i = 0; i < virtues.Length; i++)
			{
				virtues[i] = loadHeroItemVirtue(reader);
			}
			return new HeroItem(name, description, hit, pic, virtues);
		}
		private static HeroItemVirtue loadHeroItemVirtue(BinaryReader reader)
		{
			HeroItemVirtue res = new HeroItemVirtue();
			res.itemEffect = (ItemEffect) reader.ReadByte();
			res.amount = reader.ReadInt16();
			res.enhancables = reader.ReadByte();
			return res;
		}
		/// <summary>
		/// reads a TileType.Transition
		/// </summary>
		private static TileType.Transition loadTransition(BinaryReader reader)
		{
			string name = reader.ReadString();
			byte howManyGs = reader.ReadByte();
			byte[][,] gs = new byte[howManyGs][,];
			for (int i = 0; i < howManyGs; i++)
			{
				gs[i] = DataExtractor.getGradient(reader.ReadUInt16());
			}
			return new TileType.Transition(name, gs);
		}
		/// <summary>
		/// reads an Array of Objectives
		/// </summary>
		/// <param name="reader"></param>
		/// <returns></returns>
		private static Objective[] loadObjectives(BinaryReader reader)
		{
			byte type;
			string description, finishedMessage;
			Reward reward;
			bool sufficient, hidden;
			
			byte howMany = reader.ReadByte();
			Objective[] res = new Objective[howMany];
			for (int i = 0; i < howMany; i++)
			{
				type = reader.ReadByte();
				description = reader.ReadString();
				finishedMessage = reader.ReadString();
				reward = loadReward(reader);
				sufficient = reader.ReadBoolean();
				hidden = reader.ReadBoolean();
				
				// An unknown type byte reads no extra fields and leaves that array slot null.
				switch (type)
				{
				    case 0 :
				        res[i] = new CharakterObjective(description, finishedMessage, reward, new Coordinate(reader.ReadInt16(), reader.ReadInt16()), 
				                                        sufficient, hidden);
				        break;
				    case 1 :
				        res[i] = new KillTeamObjective(description, finishedMessage, reward, reader.ReadByte(),
				                                       sufficient, hidden);
				        break;
				    case 2 :
				        res[i] = new TileObjective(description, finishedMessage, reward, reader.ReadByte(), reader.ReadByte(),
				                                   sufficient, hidden);
				        break;
				    case 3 :
				        res[i] = new TimeObjective(description, finishedMessage, reward, reader.ReadInt32(),
				                                   sufficient, hidden);
				        break;
				}
			}
			return res;
		}
		/// <summary>
		/// reads a Charakter from a stream
		/// </summary>
		private static Charakter loadCharakter(BinaryReader reader)
		{
			// the values
			string name = reader.ReadString();			
			byte seeRange = reader.ReadByte();
			bool seesThrough = reader.ReadBoolean();
			ushort maxHP = reader.ReadUInt16();
			ushort turnDelay = reader.ReadUInt16();
			ushort maxAP = reader.ReadUInt16();
			ushort maxSP = reader.ReadUInt16();
			ushort evasionPoints = reader.ReadUInt16();
			ushort basicArmor = reader.ReadUInt16();
			Resistency[] resis = new Resistency[4];
			resis[0]   = (Resistency) reader.ReadByte();
			resis[1]   = (Resistency) reader.ReadByte();
			resis[2]   = (Resistency) reader.ReadByte();
			resis[3]   = (Resistency) reader.ReadByte();
			float hpRegRate = reader.ReadSingle();
			float spRegRate = reader.ReadSingle();
			Action action1 = loadAction(reader);
			Action action2 = loadAction(reader);
			Ganglyon g = loadGanglyon(reader);
			GAPIimage[] charaPicsE = new GAPIimage[4];
			int i;
			for (i = 0; i < 4; i++)
				charaPicsE[i]= DataExtractor.getPic(reader.ReadUInt16());
			GAPIimage[] charaPicsW = new GAPIimage[4];
			for (i = 0; i < 4; i++)
				charaPicsW[i] = DataExtractor.getPic(reader.ReadUInt16());
			GAPIimage[] charaPicsD = new GAPIimage[4];
			for (i = 0; i < 4; i++)
				charaPicsD[i] = DataExtractor.getPic(reader.ReadUInt16());
			GAPIimage detailPic = DataExtractor.getPic(reader.ReadUInt16());

			return new Charakter(name, seeRange, seesThrough, maxHP, 
				                  turnDelay, maxAP, maxSP, evasionPoints, basicArmor,
				                  resis, hpRegRate, spRegRate, action1, action2,
				                  charaPicsE, charaPicsW, charaPicsD, detailPic, 
				                  g);
		}
		/// <summary>
		/// reads a Ganglyon from a stream
		/// </summary>
		private static Ganglyon loadGanglyon(BinaryReader r)
		{
			// Arguments are evaluated left to right, which fixes the stream order: two booleans,
			// two bytes, then four tenths values (a stored 25 gives 2.5).
			return new Ganglyon(r.ReadBoolean(), r.ReadBoolean(), r.ReadByte(), r.ReadByte(), r.ReadUInt16() / 10f, r.ReadUInt16() / 10f, r.ReadUInt16() / 10f, r.ReadUInt16() / 10f);
		}
		/// <summary>
		/// reads a MapEvent from a stream
		/// </summary>
		private static MapEvent loadMapEvent(BinaryReader r)
		{
			// values everyone in all cases
			Coordinate coord;
			ushort startTime = 0;
			ushort pauseTix = 0;
			short relativeLevel = 0;
			byte range = 0;
			byte createForTeam = 3;
			
			int ia;
			uint timeTill = UInt32.MaxValue; // this means NEVER
			
			bool random = false;
			bool onceOnly 	= false,
				showForever 		= false;
			bool seeThru = false;
			object onThemExec = null;
			
			MapEvent res;
			byte type = 0;
			
			// STEP I: body
			
			string description = r.ReadString();
			bool hidden = r.ReadBoolean();
			GAPIimage pic = DataExtractor.getPic(r.ReadUInt16());
			
			// what and who
			if (r.ReadBoolean())
			{
				// --> overworld
				range = r.ReadByte();
				
				seeThru = r.ReadBoolean();
				
				showForever = r.ReadBoolean();
				
				// Type 0 is an overworld event, 1 an event between a start and end time, 2 an
				// event that lasts while its target stays alive.
				type        = 0;
			}
			else
			{
				if (r.ReadBoolean())
				{
					onThemExec = loadAction(r);
					range = r.ReadByte();
				}
				else
				{
					onThemExec = loadCharakter(r);
					createForTeam = r.ReadByte();
				}
				
				relativeLevel	= r.ReadInt16();
				pauseTix	= r.ReadUInt16();
				random = r.ReadBoolean();
				
				// handle the condition
				if (r.ReadBoolean())
				{
					// --> stay alive
					onceOnly = r.ReadBoolean();
					type = 2;
				}
				else
				{
					startTime  = r.ReadUInt16();
				    ia = r.ReadInt32();
					// A time of zero or less means the event has no limit, stored as
					// Int32.MaxValue.
					if (ia < 1)
						timeTill = (uint) Int32.MaxValue;
					else
						timeTill = (uint) ia;
					type = 1;
				}
			}
			
			// the position
			coord = new Coordinate(r.ReadInt16(), r.ReadInt16());
			
			switch (type)
			{	
				// a standard World-MapEvent
				case 0:
					res = new MapEvent(coord, description, pic, hidden, seeThru, showForever, range);
					break;
					
				// impact-only MapEvent
				case 2:
					res = new MapEvent(coord, description, pic, hidden, pauseTix, random, 
						                     onceOnly, onThemExec, range, createForTeam, relativeLevel);
					break;
					
				// the combination
				case 1:
					res = new MapEvent(coord, description, pic, hidden, 
						startTime, timeTill, pauseTix, random, 
						onThemExec, range, createForTeam, relativeLevel);
					break;
				
				// Unreachable with the types set above, but leaves a default event in place.
				default :
					res = new MapEvent();
					break;
			}
			return res;
		}
		/// <summary>
		/// reads a non-Action-using decoration from a stream.
		/// </summary>
		private static DecoLiving loadDecoLiving(BinaryReader r)
		{
			GAPIimage[] standardPs = new GAPIimage[4];
			GAPIimage[] doubleTilePs = new GAPIimage[4];
			standardPs[0] = DataExtractor.getPic(r.ReadUInt16());
			standardPs[1] = DataExtractor.getPic(r.ReadUInt16());
			standardPs[2] = DataExtractor.getPic(r.ReadUInt16());
			standardPs[3] = DataExtractor.getPic(r.ReadUInt16());
			doubleTilePs[0] = DataExtractor.getPic(r.ReadUInt16());
			doubleTilePs[1] = DataExtractor.getPic(r.ReadUInt16());
			doubleTilePs[2] = DataExtractor.getPic(r.ReadUInt16());
			doubleTilePs[3] = DataExtractor.getPic(r.ReadUInt16());
			Coordinate posi = new Coordinate(r.ReadInt16(), r.ReadInt16());
			return new DecoLiving(posi, standardPs, doubleTilePs);
		}
		/// <summary>
		/// reads an Action from a stream
		/// </summary>
		/// <param name="r"></param>
		/// <returns></returns>
		private static Action loadAction(BinaryReader r)
		{
			// basics
			string name = r.ReadString();
			string desc = r.ReadString();
			short apCost = r.ReadInt16();
			short spCost = r.ReadInt16();
			byte range = r.ReadByte();
			bool ignoresCharakters = r.ReadBoolean();
			bool ignoresLandscape = r.ReadBoolean();

			// relative Area
			byte amountOfRelAreas = r.ReadByte();
			Coordinate[] relativeHitZone = new Coordinate[amountOfRelAreas];
			byte i;
			for (i = 0; i < amountOfRelAreas; i++)
				relativeHitZone[i] = new Coordinate(r.ReadInt16(), r.ReadInt16());

			// who is hit
			bool hitsEnemies 		= r.ReadBoolean();
			bool hitsTeamMates 		= r.ReadBoolean();
			// attack points and critical hit chance
			short attackPoints 		= r.ReadInt16();
			short criticalHitPossibility 		= r.ReadInt16();
			// as the actions are created here, those are no temporary actions!
			Action res = new Action(name, desc, (ushort) apCost, (ushort) spCost, range, ignoresCharakters, ignoresLandscape, relativeHitZone, 
			                        hitsEnemies, hitsTeamMates, (ushort) attackPoints, (ushort) criticalHitPossibility);
			
			// the attacks
			if (r.ReadBoolean())
			{
				// yes, there IS an attack!
				ushort[] mins = new ushort[4],
					maxs = new ushort[4];
				for (i = 0; i < 4; i++)
				{
					mins[i] = r.ReadUInt16();
					maxs[i] = r.ReadUInt16();
				}
				res.setAttack(mins, maxs);
			}
			// the secondary effect
			if (r.ReadBoolean())
			{
				byte type2 = r.ReadByte();
				TemporaryEffect tmpe2 = loadTemporaryEffect(r);
				res.setTemporaryEffect((enmActionTypes) type2, tmpe2);
			}
			// healing
			if (r.ReadBoolean())
			{
				// yes, it heals
				ushort minHp   	= r.ReadUInt16(),
					maxHp 		= r.ReadUInt16();
				ushort minSp 	= r.ReadUInt16(),
					maxSp 		= r.ReadUInt16();
				bool removesTempEffex 	= r.ReadBoolean();
				
				res.setHealing(minHp, maxHp, minSp, maxSp, removesTempEffex);
			}
			// effects
			res.setInitiatorGEffect(new GraphicEffect(DataExtractor.getPic(r.ReadUInt16()), false, false));
			
			bool showOnNonTargets = r.ReadBoolean();
			bool showOnNonAffected = r.ReadBoolean();
			res.setTargetGEffect(new GraphicEffect(DataExtractor.getPic(r.ReadUInt16()), 
			                                       showOnNonTargets, showOnNonAffected));
			res.setProjectile(DataExtractor.getPic(r.ReadUInt16()));
			return res;
		}
		/// <summary>
		/// reads a TemporaryEffect from a stream
		/// </summary>
		/// <param name="r"></param>
		/// <returns></returns>
		private static TemporaryEffect loadTemporaryEffect(BinaryReader r)
		{
			return new TemporaryEffect(r.ReadString(), r.ReadString(), 
			                                          r.ReadUInt16(),
				                                      r.ReadInt16(), r.ReadInt16(), r.ReadBoolean(),
				                                      r.ReadInt16(), r.ReadInt16(), r.ReadInt16(),
			                                          r.ReadInt16(), r.ReadInt16(), r.ReadInt16(), r.ReadInt16(),
			                                          r.ReadSingle(), r.ReadSingle());
		}
		/// <summary>
		/// reads a Reward from a stream
		/// </summary>
		private static Reward loadReward(BinaryReader reader)
		{
			sbyte talentPoints = reader.ReadSByte();
			sbyte promotions = reader.ReadSByte();
			sbyte itemEnhancements = reader.ReadSByte();
			sbyte newAbilitySlots = reader.ReadSByte();
			Charakter[] friends = new Charakter[reader.ReadByte()];
			for (int i = 0; i < friends.Length; i++)
			{
				friends[i] = loadCharakter(reader);
				friends[i].setRelativeLevel(reader.ReadSByte());
				friends[i].adjustToRelativeLevel();
				friends[i].RestPromotions = reader.ReadByte();
			}
			Action[] newActions = new Action[reader.ReadByte()];
			for (int i = 0; i < newActions.Length; i++)
				newActions[i] = loadAction(reader);
			HeroAbility[] newAbilities = new HeroAbility[reader.ReadByte()];
			for (int i = 0; i < newAbilities.Length; i++)
				newAbilities[i] = loadAbility(reader);
			HeroItem[] newItems = new HeroItem[reader.ReadByte()];
			for (int i = 0; i < newItems.Length; i++)
				newItems[i] = loadItem(reader);

			return new Reward(talentPoints, promotions, itemEnhancements, newAbilitySlots, friends, newActions, newAbilities, newItems);
		}
		/// <summary>
		/// reads a GAPIrichText from a stream
		/// </summary>
		private static GAPIrichText loadRichText(BinaryReader reader, int width)
		{
			int i, numberOfItems;
			
			string text = reader.ReadString();

			// The rich text lists pictures, fonts and colours in that order, each with a UInt16
			// count before the ids.
			numberOfItems = reader.ReadUInt16();
			GAPIimage[] pics = new GAPIimage[numberOfItems];
			for (i = 0; i < numberOfItems; i++)
			{
				pics[i] = DataExtractor.getPic(reader.ReadUInt16());
			}

			numberOfItems = reader.ReadUInt16();
			GAPIFont[] fonts = new GAPIFont[numberOfItems];
			for (i = 0; i < numberOfItems; i++)
			{
				fonts[i] = DataExtractor.getFont(reader.ReadUInt16());
			}

			numberOfItems = reader.ReadUInt16();
			GAPIcolor[] colors = new GAPIcolor[numberOfItems];
			for (i = 0; i < numberOfItems; i++)
			{
				colors[i] = DataExtractor.getColor(reader.ReadUInt16());
			}

			return new GAPIrichText(text, width, fonts, colors, pics);
		}
		#endregion
		
		public static IProgressReceiver keepInformed = null;
	}
}
