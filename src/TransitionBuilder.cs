/*
 * Replaces every tile picture with a copy blended toward its up to eight neighbours, so borders
 * between different tile types fade into each other. For each tile, each neighbour's type is asked
 * for a transition over the tile's own type. Each non-null transition supplies grayscale
 * gradients; one is picked at random, turned to face the shared edge or corner, and used as the
 * alpha mask when the neighbour's picture is laid over the copy. Blended pictures are collected
 * first and written back only after all tiles are done, so every blend uses the neighbours'
 * unchanged pictures.
 */
using System;

namespace PoRoBa {
	/// <summary>
	/// This proudly presents ... the TransitionBuilder!!! <p>
	/// 
	/// Use this class, when you are dealing with tilesets containing transitions.
	/// It will replace certain tilesets, that replace each other, with tiles that
	/// make the transition of the two tilesets smooth...<br>
	/// As and example: "grass" and "water" would normally define a rather unlogical
	/// transisiton, if you directly displayed it. But if you use this class, grass and
	/// water will overlap with alphablending-raster, that resembles sort of a minimalized earth...<br> 
	/// Useful, eh? <p>
	/// 
	/// This builder uses grayscale-gradients stored in the tiletypes
	/// to build the transitions.<p>
	/// 
	/// @param tiles the tiles that the transitions shall be created for; their pictures are replaced
	/// @param tileTypes I wonder, what this is... 
	/// @param keepInformed the progress-receiver that should be informed about the process
	/// </summary>
	
	internal class TransitionBuilder {
		/// <summary>
		/// Tiles are indexed [x, y] and each tileTypeID indexes tileTypes. If keepInformed is null,
		/// nothing is reported. Both four-element arrays list neighbours clockwise: direct ones
		/// top, right, bottom, left; diagonal ones top-right, bottom-right, bottom-left, top-left.
		/// </summary>
		public static void buildTransitions(Tile[,] tiles, TileType[] tileTypes, IProgressReceiver keepInformed) {
			TileType.Transition[] directTransitions = new TileType.Transition[4];    		  
			TileType.Transition[] diagonalTransitions = new TileType.Transition[4];
			// composedGradient keeps, per pixel, the strongest alpha any direct neighbour of the
			// current tile has already applied. transGradient is the mask actually passed to each
			// overlay. Both arrays are reused for every tile.
			byte[,] composedGradient = new byte[Constants.TILE_PIXELS_H, Constants.TILE_PIXELS_V];
			byte[,] transGradient = new byte[Constants.TILE_PIXELS_H, Constants.TILE_PIXELS_V];
			// Results are stored here rather than in tiles, because later tiles still read their
			// neighbours' original pic.
			GAPIimage[,] newPics = new GAPIimage[tiles.GetLength(0), tiles.GetLength(1)];
			// This pass reports from 0.4 toward 0.6, one step per row. With 20 rows, chunk is 0.01
			// and the reports are 0.40, 0.41, up to 0.59.
			float progress=0.4f;
			float chunk = 0.2f/tiles.GetLength(1);
			for (int y=0; y<tiles.GetLength(1); y++) {
				for (int x=0; x<tiles.GetLength(0);x++) {
					// getTransitionOver is called on the neighbour's type with this tile's type. A
					// null result, or a neighbour outside the map, means no blending from that
					// side.
					TileType tt = tileTypes[tiles[x, y].tileTypeID];
					if (validCoord(tiles,x,y-1))
						directTransitions[0]=tileTypes[tiles[x, y-1].tileTypeID].getTransitionOver(tt);
					else directTransitions[0]=null;
					if (validCoord(tiles,x+1,y))
						directTransitions[1]=tileTypes[tiles[x+1, y].tileTypeID].getTransitionOver(tt);
					else directTransitions[1]=null;
					if (validCoord(tiles,x,y+1))
						directTransitions[2]=tileTypes[tiles[x, y+1].tileTypeID].getTransitionOver(tt);
					else directTransitions[2]=null;
					if (validCoord(tiles,x-1,y))
						directTransitions[3]=tileTypes[tiles[x-1, y].tileTypeID].getTransitionOver(tt);
					else directTransitions[3]=null;
					if (validCoord(tiles,x+1,y-1))
						diagonalTransitions[0]=tileTypes[tiles[x+1, y-1].tileTypeID].getTransitionOver(tt);
					else diagonalTransitions[0]=null;
					if (validCoord(tiles,x+1,y+1))
						diagonalTransitions[1]=tileTypes[tiles[x+1, y+1].tileTypeID].getTransitionOver(tt);
					else diagonalTransitions[1]=null;
					if (validCoord(tiles,x-1,y+1))
						diagonalTransitions[2]=tileTypes[tiles[x-1, y+1].tileTypeID].getTransitionOver(tt);
					else diagonalTransitions[2]=null;
					if (validCoord(tiles,x-1,y-1))
						diagonalTransitions[3]=tileTypes[tiles[x-1, y-1].tileTypeID].getTransitionOver(tt);
					else diagonalTransitions[3]=null;  
				    
					GAPIimage pic = tiles[x, y].pic.clone();
				    
					// The top edge is handled first and also resets composedGradient, which still
					// holds the previous tile's values. Without a top transition it starts at all
					// zero.
					if (directTransitions[0]==null)
						for (int j=0;j<Constants.TILE_PIXELS_V;j++)
							for (int i=0;i<Constants.TILE_PIXELS_V;i++) {
								composedGradient[i, j] = 0;}
					else {
						// The gradient is flipped vertically: composed row j reads gradient row
						// V-1-j, so the gradient's last row lies along the top edge. The bottom
						// edge below uses it unflipped.
						byte[,] gradTemp = directTransitions[0].OverlapGradients[Constants.randomizer.Next(directTransitions[0].OverlapGradients.Length)];
						for (int j=0;j<Constants.TILE_PIXELS_V;j++)
							for (int i=0;i<Constants.TILE_PIXELS_V;i++) {
								composedGradient[i, j] = gradTemp[i, Constants.TILE_PIXELS_V-j-1];}
						pic.overlayWith(tiles[x, y-1].pic,composedGradient);    
					}
				    
					if (directTransitions[2] != null) {
						byte[,] gradTemp = directTransitions[2].OverlapGradients[Constants.randomizer.Next(directTransitions[2].OverlapGradients.Length)];
						byte alphaValue = 0;
						for (int j=0;j<Constants.TILE_PIXELS_V;j++) {
							for (int i=0;i<Constants.TILE_PIXELS_V;i++) {
								alphaValue = gradTemp[i, j];
								// Only pixels where this side is stronger than anything already
								// laid are overlaid again, and composedGradient rises to that
								// maximum; elsewhere the mask is 0. Example: if the top gave 120
								// at a pixel and the bottom gives 200, the bottom neighbour is
								// laid there with 200. If the bottom gives 80, that pixel keeps
								// only the top blend.
								if (alphaValue > composedGradient[i, j]) {
									composedGradient[i, j]=alphaValue;
									transGradient[i, j] = alphaValue;}
								else {
									transGradient[i, j] = 0;
								}
							}
						}
						pic.overlayWith(tiles[x, y+1].pic,transGradient);
					}
					if (directTransitions[1] != null) {
						byte[,] gradTemp = directTransitions[1].OverlapGradients[Constants.randomizer.Next(directTransitions[1].OverlapGradients.Length)];
						byte alphaValue = 0;
						for (int j=0;j<Constants.TILE_PIXELS_V;j++) {
							for (int i=0;i<Constants.TILE_PIXELS_V;i++) {
								// For the right edge the gradient is transposed, reading [j, i],
								// so its rows become columns.
								alphaValue = gradTemp[j, i];
								if (alphaValue > composedGradient[i, j]) {
									composedGradient[i, j]=alphaValue;
									transGradient[i, j] = alphaValue;}
								else {
									transGradient[i, j] = 0;
								}
							}
						}
						pic.overlayWith(tiles[x+1, y].pic,transGradient);
					}
					if (directTransitions[3] != null) {
						byte[,] gradTemp = directTransitions[3].OverlapGradients[Constants.randomizer.Next(directTransitions[3].OverlapGradients.Length)];
						byte alphaValue = 0;
						for (int j=0;j<Constants.TILE_PIXELS_V;j++) {
							for (int i=0;i<Constants.TILE_PIXELS_V;i++) {
								// The left edge reads the gradient transposed with its second
								// index reversed, the mirror image of the right edge.
								alphaValue = gradTemp[j, Constants.TILE_PIXELS_V-i-1];
								if (alphaValue > composedGradient[i, j]) {
									composedGradient[i, j]=alphaValue;
									transGradient[i, j] = alphaValue;}
								else {
									transGradient[i, j] = 0;
								}
							}
						}
						pic.overlayWith(tiles[x-1, y].pic,transGradient);
					}
					// Corners are laid last and do not update composedGradient. Each one takes the
					// per-pixel minimum of two independently picked gradients, one oriented for
					// the top or bottom edge and one for the right or left edge. Blending
					// therefore stays where both masks are strong, near the shared corner.
					if (diagonalTransitions[0] != null) {
						byte[,] gradTempA = diagonalTransitions[0].OverlapGradients[Constants.randomizer.Next(diagonalTransitions[0].OverlapGradients.Length)];
						byte[,] gradTempB = diagonalTransitions[0].OverlapGradients[Constants.randomizer.Next(diagonalTransitions[0].OverlapGradients.Length)];
						byte alphaA;
						byte alphaB;
						for (int j=0;j<Constants.TILE_PIXELS_V;j++) {
							for (int i=0;i<Constants.TILE_PIXELS_V;i++) {
								alphaA = gradTempA[i, Constants.TILE_PIXELS_V-j-1];
								alphaB = gradTempB[j, i];
								transGradient[i, j] = Math.Min(alphaA,alphaB);
							}
						}
						pic.overlayWith(tiles[x+1, y-1].pic,transGradient);
					}
					if (diagonalTransitions[1] != null){
						byte[,] gradTempA = diagonalTransitions[1].OverlapGradients[Constants.randomizer.Next(diagonalTransitions[1].OverlapGradients.Length)];
						byte[,] gradTempB = diagonalTransitions[1].OverlapGradients[Constants.randomizer.Next(diagonalTransitions[1].OverlapGradients.Length)];
						byte alphaA;
						byte alphaB;
						for (int j=0;j<Constants.TILE_PIXELS_V;j++) {
							for (int i=0;i<Constants.TILE_PIXELS_V;i++) {
								alphaA = gradTempA[i, j];
								alphaB = gradTempB[j, i];
								transGradient[i, j] = Math.Min(alphaA,alphaB);
							}
						}
						pic.overlayWith(tiles[x+1, y+1].pic,transGradient);
					}
					if (diagonalTransitions[2] != null){
						byte[,] gradTempA = diagonalTransitions[2].OverlapGradients[Constants.randomizer.Next(diagonalTransitions[2].OverlapGradients.Length)];
						byte[,] gradTempB = diagonalTransitions[2].OverlapGradients[Constants.randomizer.Next(diagonalTransitions[2].OverlapGradients.Length)];
						byte alphaA;
						byte alphaB;
						for (int j=0;j<Constants.TILE_PIXELS_V;j++) {
							for (int i=0;i<Constants.TILE_PIXELS_V;i++) {
								alphaA = gradTempA[i, j];
								alphaB = gradTempB[j, Constants.TILE_PIXELS_H-i-1];
								transGradient[i, j] = Math.Min(alphaA,alphaB);
							}
						}
						pic.overlayWith(tiles[x-1, y+1].pic,transGradient);
					}
					if (diagonalTransitions[3] != null){
						byte[,] gradTempA = diagonalTransitions[3].OverlapGradients[Constants.randomizer.Next(diagonalTransitions[3].OverlapGradients.Length)];
						byte[,] gradTempB = diagonalTransitions[3].OverlapGradients[Constants.randomizer.Next(diagonalTransitions[3].OverlapGradients.Length)];
						byte alphaA;
						byte alphaB;
						for (int j=0;j<Constants.TILE_PIXELS_V;j++) {
							for (int i=0;i<Constants.TILE_PIXELS_V;i++) {
								alphaA = gradTempA[i, Constants.TILE_PIXELS_V-j-1];
								alphaB = gradTempB[j, Constants.TILE_PIXELS_H-i-1];
								transGradient[i, j] = Math.Min(alphaA,alphaB);
							}
						}
						pic.overlayWith(tiles[x-1, y-1].pic,transGradient);
					}
					newPics[x, y] = pic;				   
				}

				// progress reporting
				if (keepInformed != null) {
					keepInformed.receiveStatusReport(progress, "creating transitions");
					progress+=chunk;
				}
			}
			for (int y=0;y<tiles.GetLength(1);y++)
				for (int x=0;x<tiles.GetLength(0);x++)
					tiles[x, y].pic=newPics[x, y];
		}

		/// <summary>
		/// True when (x, y) lies inside the grid; dimension 0 is x and dimension 1 is y, matching
		/// tiles[x, y].
		/// </summary>
		private static bool validCoord (Tile[,] tiles,int x, int y) {
			return (x>=0 && y>=0 && x<tiles.GetLength(0) && y<tiles.GetLength(1));
		}
	}
}
