/*
 * Animates a decorative creature that wanders the tile map one tile at a time and moves pixel by
 * pixel between tiles. The creature must be given a map with place before update does anything.
 * After place, each update call either counts down a random idle delay or advances a move. When
 * the delay runs out it picks a random adjacent tile that is free and on similar terrain, reserves
 * that tile on the map and slides into it over moveCycles rounds. drawYourself draws the standing
 * or walking image for the current direction. During a move, if only one of the two tiles is seen
 * by the given team, the image is clipped to one tile.
 */
using System.Drawing;

namespace PoRoBa
{
	public class DecoLiving : IAnimatable
	{
		protected Coordinate position;
		
		public Coordinate Position {
			get { return position; }
		}
		
		protected short moveCycles;
		
		protected GAPIimage[] standImages;
		protected GAPIimage[] moveImages;
		
		protected ushort xPixelCoord;
		protected ushort yPixelCoord;
		
		protected Coordinate targetCoord;
		
		protected bool moving;
		protected byte currentDirection;
		
		protected short restDelay;
		protected short restMoveCycles;
		
		/// <summary>
		/// Recorded from the starting tile and never updated, so every later step must stay within
		/// ±2 of this original cost.
		/// </summary>
		protected short startTrespassCost;
		
		protected Rectangle boundRectangle;
		
		protected Map map;
		
		
		public DecoLiving(Coordinate position, GAPIimage[] standImages, GAPIimage[] moveImages)
		{
			this.position = position;
			this.targetCoord = position;
			
			
			// Rounds needed to cross one tile. For example, a 24-pixel tile at 3 pixels per round
			// takes 8 cycles. The horizontal tile size is used for vertical moves too.
			this.moveCycles = (short) (Constants.TILE_PIXELS_H / Constants.DECO_LIVING_MOVE_PER_ROUND);
			this.restMoveCycles = this.moveCycles;
			
			
			
			this.xPixelCoord = (ushort) (position.X * Constants.TILE_PIXELS_H);
			this.yPixelCoord = (ushort) (position.Y * Constants.TILE_PIXELS_V);
			
			this.standImages = standImages;
			this.moveImages = moveImages;
			// Fixed clip used whenever the whole image may be drawn.
			boundRectangle = new Rectangle(0,0, 240, 240);
		}
		
		public void place(Map map)
		{
			this.map = map;
			
			startTrespassCost = map.getTileType(position.X, position.Y).trespassCost;
		}
		
		public void update()
		{
			// map stays null until place is called.
			if (map == null)
				return;
			
			if (moving)
			{
				restMoveCycles--;
				// restMoveCycles counts down from moveCycles to -1. With 8 cycles that gives 8
				// pixel steps, and on the ninth round the creature arrives. On arrival the old
				// tile's entry is cleared and position becomes the target. The target was
				// registered when the move began, so during the move the creature holds both
				// tiles.
				if (restMoveCycles < 0)
				{
					restMoveCycles = moveCycles;
					moving = false;
					map.setDecoLiving(position, null);
					position = targetCoord;
				}
				else
				{
					// Direction 0 is up, 1 right, 2 down and 3 left. Screen y grows downward, so
					// moving up subtracts from it.
					switch (currentDirection)
					{
						case 0:
							yPixelCoord -= Constants.DECO_LIVING_MOVE_PER_ROUND;
							break;
						case 1:
							xPixelCoord += Constants.DECO_LIVING_MOVE_PER_ROUND;
							break;
						case 2:
							yPixelCoord += Constants.DECO_LIVING_MOVE_PER_ROUND;
							break;
						case 3:
							xPixelCoord -= Constants.DECO_LIVING_MOVE_PER_ROUND;
							break;
					}
				}
			}
			else
			{
				restDelay--;
				if (restDelay <= 0)
				{
					// Allows at most 8 random direction tries. If all fail the creature stays
					// idle, and because restDelay was already reset, it tries again after the new
					// delay.
					int count = 8;
					// The next idle delay is uniform in [0, 2 × DECO_LIVING_REST_DELAY).
					restDelay = (short) Constants.randomizer.Next(0, Constants.DECO_LIVING_REST_DELAY * 2);
					Coordinate potentialCoord = position;
					
					do
					{
						count--;
						if (count < 0)
							return;
						
						currentDirection = (byte) Constants.randomizer.Next(0, 4);
						
						switch (currentDirection)
						{
							case 0:
								potentialCoord = new Coordinate(position.X, position.Y - 1);
								break;
							case 1:
								potentialCoord = new Coordinate(position.X + 1, position.Y);
								break;
							case 2:
								potentialCoord = new Coordinate(position.X, position.Y + 1);
								break;
							case 3:
								potentialCoord = new Coordinate(position.X - 1, position.Y);
								break;
						}
						
						if (!map.isValidCoordinate(potentialCoord))
							continue;
						
						// Rejects tiles holding a character, graphic object or other deco
						// creature, and terrain outside the band. With a start cost of 5, costs 3
						// to 7 pass.
						if (map.getCharakterAt(potentialCoord) != null ||
						    map.getGraphicObject(potentialCoord) != null ||
						    map.getDecoLiving(potentialCoord) != null ||
						    map.getTileType(potentialCoord).trespassCost > startTrespassCost + 2 ||
						    map.getTileType(potentialCoord).trespassCost < startTrespassCost - 2)
							continue;
						else
						{
							targetCoord = potentialCoord;
							// Registers the target at once so that others see it as occupied.
							map.setDecoLiving(targetCoord, this);
							break;
						}
						
						
					} while (true);
					
					moving = true;
				}
			}
		}

		
		
		public void drawYourself(Coordinate ulCoord, Coordinate offset, byte team)
		{
			drawYourself((ushort) ulCoord.X, (ushort) ulCoord.Y, offset, team);
		}
			
		public void drawYourself(ushort ulXTile, ushort ulYTile, Coordinate offset, byte team)
		{
			if (moving)
			{
				bool startSeen = map.getSeen(this.position, team);
				bool targetSeen = map.getSeen(this.targetCoord, team);
				
				if (startSeen && targetSeen)
				{
					// Screen position is the pixel coordinate minus the upper-left tile's pixel
					// origin and the scroll offset.
					GAPIwrap.drawPic(moveImages[currentDirection], xPixelCoord - ulXTile * Constants.TILE_PIXELS_H - offset.X, yPixelCoord - ulYTile * Constants.TILE_PIXELS_V - offset.Y,
					                 true, boundRectangle);
				}
				else
				{
					Rectangle myClip;
					
					// If only the target tile is seen, clipping to it shows just the part that has
					// entered. Otherwise the image is clipped to the start tile.
					if (!startSeen && targetSeen)
					{
						myClip = new Rectangle(
							(targetCoord.X - ulXTile) * Constants.TILE_PIXELS_H - offset.X, 
							(targetCoord.Y - ulYTile) * Constants.TILE_PIXELS_V - offset.Y,
							Constants.TILE_PIXELS_H, Constants.TILE_PIXELS_V);
					
						GAPIwrap.drawPic(moveImages[currentDirection], 
							xPixelCoord - ulXTile * Constants.TILE_PIXELS_H - offset.X, yPixelCoord - ulYTile * Constants.TILE_PIXELS_V - offset.Y,
							true, myClip);
					}
					else
					{
						myClip = new Rectangle(
							(position.X - ulXTile) * Constants.TILE_PIXELS_H - offset.X, 
							(position.Y - ulYTile) * Constants.TILE_PIXELS_V - offset.Y,
							Constants.TILE_PIXELS_H, Constants.TILE_PIXELS_V);
					
						GAPIwrap.drawPic(moveImages[currentDirection], 
							xPixelCoord - ulXTile * Constants.TILE_PIXELS_H - offset.X, yPixelCoord - ulYTile * Constants.TILE_PIXELS_V - offset.Y,
							true, myClip);
					}
				}	
			}
			else
			{
				// When idle, the standing image for the last movement direction is drawn.
				GAPIwrap.drawPic(standImages[currentDirection], xPixelCoord - ulXTile * Constants.TILE_PIXELS_H - offset.X, yPixelCoord - ulYTile * Constants.TILE_PIXELS_V - offset.Y,
				                 true, boundRectangle);
			}
		}
		
	}
}
