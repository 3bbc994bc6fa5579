using System;
using System.Collections;

namespace PoRoBa
{
	public class Map
	{
		private Tile[,] tiles;
		private TileType[] tileTypes;
		private string name;
		private GAPIrichText briefing;
		private GAPIrichText deBriefing;
		private Coordinate[] teamStartPositions;
		private byte[] optionalCharakterCount;
		private Coordinate[] wayPoints;

		TemporaryEffect mapTempEffect;
		enmActionTypes mapTempEffectType;

		//objective stuff:
		private Objective[][] teamObjectives;


		public Map(string name, GAPIrichText briefing, GAPIrichText debriefing, Tile [,] tiles, TileType[] tileTypes, Coordinate[] teamStartPoints, Coordinate[] wayPoints,
			byte [] optionalCharaktersCount, TemporaryEffect mapTempEffect, enmActionTypes mapTempEffectType, Objective[] team0Objectives, Objective[] team1Objectives,
			Objective[] team2Objectives, Objective[] team3Objectives)
		{
			this.name = name;
			this.briefing = briefing;
			this.deBriefing = debriefing;
			this.tiles = tiles;
			this.tileTypes = tileTypes;
			this.teamStartPositions = teamStartPoints;
			// The way points are copied, so changes to the caller's array later do not reach the
			// map; the other arrays are kept by reference.
			this.wayPoints = (Coordinate[])wayPoints.Clone();
			this.mapTempEffect = mapTempEffect;
			this.mapTempEffectType = mapTempEffectType;

			// The shared map effect is marked not removable before it is linked to any unit, so
			// every linked copy inherits that flag.
			if(mapTempEffect != null)
				this.mapTempEffect.Removable = false;

			this.optionalCharakterCount = optionalCharaktersCount;

			//objectives
			teamObjectives = new Objective[4][];
			// Objectives are stored per team index 0 to 3; a missing list becomes an empty array
			// so later loops never need a null check.
			teamObjectives[0] = team0Objectives;
			teamObjectives[1] = team1Objectives;
			teamObjectives[2] = team2Objectives;
			teamObjectives[3] = team3Objectives;

			//check for null
			if(teamObjectives[0] == null)
				teamObjectives[0] = new Objective[0];
			if(teamObjectives[1] == null)
				teamObjectives[1] = new Objective[0];
			if(teamObjectives[2] == null)
				teamObjectives[2] = new Objective[0];
			if(teamObjectives[3] == null)
				teamObjectives[3] = new Objective[0];

		}


		/// <summary>
		/// Places every unit for the battle. Fixed units on the map get the difficulty level change
		/// first, then the hero, then up to optionalCharakterCount[i] extra units per team near its
		/// start point. Objectives are built last, after all units are placed.
		/// </summary>
		public void buildUp(Hero playerHero, Charakter[] team0Additionals, Charakter[] team1Additionals,
			Charakter[] team2Additionals, Charakter[] team3Additionals)
		{
			Coordinate temp;
			Charakter tempChar;

			//Add the fixed Charakters to the map
			for(int y = 0; y < tiles.GetLength(1); y++)
			{
				for(int x = 0; x < tiles.GetLength(0); x++)
				{
					if(tiles[x, y].charakter != null)
					{
						tempChar = tiles[x, y].charakter;
						// Units of the player's team get the ally level change and all other teams
						// get the enemy level change, both picked by the current difficulty.
						if(tempChar.OriginalTeam == playerHero.Team)
						{
							tempChar.setRelativeLevel((short)(tempChar.getRelativeLevel() + Constants.DIFFICULTY_ALLY_LEVEL_DELTAS[Constants.DIFFICULTY_LEVEL]));
						}else
						{
							tempChar.setRelativeLevel((short)(tempChar.getRelativeLevel() + Constants.DIFFICULTY_ENEMY_LEVEL_DELTAS[Constants.DIFFICULTY_LEVEL]));
						}
						// The level must be adjusted before place() so the unit enters the map
						// with its final stats.
						tempChar.adjustToRelativeLevel();
						tempChar.place(this, new Coordinate(x, y));

						if(mapTempEffect != null)
						{
							tempChar.addTemporaryEffect(mapTempEffect.linkTo(mapTempEffectType, 0, tempChar), this);
						}

					}
				}
			}//Charakters added

			//Add the hero's Charakter
			if(optionalCharakterCount[playerHero.Team] > 0)
			{
				// The first free field within reach 5 of the start point is taken; the list is
				// assumed not to be empty, so a fully blocked start point throws here.
				temp = (Coordinate)Constants.reachTree.getSurroundingFields(this, teamStartPositions[playerHero.Team], 5, true)[0];
				tempChar = playerHero.getLeveledCharakter();
				tempChar.place(this, temp);

				if(mapTempEffect != null)
					tempChar.addTemporaryEffect(mapTempEffect.linkTo(mapTempEffectType, 0, tempChar), this);

				tiles[temp.X, temp.Y].charakter = tempChar;
			}
			Charakter[][] tempCharArr = new Charakter[][] {team0Additionals, team1Additionals, team2Additionals, team3Additionals};

			for(int i = 0; i < tempCharArr.Length; i++)
			{
				if(tempCharArr[i] != null)
				{
					// Only as many extra units as the map allows are placed: with 6 offered and a
					// count of 2, only the first 2 are used.
					for(int j = 0; j < Math.Min(tempCharArr[i].Length, optionalCharakterCount[i]); j++)
					{
						// The field is searched again for each unit, because the unit placed
						// before it now takes up the last free field.
						temp = (Coordinate)Constants.reachTree.getSurroundingFields(this, teamStartPositions[i], 5, true)[0];
						// Extra units are cloned so the caller's templates are not placed or
						// leveled.
						tempChar = tempCharArr[i][j].clone();
						if(tempChar.OriginalTeam == playerHero.Team)
						{
							tempChar.setRelativeLevel((short)(tempChar.getRelativeLevel() + Constants.DIFFICULTY_ALLY_LEVEL_DELTAS[Constants.DIFFICULTY_LEVEL]));
						}else
						{
							tempChar.setRelativeLevel((short)(tempChar.getRelativeLevel() + Constants.DIFFICULTY_ENEMY_LEVEL_DELTAS[Constants.DIFFICULTY_LEVEL]));
						}
						tempChar.adjustToRelativeLevel();

						tempChar.place(this, temp);
						tiles[temp.X, temp.Y].charakter = tempChar;

						if(mapTempEffect != null)
							tempChar.addTemporaryEffect(mapTempEffect.linkTo(mapTempEffectType, 0, tempChar), this);
					}
				}
			}

			// Objectives are built only after every unit is placed, so they can refer to the final
			// set of units.
			for(int i = 0; i < 4; i ++)
				for(int j = 0; j < teamObjectives[i].Length; j++)
					teamObjectives[i][j].buildUp(this);

		}

		/// <summary>
		/// Starts all Animatons of the DecoLivings
		/// </summary>
		public void startDecoLivings()
		{
			DecoLiving[] living = getAllDecoLivings();
			for(int i = 0; i < living.Length; i ++)
				Animator.animateMe(living[i], 0, true);
		}

		/// <summary>
		/// Gets all Charakters on the map
		/// </summary>
		/// <returns>a list of the Charakters</returns>
		public Charakter[] getAllCharakters()
		{
			ArrayList result = new ArrayList();
			for(int y = 0; y < tiles.GetLength(1); y++)
			{
				for(int x = 0; x < tiles.GetLength(0); x++)
				{
					if(tiles[x, y].charakter != null)
						result.Add(tiles[x, y].charakter);
				}
			}

			Charakter [] resArr = new Charakter[result.Count];
			for(int i = 0; i < resArr.Length; i++)
				resArr[i] = (Charakter)result[i];

			return resArr;
		}

		/// <summary>
		/// Get all MapEvents
		/// </summary>
		/// <returns>the MapEvents of the map</returns>
		public MapEvent[] getAllMapEvents()
		{
			ArrayList result = new ArrayList();
			for(int y = 0; y < tiles.GetLength(1); y++)
			{
				for(int x = 0; x < tiles.GetLength(0); x++)
				{
					if(tiles[x, y].mapEvent != null)
						result.Add(tiles[x, y].mapEvent);
				}
			}

			MapEvent [] resArr = new MapEvent[result.Count];
			for(int i = 0; i < resArr.Length; i++)
				resArr[i] = (MapEvent)result[i];

			return resArr;
		}

		/// <summary>
		/// Get all DecoLivings
		/// </summary>
		/// <returns>the DecoLivings of the map</returns>
		public DecoLiving[] getAllDecoLivings()
		{
			ArrayList result = new ArrayList();
			for(int y = 0; y < tiles.GetLength(1); y++)
			{
				for(int x = 0; x < tiles.GetLength(0); x++)
				{
					if(tiles[x, y].decoLiving != null)
						result.Add(tiles[x, y].decoLiving);
				}
			}

			DecoLiving [] resArr = new DecoLiving[result.Count];
			for(int i = 0; i < resArr.Length; i++)
				resArr[i] = (DecoLiving)result[i];

			return resArr;
		}

		/// <summary>
		/// Checks whether one of the objectives, relatets to the given team has been finished yet
		/// </summary>
		/// <param name="team">the team to check</param>
		/// <param name="allCharakters">all ingame Charakters</param>
		/// <param name="worldTime">the current world time</param>
		/// <returns>the Objective finished as first or null</returns>
		public Objective checkObjectives(byte team, Charakter[] allCharakters, uint worldTime)
		{
			Objective temp;

			for(int i = 0; i < teamObjectives[team].Length; i++)
			{
				temp = teamObjectives[team][i];
				if(temp.testIfFinished(this, allCharakters, team, worldTime))
					return temp;
			}

			return null;
		}

		/// <summary>
		/// Checks whether all objectives for the given team have been finished
		/// </summary>
		/// <param name="team">the team to check</param>
		/// <returns>true if all objectives are finished</returns>
		public bool checkAllObjectivesComplete(byte team)
		{
			if(teamObjectives[team].Length <= 0)
				return false;

			Objective temp;
			bool allFinished = true;

			for(int i = 0; i < teamObjectives[team].Length; i++)
			{
				temp = teamObjectives[team][i];
				if(temp.Accomplished && temp.isSufficient())
					return true;

				if(!temp.Accomplished)
					allFinished = false;
			}

			return allFinished;
		}

		/// <summary>
		/// Gets all finished objectives of the given team
		/// </summary>
		/// <param name="team">the team the objectives shall relate to</param>
		/// <returns>a list of the objectives finished</returns>
		public ArrayList getFinishedObjectives(byte team)
		{
			ArrayList result = new ArrayList();

			for(int i = 0; i < teamObjectives[team].Length; i++)
				if(teamObjectives[team][i].Accomplished)
					result.Add(teamObjectives[team][i]);

			return result;
		}


		/// <summary>
		/// Gets all unfinished objectives of the given team
		/// </summary>
		/// <param name="team">the team the objectives shall relate to</param>
		/// <returns>a list of the objectives not yet finished</returns>
		public ArrayList getUnfinishedObjectives(byte team)
		{
			ArrayList result = new ArrayList();

			for(int i = 0; i < teamObjectives[team].Length; i++)
				if(!teamObjectives[team][i].Accomplished)
					result.Add(teamObjectives[team][i]);

			return result;
		}


		/// <summary>
		/// Gets all of the objectives
		/// </summary>
		/// <param name="team">the team the objectives shall relate to</param>
		/// <returns>an array of all objectives</returns>
		public Objective[] getAllObjectives(byte team)
		{
			return teamObjectives[team];
		}



		/// <summary>
		/// Decreases seen count on each position of the given array
		/// </summary>
		/// <param name="coords">the positions of which the seen count shall be decreased</param>
		/// <param name="team">the team checking</param>
		public void setUnseen(ArrayList coords, byte team)
		{
			Coordinate temp;
			for(int i = 0; i < coords.Count; i++)
			{
				temp = (Coordinate)coords[i];
				if(!checkValidCoordinate(temp))
					continue;

				// Visited is left set, so an area already explored stays explored after it drops
				// out of sight.
				tiles[temp.X, temp.Y].seen[team]--;
			}
		}

		/// <summary>
		/// Increases seen count on each valid position of the given array
		/// </summary>
		/// <param name="coords">the positions of which the seen count shall be increased</param>
		/// <param name="team">the team checking</param>
		public void setSeen(ArrayList coords, byte team)
		{
			Coordinate temp;
			for(int i = 0; i < coords.Count; i++)
			{
				temp = (Coordinate)coords[i];
				if(!checkValidCoordinate(temp))
					continue;

				tiles[temp.X, temp.Y].seen[team]++;
				tiles[temp.X, temp.Y].visited[team] = true;
			}
		}

		/// <summary>
		/// Sets a coordinate to be seen
		/// </summary>
		/// <param name="coord">the coordinate</param>
		/// <param name="team">the team checking</param>
		public void setSeen(Coordinate coord, byte team)
		{
			// This overload and the x, y one check no bounds; a position off the map throws.
			tiles[coord.X, coord.Y].seen[team]++;
			tiles[coord.X, coord.Y].visited[team] = true;
		}

		/// <summary>
		/// sets a single coordinate to be seen
		/// </summary>
		/// <param name="x">the x-position</param>
		/// <param name="y">the y-position</param>
		/// <param name="team">the team</param>
		public void setSeen(int x, int y, byte team)
		{
			tiles[x, y].seen[team]++;
			tiles[x, y].visited[team] = true;
		}

		/// <summary>
		/// Sets a coordinate to be visited
		/// </summary>
		/// <param name="coord">the coordinate</param>
		/// <param name="team">the team checking</param>
		public void setVisited(Coordinate coord, byte team)
		{
			if(!checkValidCoordinate(coord))
				return;

			tiles[coord.X, coord.Y].visited[team] = true;
		}

		public void setVisited(int x, int y, byte team)
		{
			tiles[x, y].visited[team] = true;
		}

		/// <summary>
		/// Disables map's fog of war
		/// </summary>
		public void disableFogOfWar()
		{
			for(int y = 0; y < tiles.GetLength(1); y++)
				for(int x = 0; x < tiles.GetLength(0); x++)
				{
					setSeen(x,y,0);
					setSeen(x,y,1);
					setSeen(x,y,2);
					setSeen(x,y,3);
				}
		}

		/// <summary>
		/// Gets the briefing text for the map
		/// </summary>
		/// <returns>the briefing</returns>
		public GAPIrichText getBriefing()
		{
			return briefing;
		}

		/// <summary>
		/// Gets the debriefing text for the map
		/// </summary>
		/// <returns>the debriefing</returns>
		public GAPIrichText getDeBriefing()
		{
			return deBriefing;
		}

		/// <summary>
		/// Gets the map-pic in the given location or null if the location is not on the map
		/// </summary>
		/// <param name="coord">the coordinate</param>
		public GAPIimage getTilePic(Coordinate coord)
		{
			if(!checkValidCoordinate(coord))
				return null;

			return tiles[coord.X, coord.Y].pic;
		}

		/// <summary>
		/// Gets the map-pic in the given location
		/// Caution!!! No position checks!!!
		/// </summary>
		/// <param name="x">the x-position</param>
		/// <param name="y">the y-position</param>
		public GAPIimage getTilePic(int x, int y)
		{
			return tiles[x, y].pic;
		}

		/// <summary>
		/// Gets the visited state of the given position
		/// </summary>
		/// <param name="x">x-position</param>
		/// <param name="y">y-position</param>
		/// <param name="team">team belonging</param>
		/// <returns>true if coordinate is visited</returns>
		public bool getVisited(int x, int y, byte team)
		{
			if(!checkValidCoordinate(x, y))
				return false;

			return tiles[x, y].visited[team];
		}

		/// <summary>
		/// Gets the visited state of the given position
		/// </summary>
		/// <param name="coord">the coordinate to check</param>
		/// <param name="team">the team belonging</param>
		/// <returns>true if coordinate is visited</returns>
		public bool getVisited(Coordinate coord, byte team)
		{
			return tiles[coord.X, coord.Y].visited[team];
		}

		/// <summary>
		/// Get seen state of the coordinate
		/// </summary>
		/// <param name="x">x position</param>
		/// <param name="y">y position</param>
		/// <param name="team">checking team</param>
		/// <returns>true if coordinate is seen</returns>
		public bool getSeen(int x, int y, byte team)
		{
			// A tile is seen while at least one source still counts it.
			return (tiles[x, y].seen[team] > 0);
		}

		/// <summary>
		/// Get seen state of the coordinate
		/// </summary>
		/// <param name="coord">the coordinate to check</param>
		/// <param name="team">checking team</param>
		/// <returns>true if coordinate is seen</returns>
		public bool getSeen(Coordinate coord, byte team)
		{
			return (tiles[coord.X, coord.Y].seen[team] > 0);
		}

		/// <summary>
		/// Get seen count of coordinate for the team
		/// </summary>
		/// <param name="coord">the coordinate to check</param>
		/// <param name="team">the checking team</param>
		/// <returns>number of seen</returns>
		public byte getSeenCount(Coordinate coord, byte team)
		{
			return tiles[coord.X, coord.Y].seen[team];
		}

		/// <summary>
		/// Gets a tile
		/// </summary>
		/// <param name="coord">the coordinate of the tile</param>
		/// <returns>the tile</returns>
		public Tile getTile(Coordinate coord)
		{
			return tiles[coord.X, coord.Y];
		}

		/// <summary>
		/// Gets the start coordinate of the given team
		/// </summary>
		/// <returns>the coordinate</returns>
		public Coordinate getStartCoordinate(byte team)
		{
			return teamStartPositions[team];
		}

		/// <summary>
		/// Gets a tile
		/// </summary>
		/// <param name="x">x-position</param>
		/// <param name="y">y-position</param>
		/// <returns>the tile</returns>
		public Tile getTile(int x, int y)
		{
			return tiles[x, y];
		}

		/// <summary>
		/// Gets the tiletype of the given coordinate
		/// </summary>
		/// <param name="coord">the coordinate</param>
		/// <returns>the tiletype</returns>
		public TileType getTileType(Coordinate coord)
		{
			return tileTypes[tiles[coord.X, coord.Y].tileTypeID];
		}

		/// <summary>
		/// Gets the tiletype of the given coordinate
		/// </summary>
		/// <param name="x">x-Position</param>
		/// <param name="y">y-Position</param>
		public TileType getTileType(int x, int y)
		{
			return tileTypes[tiles[x, y].tileTypeID];
		}

		/// <summary>
		/// Gets the GraphicObject on the given coordinates
		/// </summary>
		public GraphicObject getGraphicObject(Coordinate coord)
		{
			return  tiles[coord.X, coord.Y].graphicObject;
		}

		/// <summary>
		/// Gets the GraphicObject on the given coordinate
		/// </summary>
		public GraphicObject getGraphicObject(int x, int y)
		{
			return  tiles[x, y].graphicObject;
		}

		/// <summary>
		/// Gets the trespass costs of the given coordinate
		/// </summary>
		/// <param name="coord">the coordinate</param>
		/// <returns>the trespass costs</returns>
		public int getTrespassCost(Coordinate coord)
		{
			return tileTypes[tiles[coord.X, coord.Y].tileTypeID].trespassCost;
		}

		public Coordinate getWayPoint(byte index)
		{
			return wayPoints[index];
		}

		/// <summary>
		/// Replaces a charakter on the map
		/// </summary>
		/// <param name="position">the position</param>
		/// <param name="charakter">the nu Charakter or null</param>
		public void setCharakter(Coordinate position, Charakter charakter)
		{
			tiles[position.X, position.Y].charakter = charakter;
		}

		/// <summary>
		/// Replaces a charakter on the map
		/// </summary>
		/// <param name="x">x</param>
		/// <param name="y">y</param>
		/// <param name="nuCharakter">the nu Charakter</param>
		public void setCharakter(int x, int y, Charakter nuCharakter)
		{
			tiles[x, y].charakter = nuCharakter;
		}

		/// <summary>
		/// Get a mapEvent
		/// </summary>
		/// <param name="position">the coordinate to check</param>
		/// <returns>a MapEvent (Trigger or lifeless Thing) at this position or null</returns>
		public MapEvent getMapEvent(Coordinate position)
		{
			if(!checkValidCoordinate(position))
				return null;

			return tiles[position.X, position.Y].mapEvent;
		}

		/// <summary>
		/// Get a mapEvent
		/// </summary>
		/// <param name="posX">the x-coordinate to check</param>
		/// <param name="posY">the y-coordinate to check</param>
		/// <returns>a MapEvent (Trigger or lifeless Thing) at this position or null</returns>
		public MapEvent getMapEvent(int posX, int posY)
		{
			if(!checkValidCoordinate(posX, posY))
				return null;

			return tiles[posX, posY].mapEvent;
		}

		/// <summary>
		/// Sets a MapEvent on the given position
		/// </summary>
		/// <param name="position">the position to place it at</param>
		/// <param name="mapEvent">the event</param>
		public void setMapEvent(Coordinate position, MapEvent mapEvent)
		{
			tiles[position.X, position.Y].mapEvent = mapEvent;
		}

		/// <summary>
		/// Get a decoLiving
		/// </summary>
		/// <param name="position">the coordinate to check</param>
		/// <returns>a DecoLiving at this position or null</returns>
		public DecoLiving getDecoLiving(Coordinate position)
		{
			if(!checkValidCoordinate(position))
				return null;

			return tiles[position.X, position.Y].decoLiving;
		}

		/// <summary>
		/// Get a decoLiving
		/// </summary>
		/// <param name="x">the x-coordinate to check</param>
		/// <param name="y">the y-coordinate to check</param>
		/// <returns>a DecoLiving at this position or null</returns>
		public DecoLiving getDecoLiving(int x, int y)
		{
			if(!checkValidCoordinate(x, y))
				return null;

			return tiles[x, y].decoLiving;
		}

		/// <summary>
		/// Sets a DecoLiving on the given position
		/// </summary>
		/// <param name="position">the position to place it at</param>
		/// <param name="decoLiving">the DecoLiving</param>
		public void setDecoLiving(Coordinate position, DecoLiving decoLiving)
		{
			if(!checkValidCoordinate(position))
				return;

			tiles[position.X, position.Y].decoLiving = decoLiving;
		}


		/// <summary>
		/// Returns the Charakter Standing at the given Coordinate
		/// </summary>
		/// <param name="coord">the coordinate to test on</param>
		/// <returns>a Charakter or null</returns>
		public Charakter getCharakterAt(Coordinate coord)
		{
			if(!checkValidCoordinate(coord))
				return null;

			return tiles[coord.X, coord.Y].charakter;
		}

		/// <summary>
		/// Returns the Charakter Standing at the given Coordinate
		/// </summary>
		/// <param name="x">the x position to test on</param>
		/// <param name="y">the y position to test on</param>
		/// <returns>a Charakter or null</returns>
		public Charakter getCharakterAt(int x, int y)
		{
			if(!checkValidCoordinate(x, y))
				return null;

			return tiles[x, y].charakter;
		}

		/// <summary>
		/// Gets the Coordinate of the lower right corner
		/// </summary>
		public Coordinate getLowerRight()
		{
			// This is the map size, one past the last valid index on each axis: a 20 by 15 map
			// returns (20, 15).
			return new Coordinate(tiles.GetLength(0), tiles.GetLength(1));
		}

		/// <summary>
		/// Gets the maximum optional hero charakter count for the given team (player)
		/// </summary>
		/// <param name="team">the team</param>
		/// <returns>the count</returns>
		public byte getOptionalCharsCount(byte team)
		{
			// A byte is never below zero, so only team indices above 3 return 0.
			if(team < 0 || team  > 3)
				return 0;

			return this.optionalCharakterCount[team];
		}

		/// <summary>
		/// Tests wether the Coordinate is valid on the map
		/// </summary>
		/// <param name="toTest">the Coordinate to test</param>
		/// <returns>false if not valid</returns>
		public bool isValidCoordinate(Coordinate toTest)
		{
			return checkValidCoordinate(toTest);
		}

		/// <summary>
		/// Tests wether the Coordinate is valid on the map
		/// </summary>
		/// <param name="x">x position of Coordinate to test</param>
		/// <param name="y">y position of Coordinate to test</param>
		/// <returns>false if not valid</returns>
		public bool isValidCoordinate(int x, int y)
		{
			return checkValidCoordinate(x, y);
		}

		/// <summary>
		/// Gets a description text of one tile
		/// </summary>
		/// <param name="x">the x position of the tile</param>
		/// <param name="y">the y position of the tile</param>
		public string getTileDescription(int x, int y)
		{
			return tileTypes[getTile(x, y).tileTypeID].getDescription();
		}

		/// <summary>
		/// Gets the nr of revealed tiles for the given team
		/// </summary>
		/// <param name="team">the team</param>
		/// <returns>the count of visited tiles</returns>
		public int getRevealedTiles(byte team)
		{
			int visited=0;

			for(int y = 0; y < tiles.GetLength(1); y++)
				for(int x = 0; x < tiles.GetLength(0); x++)
				{
					if(tiles[x, y].visited[team])
						visited++;
				}

			return visited;
		}


		/// <summary>
		/// Valid means 0 &lt;= X &lt; width and 0 &lt;= Y &lt; height.
		/// </summary>
		private bool checkValidCoordinate(Coordinate coord)
		{
			if(coord.X < 0 || coord.Y < 0)
				return false;

			if(coord.X >= tiles.GetLength(0) || coord.Y >= tiles.GetLength(1))
				return false;

			return true;
		}

		private bool checkValidCoordinate(int x, int y)
		{
			if(x < 0 || y < 0 || x >= tiles.GetLength(0) || y >= tiles.GetLength(1))
				return false;
          
			return true;
		}
	}
}
