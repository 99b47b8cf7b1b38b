/*
 * Holds a mining game's tile map as a flat row-major array of Tile records, plus a list of
 * boulders, and provides generation, binary save and load, digging, ladder placement, collision
 * and drawing over it. newMap or the stream constructor fills the grid, and both also write the
 * shared lantern arrays on Minor: ten slots, one for each of the ten blueprint tile types.
 * Gameplay calls dig, ladder and the collision methods each frame. dig and ladder change tiles,
 * spawn boulders and call updateEdges so that each tile's edge bits stay in step with its
 * neighbours. draw runs once per DrawLayer and reads those edge bits, each tile's random variant
 * and its damage, all through static textures that LoadContent must fill first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO;

namespace Miner
{
	public class World
	{
		/// <summary>
		/// Dirt background variants, indexed by a tile's random byte. LoadContent fills slots 0
		/// through randomDirt, so a length of 13 matches randomDirt + 1.
		/// </summary>
		static public Texture2D[] weakDirtTextures = new Texture2D[13];
		/// <summary>
		/// Indexed by TILE_TYPE value. LoadContent throws if any slot below TILE_TYPE.Count is
		/// still null, so a new tile type needs a texture assigned there.
		/// </summary>
		static public Texture2D[] tileTextures = new Texture2D[100]; // regular tile textures
		/// <summary>
		/// Indexed by DIRT_EDGES_IND values, while a tile's edge bits are tested with the separate
		/// DIRT_EDGES flags. draw pairs each flag with its matching index.
		/// </summary>
		static public Texture2D[] dirtEdgeTextures = new Texture2D[9];
		/// <summary>
		/// Corner fill pieces drawn on an open tile for each corner that has no concave edge. As
		/// draw uses them: 0 is top right, 1 top left, 2 bottom right, 3 bottom left.
		/// </summary>
		static public Texture2D[] dirtFilledTextures = new Texture2D[4];
		/// <summary>
		/// Pixel size of one tile, truncated after scaling; with gameScale 1.5 it is 48. Every
		/// pixel-to-tile conversion in this class divides by it, and its initial value is computed
		/// once when the type initialises.
		/// </summary>
		public static int tileSize = (int)(32f * Minor.gameScale);

		/// <summary>
		/// Number of dirt variants the constructor rolls from, giving each tile a random byte from
		/// 0 to 11. LoadContent also uses it as the last weakDirtTextures index.
		/// </summary>
		public const int randomDirt = 12;
		/// <summary>
		/// Row that newMap fills with the first barrier band. getBlueprintCount counts layer 1
		/// above this row and layer 2 strictly below it.
		/// </summary>
		public const int barrier1Depth = 250;
		/// <summary>
		/// Row of the second barrier band, and the exclusive lower limit for counting layer 2
		/// blueprints.
		/// </summary>
		public const int barrier2Depth = 600;

		int mapWidth;
		int mapHeight;
		/// <summary>
		/// Row-major grid: tile (x, y) lives at x + y * mapWidth, so mapWidth must be set before
		/// tileIndex is used.
		/// </summary>
		Tile[] tiles;
		/// <summary>
		/// Live rock and ladder boulders spawned by dig and ladder, or added through addBoulder.
		/// They are saved and loaded with the map, and update removes them once they set DeleteMe.
		/// </summary>
		private List<Boulder> boulders = new List<Boulder>();
		public static Texture2D damageTexture;
		public static Texture2D dirtParticleTexture;

		const bool mapFade = false;
		const bool mapWrap = false;
		/// <summary>
		/// Number of columns on each side that newMap and the loader force to ROCK. These columns
		/// are also left out of blueprint counting and of the barrier rows.
		/// </summary>
		public const int mapBorderSize = 2;


		/// <summary>
		/// Allocates a width-by-height grid in which every tile is EMPTY, with no edges, no damage
		/// and a random dirt variant; newMap must follow to give it terrain. With width 3 and
		/// height 2 the array has 6 entries.
		/// </summary>
		public World (int nMapWidth, int nMapHeight)
		{
			mapWidth = nMapWidth;
			mapHeight = nMapHeight;
			tiles = new Tile[mapWidth * mapHeight];

			for (int x = 0; x < mapWidth; x++)
			{
				for (int y = 0; y < mapHeight; y++)
				{
					tiles[tileIndex(x, y)].edges = 0;
					tiles[tileIndex(x, y)].damage = 0.0f;
					tiles[tileIndex(x, y)].type = (byte)TILE_TYPE.EMPTY;
					// NextDouble stays below 1, so the truncated product is 0 to randomDirt - 1,
					// always a valid weakDirtTextures index.
					tiles[tileIndex(x, y)].random = (byte)(Minor.rnd.NextDouble() * randomDirt);
				}
			}
		}
		/// <summary>
		/// Moves a blueprint that lies within five columns of either map edge to the first EMPTY or
		/// weak dirt tile in the same row, scanning from column 4. The old tile becomes ROCK, and
		/// the given lantern slot points at the new tile's centre. A blueprint away from the edges
		/// stays put, and its lantern is simply centred on it. Either way, the lantern radius
		/// becomes five tiles.
		/// </summary>
		private void fixBluePrintFromEdges(int x, int y, int blueprintLightIndex) {
			// Read before any write, so the blueprint type survives the old tile being overwritten
			// with ROCK.
			TILE_TYPE type = (TILE_TYPE) tiles[tileIndex(x, y)].type;

			// Near an edge; with worldWidth 100 that means x below 5, or x of 95 and up.
			if (x >= Minor.worldWidth - 5 || x < 5) {
				bool foundSpot = false;
				int i = 4;

				// If no suitable tile exists, the loop runs out with i at worldWidth - 4, and the
				// lantern is placed in that column.
				for (; i < Minor.worldWidth - 4; i++) {
					if (!foundSpot) {
						if (i > 0 && i < Minor.worldWidth) {
							if (tiles[tileIndex(i, y)].type == (byte)TILE_TYPE.EMPTY || tiles[tileIndex(i, y)].type == (byte)TILE_TYPE.DIRT_WEAK) {
								foundSpot = true;
								tiles[tileIndex(x, y)].type = (byte)TILE_TYPE.ROCK;
								tiles[tileIndex(i, y)].type = (byte)type;
								// A sapphire goes directly above the moved blueprint when that
								// tile is open or weak dirt. y - 1 is used without a row check, so
								// y must be at least 1.
								if (tiles[tileIndex(i, y - 1)].type == (byte)TILE_TYPE.EMPTY || tiles[tileIndex(i, y - 1)].type == (byte)TILE_TYPE.DIRT_WEAK) {
									tiles[tileIndex(i, y - 1)].type = (byte)TILE_TYPE.GEM_SAPHIRE;
								}
								break;
							}
						}
					}
				}
				// The lantern sits at the pixel centre of the tile the blueprint ended on; with
				// tileSize 32 and column 7, X is 7 * 32 + 16 = 240.
				Minor.lanternsPos[blueprintLightIndex].X = (float)(i*tileSize + tileSize/2);
				Minor.lanternsPos[blueprintLightIndex].Y = (float)(y * tileSize + tileSize / 2);
			}
			else {
				Minor.lanternsPos[blueprintLightIndex].X = (float)(x*tileSize + tileSize/2);
				Minor.lanternsPos[blueprintLightIndex].Y = (float)(y * tileSize + tileSize / 2);
			}
			Minor.lanternsDist[blueprintLightIndex] = tileSize * 5;

		}

		/// <summary>
		/// Counts one layer's blueprint tiles inside the non-border columns. Layer 1 counts the
		/// five BLUE_PRINT_1 types in rows above barrier1Depth. Layer 2 counts the five
		/// BLUE_PRINT_2 types in rows strictly between barrier1Depth and barrier2Depth. Any other
		/// layer number throws. A blueprint sitting in the other layer's row range, or on a barrier
		/// row, is not counted.
		/// </summary>
		public int getBlueprintCount(int blueprintLayer) {
			if (blueprintLayer < 1 || blueprintLayer > 2) {
				throw new Exception("blue print layer invalid");
			}
			int blueprintCount = 0;

			// Bounds come from Minor.worldWidth and worldHeight, so these must match this map's
			// dimensions.
			for (int x = 0; x < Minor.worldWidth; x++)
			{
				for (int y = 0; y < Minor.worldHeight; y++)
				{
					if (blueprintLayer == 1)
					{
						if (x >= mapBorderSize && x < Minor.worldWidth - mapBorderSize && y < barrier1Depth)
						{
							if (tiles[tileIndex(x, y)].type == (byte)TILE_TYPE.BLUE_PRINT_1_1)
							{
								blueprintCount++;
							}
							else if (tiles[tileIndex(x, y)].type == (byte)TILE_TYPE.BLUE_PRINT_1_2)
							{
								blueprintCount++;
							}
							else if (tiles[tileIndex(x, y)].type == (byte)TILE_TYPE.BLUE_PRINT_1_3)
							{
								blueprintCount++;
							}
							else if (tiles[tileIndex(x, y)].type == (byte)TILE_TYPE.BLUE_PRINT_1_4)
							{
								blueprintCount++;
							}
							else if (tiles[tileIndex(x, y)].type == (byte)TILE_TYPE.BLUE_PRINT_1_5)
							{
								blueprintCount++;
							}
						}
					}
					else if (blueprintLayer == 2)
					{
						if (x >= mapBorderSize && x < Minor.worldWidth - mapBorderSize && y > barrier1Depth && y < barrier2Depth)
						{
							if (tiles[tileIndex(x, y)].type == (byte)TILE_TYPE.BLUE_PRINT_2_5)
							{
								blueprintCount++;
							}
							else if (tiles[tileIndex(x, y)].type == (byte)TILE_TYPE.BLUE_PRINT_2_4)
							{
								blueprintCount++;
							}
							else if (tiles[tileIndex(x, y)].type == (byte)TILE_TYPE.BLUE_PRINT_2_1)
							{
								blueprintCount++;
							}
							else if (tiles[tileIndex(x, y)].type == (byte)TILE_TYPE.BLUE_PRINT_2_3)
							{
								blueprintCount++;
							}
							else if (tiles[tileIndex(x, y)].type == (byte)TILE_TYPE.BLUE_PRINT_2_2)
							{
								blueprintCount++;
							}
						}
					}
				}
			}
			return blueprintCount;
		}
	
		
		/// <summary>
		/// Reads a map written by saveData. The layout is width, height and tile count, then for
		/// each tile an edges byte, a damage float, a type byte and a random byte, then a boulder
		/// count with each boulder's own data, then a trailing flag. Afterwards it rebuilds every
		/// lantern from the blueprint tiles it finds and forces the border columns to ROCK.
		/// </summary>
		public World (ref FileStream fs)
		{

			// The reader is not closed here, so the stream stays open for Boulder.loadData and for
			// the caller.
			BinaryReader br = new BinaryReader(fs);
			mapWidth = br.ReadInt32();
			mapHeight = br.ReadInt32();
			tiles = new Tile[mapWidth * mapHeight];
			
			// Tiles are filled up to the stored count. If the count is below width times height,
			// the remaining tiles stay zeroed; if it is above, the array index throws
			// IndexOutOfRangeException.
			int len = br.ReadInt32();
			{
				for (int i = 0; i < len; i++) {
					tiles[i].edges = br.ReadByte();
					tiles[i].damage= br.ReadSingle();
					tiles[i].type = br.ReadByte();
					tiles[i].random = br.ReadByte();
				}
			}

			int boulderCount = br.ReadInt32();
			for (int i = 0; i < boulderCount; i++) {
				// Each boulder is created as Dirt, and then loadData reads its saved data from the
				// same stream, starting right after the tile block.
				Boulder boulder = new Boulder(BoulderType.Dirt);
				boulder.loadData(ref fs);
				boulders.Add(boulder);
			}



			// Consumes the flag that saveData writes after the boulders, so the stream position
			// ends where saveData finished.
			bool loaded = br.ReadBoolean();

			//load torches
			for (int i = 0; i < Minor.lanternsPos.Length; i++) {
				// Every lantern is parked off screen at (-100, -100) with zero radius, so only
				// blueprints still present in the loaded map get a lantern from the scan below.
				Minor.lanternsPos[i].X = -100;
				Minor.lanternsPos[i].Y = -100;
				Minor.lanternsDist[i] = 0.0f;
			}


			// Scans column by column. Each blueprint type owns a fixed lantern slot: 1_1 to 1_5
			// use slots 0 to 4, and 2_1 to 2_5 use slots 5 to 9. A blueprint that
			// fixBluePrintFromEdges moved rightward is met again at its new column, where it is
			// away from the edges and keeps its place.
			for (int x = 0; x < Minor.worldWidth; x++)
			{
				for (int y = 0; y < Minor.worldHeight; y++)
				{
					if (tiles[tileIndex(x, y)].type == (byte)TILE_TYPE.BLUE_PRINT_1_1)
					{
						Minor.lanternsPos[0].X = (float)(x * tileSize + tileSize / 2);
						Minor.lanternsPos[0].Y = (float)(y * tileSize + tileSize / 2);
						Minor.lanternsDist[0] = tileSize * 5;
						fixBluePrintFromEdges(x, y, 0);
					}
					else if (tiles[tileIndex(x, y)].type == (byte)TILE_TYPE.BLUE_PRINT_1_2) {
						Minor.lanternsPos[1].X = (float)(x * tileSize + tileSize / 2);
						Minor.lanternsPos[1].Y = (float)(y * tileSize + tileSize / 2);
						Minor.lanternsDist[1] = tileSize * 5;
						fixBluePrintFromEdges(x, y, 1);
					}
					else if (tiles[tileIndex(x, y)].type == (byte)TILE_TYPE.BLUE_PRINT_1_3) {
						Minor.lanternsPos[2].X = (float)(x * tileSize + tileSize / 2);
						Minor.lanternsPos[2].Y = (float)(y * tileSize + tileSize / 2);
						Minor.lanternsDist[2] = tileSize * 5;
						fixBluePrintFromEdges(x, y, 2);
					}
					else if (tiles[tileIndex(x, y)].type == (byte)TILE_TYPE.BLUE_PRINT_1_4) {
						Minor.lanternsPos[3].X = (float)(x * tileSize + tileSize / 2);
						Minor.lanternsPos[3].Y = (float)(y * tileSize + tileSize / 2);
						Minor.lanternsDist[3] = tileSize * 5;
						fixBluePrintFromEdges(x, y, 3);
					}
					else if (tiles[tileIndex(x,y)].type == (byte)TILE_TYPE.BLUE_PRINT_1_5) {
						Minor.lanternsPos[4].X = (float)(x * tileSize + tileSize / 2);
						Minor.lanternsPos[4].Y = (float)(y * tileSize + tileSize / 2);
						Minor.lanternsDist[4] = tileSize * 5;
						fixBluePrintFromEdges(x, y, 4);
					}
					else if (tiles[tileIndex(x, y)].type == (byte)TILE_TYPE.BLUE_PRINT_2_1)
					{
						// BLUE_PRINT_2_1 repeats the fixBluePrintFromEdges steps inline for
						// lantern slot 5, with the same scan, ROCK replacement and sapphire
						// placement.
						if (x >= Minor.worldWidth - 5 || x < 5)
						{
							bool foundSpot = false;
							int i = 4;
							for (; i < Minor.worldWidth - 4; i++)
							{
								if (!foundSpot)
								{
									if (i > 0 && i < Minor.worldWidth)
									{
										if (tiles[tileIndex(i, y)].type == (byte)TILE_TYPE.EMPTY || tiles[tileIndex(i, y)].type == (byte)TILE_TYPE.DIRT_WEAK)
										{
											foundSpot = true;
											tiles[tileIndex(x, y)].type = (byte)TILE_TYPE.ROCK;
											tiles[tileIndex(i, y)].type = (byte)TILE_TYPE.BLUE_PRINT_2_1;
											if (tiles[tileIndex(i, y - 1)].type == (byte)TILE_TYPE.EMPTY || tiles[tileIndex(i, y - 1)].type == (byte)TILE_TYPE.DIRT_WEAK)
											{
												tiles[tileIndex(i, y - 1)].type = (byte)TILE_TYPE.GEM_SAPHIRE;
											}
											break;
										}
									}
								}
							}
							Minor.lanternsPos[5].X = (float)(i * tileSize + tileSize / 2);
							Minor.lanternsPos[5].Y = (float)(y * tileSize + tileSize / 2);
						}
						else
						{
							Minor.lanternsPos[5].X = (float)(x * tileSize + tileSize / 2);
							Minor.lanternsPos[5].Y = (float)(y * tileSize + tileSize / 2);
						}
						Minor.lanternsDist[5] = tileSize * 5;
					}
					else if (tiles[tileIndex(x, y)].type == (byte)TILE_TYPE.BLUE_PRINT_2_2)
					{
						Minor.lanternsPos[6].X = (float)(x * tileSize + tileSize / 2);
						Minor.lanternsPos[6].Y = (float)(y * tileSize + tileSize / 2);
						Minor.lanternsDist[6] = tileSize * 5;
						fixBluePrintFromEdges(x, y, 6);
					}
					else if (tiles[tileIndex(x, y)].type == (byte)TILE_TYPE.BLUE_PRINT_2_3)
					{
						Minor.lanternsPos[7].X = (float)(x * tileSize + tileSize / 2);
						Minor.lanternsPos[7].Y = (float)(y * tileSize + tileSize / 2);
						Minor.lanternsDist[7] = tileSize * 5;
						fixBluePrintFromEdges(x, y, 7);
					}
					else if (tiles[tileIndex(x, y)].type == (byte)TILE_TYPE.BLUE_PRINT_2_4)
					{
						Minor.lanternsPos[8].X = (float)(x * tileSize + tileSize / 2);
						Minor.lanternsPos[8].Y = (float)(y * tileSize + tileSize / 2);
						Minor.lanternsDist[8] = tileSize * 5;
						fixBluePrintFromEdges(x, y, 8);
					}
					else if (tiles[tileIndex(x, y)].type == (byte)TILE_TYPE.BLUE_PRINT_2_5)
					{
						Minor.lanternsPos[9].X = (float)(x * tileSize + tileSize / 2);
						Minor.lanternsPos[9].Y = (float)(y * tileSize + tileSize / 2);
						Minor.lanternsDist[9] = tileSize * 5;
						fixBluePrintFromEdges(x, y, 9);
					}
					// Border columns become ROCK only after the blueprint check on the same tile,
					// so a blueprint in a border column has already been relocated by then.
					if (x < mapBorderSize || x >= mapWidth - mapBorderSize) {
						tiles[tileIndex(x, y)].type = (byte)TILE_TYPE.ROCK;	
					}
				}
			}




			
		}
		/// <summary>
		/// Writes the layout that the stream constructor reads, in the same order: width, height,
		/// tile count, the four fields of each tile (7 bytes per tile), the boulder count, each
		/// boulder's own data, and a false flag. A 100 by 50 map takes 12 + 5000 * 7 = 35012 bytes
		/// before the boulder data.
		/// </summary>
		public void saveData (ref FileStream fs)
		{

			BinaryWriter bw = new BinaryWriter(fs);
			bw.Write(mapWidth);
			bw.Write(mapHeight);
			bw.Write(tiles.Length);
			for (int i = 0; i < tiles.Length; i++) {
				bw.Write(tiles[i].edges);
				bw.Write(tiles[i].damage);
				bw.Write(tiles[i].type);
				bw.Write(tiles[i].random);
			}

			bw.Write(boulders.Count);
			for (int i = 0; i < boulders.Count; i++) {
				boulders[i].saveData(ref fs);
			}



			bool edited = false;
			bw.Write(edited);

		}
		/// <summary>
		/// Returns the live list itself, so a caller that adds or removes entries changes this
		/// world's boulders.
		/// </summary>
		public List<Boulder> getBoulders()
		{
			return boulders;
		}

		/// <summary>
		/// Resolves the player against every non-ladder boulder it intersects, and returns whether
		/// any did intersect. The player either lands on top of the boulder or is shoved sideways
		/// into the next tile column. If that column is solid at the player's row, the player is
		/// killed.
		/// </summary>
		public bool isBoulderHittingPlayer(Player player) {
			bool boulderHit = false;
			// Declared outside the loop, so once the player lands on one boulder, later boulders
			// in the same call no longer push it sideways.
			bool landedOnBoulder = false;
			Rectangle playerRect = player.getRectangle();
			for (int i = 0; i < boulders.Count; i++) {
				if (boulders[i].type != BoulderType.Ladder) {
					if (boulders[i].getRectangle().Intersects(playerRect))
					{
						boulderHit = true;
						// Counts as landing when the player's feet are above a point one third of
						// the way down the boulder. With the boulder at Y 320 and height 32, feet
						// above 330.67 land, and the player is set to Y 320 minus its own height.
						if (boulders[i].position.Y + boulders[i].size.Y / 3.0f > player.position.Y + player.size.Y)
						{
							player.velocity.Y = 0.0f;
							player.position.Y = boulders[i].position.Y - player.size.Y;
							landedOnBoulder = true;
						}
						if (!landedOnBoulder) {
							// Sideways target: the boulder's column, moved one step toward the
							// side where the player's centre lies. At tileSize 32, a boulder at X
							// 320 with the player centred to its right gives column 11; for a
							// 24-pixel-wide player, X becomes 352 + 4 = 356.
							int xSpot = (int)boulders[i].position.X / World.tileSize;
							if (player.position.X + player.size.X / 2.0f > boulders[i].position.X + boulders[i].size.X / 2.0f)
							{
								xSpot++;
							}
							else
							{
								xSpot--;
							}
							player.position.X = xSpot * World.tileSize;
							player.position.X += (World.tileSize - (int)player.size.X)/2;
							int player_ySpot = (int)player.position.Y / World.tileSize;
							
							// The target tile at the player's current row is solid, so there is no
							// room, and the player dies with DiedByBoulder set.
							if (Minor.tileData[tiles[tileIndex(xSpot, player_ySpot)].type].isSolid) {
								player.DiedByBoulder = true;
								player.kill();
							}
							else if (objectMapSolidOverlap(player)) {
								
								// The player overlaps solid map after the push, so it is moved to
								// the centre of a non-solid tile in the 3 by 3 block around the
								// target. Each open tile found overwrites the previous choice, so
								// the last one in x-then-y order wins. If none is open, the pushed
								// position stands.
								for (int pos_x = xSpot - 1; pos_x <= xSpot + 1; pos_x++) {
									for (int pos_y = player_ySpot - 1; pos_y <= player_ySpot + 1; pos_y++) {
										if (!Minor.tileData[tiles[tileIndex(pos_x, pos_y)].type].isSolid) {
											player.position.X = pos_x * World.tileSize;
											player.position.X += (World.tileSize - (int)player.size.X) / 2;
											player.position.Y = pos_y * World.tileSize;
											player.position.Y += (World.tileSize - (int)player.size.Y) / 2;
										}
									}
								}
							}
						}
					}
				}
			}
			return boulderHit;

		}
		/// <summary>
		/// Fills every static texture table from the content pipeline, and must run before any
		/// draw. Several tile types share one asset. The null check covers only tileTextures
		/// indices below TILE_TYPE.Count.
		/// </summary>
		public static void LoadContent (ContentManager Content)
		{
			tileTextures[(int)TILE_TYPE.EMPTY] = Content.Load<Texture2D>("tiles/empty");
			tileTextures[(int)TILE_TYPE.DIRT_STRONG] = Content.Load<Texture2D>("tiles/dirt_strong");
			tileTextures[(int)TILE_TYPE.DIRT_WEAK] = Content.Load<Texture2D>("tiles/dirt_weak_0");
			tileTextures[(int)TILE_TYPE.GEM_LARGE] = Content.Load<Texture2D>("resources/gem_large");
			tileTextures[(int)TILE_TYPE.GEM_SMALL] = Content.Load<Texture2D>("resources/gem_small");
			tileTextures[(int)TILE_TYPE.GEM_EMERALD] = Content.Load<Texture2D>("resources/gem_emerald_small");
			tileTextures[(int)TILE_TYPE.GEM_RUBY] = Content.Load<Texture2D>("resources/gem_ruby_Medium");
			tileTextures[(int)TILE_TYPE.GEM_SAPHIRE] = Content.Load<Texture2D>("resources/gem_Saphire_Large");
			tileTextures[(int)TILE_TYPE.GEM_DIAMOND] = Content.Load<Texture2D>("resources/gem_Diamond_Large");
			tileTextures[(int)TILE_TYPE.COPPER] = Content.Load<Texture2D>("resources/copper_ore");
			tileTextures[(int)TILE_TYPE.TIN] = Content.Load<Texture2D>("resources/tin_ore");
			tileTextures[(int)TILE_TYPE.IRON] = Content.Load<Texture2D>("resources/iron_ore");
			tileTextures[(int)TILE_TYPE.COBALT] = Content.Load<Texture2D>("resources/cobalt_ore");
			tileTextures[(int)TILE_TYPE.SILVER] = Content.Load<Texture2D>("resources/silver_ore");
			tileTextures[(int)TILE_TYPE.TITANIUM] = Content.Load<Texture2D>("resources/titanium_ore");
			tileTextures[(int)TILE_TYPE.AURORALITE] = Content.Load<Texture2D>("resources/auroralite_ore");
			tileTextures[(int)TILE_TYPE.INCEDIOLITE] = Content.Load<Texture2D>("resources/incediolite_ore");
			tileTextures[(int)TILE_TYPE.HORRORLITE] = Content.Load<Texture2D>("resources/horrorlite_ore");
			tileTextures[(int)TILE_TYPE.MYTHOLITE] = Content.Load<Texture2D>("resources/mytholite_ore");
			tileTextures[(int)TILE_TYPE.ROYALITE] = Content.Load<Texture2D>("resources/royalite_ore");
			tileTextures[(int)TILE_TYPE.DEATHIUM] = Content.Load<Texture2D>("resources/deathium_ore");
			tileTextures[(int)TILE_TYPE.TOXIUM] = Content.Load<Texture2D>("resources/toxium_ore");			
			tileTextures[(int)TILE_TYPE.INFERNALITE] = Content.Load<Texture2D>("resources/infernalite_ore");	
			tileTextures[(int)TILE_TYPE.GOLD_SMALL] = Content.Load<Texture2D>("resources/gold_small");	
			tileTextures[(int)TILE_TYPE.GOLD_LARGE] = Content.Load<Texture2D>("resources/gold_small");
			tileTextures[(int)TILE_TYPE.GRASS] = Content.Load<Texture2D>("tiles/grass_roots");
			tileTextures[(int)TILE_TYPE.GRASS_TALL] = Content.Load<Texture2D>("tiles/grass");

			tileTextures[(int)TILE_TYPE.EMPTY_UNKNOWN] = Content.Load<Texture2D>("tiles/empty");
			tileTextures[(int)TILE_TYPE.LADDER] = Content.Load<Texture2D>("items/ladder");
			tileTextures[(int)TILE_TYPE.ROCK] = Content.Load<Texture2D>("tiles/rock");
			tileTextures[(int)TILE_TYPE.SKY] = Content.Load<Texture2D>("tiles/empty");
			tileTextures[(int)TILE_TYPE.START] = Content.Load<Texture2D>("tiles/empty");

			tileTextures[(int)TILE_TYPE.BLUE_PRINT_1_1] = Content.Load<Texture2D>("items/blueprint");
			tileTextures[(int)TILE_TYPE.BLUE_PRINT_1_2] = Content.Load<Texture2D>("items/blueprint");
			tileTextures[(int)TILE_TYPE.BLUE_PRINT_1_3] = Content.Load<Texture2D>("items/blueprint");
			tileTextures[(int)TILE_TYPE.BLUE_PRINT_1_4] = Content.Load<Texture2D>("items/blueprint");
			tileTextures[(int)TILE_TYPE.BLUE_PRINT_1_5] = Content.Load<Texture2D>("items/blueprint");
			tileTextures[(int)TILE_TYPE.BLUE_PRINT_2_1] = Content.Load<Texture2D>("items/blueprint");
			tileTextures[(int)TILE_TYPE.BLUE_PRINT_2_2] = Content.Load<Texture2D>("items/blueprint");
			tileTextures[(int)TILE_TYPE.BLUE_PRINT_2_3] = Content.Load<Texture2D>("items/blueprint");
			tileTextures[(int)TILE_TYPE.BLUE_PRINT_2_4] = Content.Load<Texture2D>("items/blueprint");
			tileTextures[(int)TILE_TYPE.BLUE_PRINT_2_5] = Content.Load<Texture2D>("items/blueprint");
			tileTextures[(int)TILE_TYPE.BARRIER_1] = Content.Load<Texture2D>("tiles/barrier");
			tileTextures[(int)TILE_TYPE.BARRIER_2] = Content.Load<Texture2D>("tiles/barrier");
			tileTextures[(int)TILE_TYPE.TELEPORTER] = Content.Load<Texture2D>("scenery/teleporter");
			
			// check all textures loaded
			for (int i = 0; i < (int)TILE_TYPE.Count; i++) {
				// A null slot means some TILE_TYPE value below Count has no texture assigned
				// above, so this throws at load rather than at draw time.
				if (tileTextures[i] == null)
				{
					throw new Exception("Texture has not been given.");
				}
			}

			World.weakDirtTextures[0] = Content.Load<Texture2D>("tiles/dirt_weak_0");
			World.weakDirtTextures[1] = Content.Load<Texture2D>("tiles/dirt_weak_1");
			World.weakDirtTextures[2] = Content.Load<Texture2D>("tiles/dirt_weak_2");
			World.weakDirtTextures[3] = Content.Load<Texture2D>("tiles/dirt_weak_3");
			World.weakDirtTextures[4] = Content.Load<Texture2D>("tiles/dirt_weak_4");
			World.weakDirtTextures[5] = Content.Load<Texture2D>("tiles/dirt_weak_5");

			World.weakDirtTextures[6] = Content.Load<Texture2D>("tiles/dirt_weak_6");
			World.weakDirtTextures[7] = Content.Load<Texture2D>("tiles/dirt_weak_7");
			World.weakDirtTextures[8] = Content.Load<Texture2D>("tiles/dirt_weak_8");
			World.weakDirtTextures[9] = Content.Load<Texture2D>("tiles/dirt_weak_9");
			World.weakDirtTextures[10] = Content.Load<Texture2D>("tiles/dirt_weak_10");
			World.weakDirtTextures[11] = Content.Load<Texture2D>("tiles/dirt_weak_11");
			World.weakDirtTextures[World.randomDirt] = Content.Load<Texture2D>("tiles/dirt_weak_12");

			World.dirtFilledTextures[0] = Content.Load<Texture2D>("tiles/dirt_weak_trfilled");
			World.dirtFilledTextures[1] = Content.Load<Texture2D>("tiles/dirt_weak_tlfilled");
			World.dirtFilledTextures[2] = Content.Load<Texture2D>("tiles/dirt_weak_brfilled");
			World.dirtFilledTextures[3] = Content.Load<Texture2D>("tiles/dirt_weak_blfilled");



			World.dirtEdgeTextures[(int)DIRT_EDGES_IND.DE_CONCAVE_TOP_RIGHT] = Content.Load<Texture2D>("tiles/dirt_weak_trconcave");
			World.dirtEdgeTextures[(int)DIRT_EDGES_IND.DE_CONCAVE_TOP_LEFT] = Content.Load<Texture2D>("tiles/dirt_weak_tlconcave");
			World.dirtEdgeTextures[(int)DIRT_EDGES_IND.DE_CONCAVE_BOTTOM_RIGHT] = Content.Load<Texture2D>("tiles/dirt_weak_brconcave");
			World.dirtEdgeTextures[(int)DIRT_EDGES_IND.DE_CONCAVE_BOTTOM_LEFT] = Content.Load<Texture2D>("tiles/dirt_weak_blconcave");
			World.dirtEdgeTextures[(int)DIRT_EDGES_IND.DE_CONVEX_TOP_RIGHT] = Content.Load<Texture2D>("tiles/dirt_weak_trconvex");
			World.dirtEdgeTextures[(int)DIRT_EDGES_IND.DE_CONVEX_TOP_LEFT] = Content.Load<Texture2D>("tiles/dirt_weak_tlconvex");
			World.dirtEdgeTextures[(int)DIRT_EDGES_IND.DE_CONVEX_BOTTOM_RIGHT] = Content.Load<Texture2D>("tiles/dirt_weak_brconvex");
			World.dirtEdgeTextures[(int)DIRT_EDGES_IND.DE_CONVEX_BOTTOM_LEFT] = Content.Load<Texture2D>("tiles/dirt_weak_blconvex");


			damageTexture = Content.Load<Texture2D>("tiles/damage");
			dirtParticleTexture = Content.Load<Texture2D>("scenery/dirt_part");
		}
		/// <summary>
		/// Returns true at the first boulder of exactly the given type whose rectangle intersects
		/// the object's; boulders of other types are ignored.
		/// </summary>
		public bool isBoulderHittingObject(Obj ob, BoulderType type) {
			Rectangle rect = ob.getRectangle();

			for (int i = 0; i < boulders.Count; i++) {
				if (boulders[i].type == type) {
					if (boulders[i].getRectangle().Intersects(rect)) {
						return true;
					}
				}
			}
			return false;
		}
		public void addBoulder(Boulder boulder) {
			boulders.Add(boulder);
		}
		/// <summary>
		/// Advances every boulder with this world, and drops those that set DeleteMe during their
		/// own update.
		/// </summary>
		public void update (float deltaTime)
		{
			for (int i = 0; i < boulders.Count; i++)
			{
				boulders[i].update(deltaTime, this);
				if (boulders[i].DeleteMe)
				{
					boulders.RemoveAt(i);
					// Stepping back after RemoveAt stops the next boulder, now shifted into slot
					// i, from being skipped.
					i--;
				}
			}
		}
		/// <summary>
		/// Sums half of each item's value, with integer division per tile, over every resource tile
		/// in rows top to bottom inclusive, across all columns. A tile counts when its tileData
		/// gives an item other than None or Count. Two tiles whose items are worth 5 contribute 2
		/// each, 4 in all. top and bottom must be valid rows.
		/// </summary>
		public int getTotalResourceValue(int top, int bottom) {
			int totalValue = 0;
			for (int x = 0; x < mapWidth; x++) {
				for (int y = top; y <= bottom; y++) {
					int type = tiles[x + y * mapWidth].type;
					if (Minor.tileData[type].itemGiven != Items.None && Minor.tileData[type].itemGiven != Items.Count) {
						Item item = new Item(Minor.tileData[type].itemGiven);
						totalValue += item.value / 2;
					}
				}			
			}
			return totalValue;
		}
		/// <summary>
		/// Row-major index with no bounds check; an x of -1 at row 5 gives the index of the last
		/// column of row 4.
		/// </summary>
		int tileIndex (int x, int y)
		{
			return (x + y * mapWidth);
		}
		/// <summary>
		/// Coordinates outside the world count as not filled. Filled means any type except EMPTY,
		/// EMPTY_UNKNOWN, LADDER, SKY, TELEPORTER and START, so rock, dirt, ores, both grass types,
		/// blueprints and barriers all count.
		/// </summary>
		public bool isTileFilled (int x, int y)
		{
			if (x >= 0 && y >= 0 && x < Minor.worldWidth && y < Minor.worldHeight) {
				int index = tileIndex(x, y);

				// filters
				if (tiles[index].type == (byte)TILE_TYPE.EMPTY ||
					tiles[index].type == (byte)TILE_TYPE.EMPTY_UNKNOWN ||
					tiles[index].type == (byte)TILE_TYPE.LADDER ||
					tiles[index].type == (byte)TILE_TYPE.SKY ||
					tiles[index].type == (byte)TILE_TYPE.TELEPORTER ||
					tiles[index].type == (byte)TILE_TYPE.START) {
					return false;
				}
				return true;
			} else {
				return false;
			}
		}
		/// <summary>
		/// Recomputes one tile's edge bits from its eight neighbours; tiles on the outermost ring
		/// keep edges of 0. An open tile gets a concave corner bit when both orthogonal neighbours
		/// at that corner are filled. A filled tile gets a convex bit when both orthogonal
		/// neighbours and the diagonal at that corner are all open.
		/// </summary>
		public void updateEdge (int x, int y)
		{
			int index = tileIndex(x, y);
			tiles[index].edges = 0;

			if (x > 0 && y > 0 && x < mapWidth - 1 && y < mapHeight - 1) {
				// single edge piece
				if (!isTileFilled(x, y)) {
					// Example: an open tile with filled tiles above and to the left, but open
					// tiles below and to the right, ends with only DE_CONCAVE_TOP_LEFT set.
					if (isTileFilled(x, y - 1) && isTileFilled(x - 1, y)) {
						tiles[index].edges |= (byte)DIRT_EDGES.DE_CONCAVE_TOP_LEFT;
					}
					if (isTileFilled(x, y + 1) && isTileFilled(x - 1, y)) {
						tiles[index].edges |= (byte)DIRT_EDGES.DE_CONCAVE_BOTTOM_LEFT;
					}
					if (isTileFilled(x, y + 1) && isTileFilled(x + 1, y)) {
						tiles[index].edges |= (byte)DIRT_EDGES.DE_CONCAVE_BOTTOM_RIGHT;
					}
					if (isTileFilled(x, y - 1) && isTileFilled(x + 1, y)) {
						tiles[index].edges |= (byte)DIRT_EDGES.DE_CONCAVE_TOP_RIGHT;
					}
				}
				else {

					// The diagonal is checked only for convex corners, so a filled tile with open
					// sides but a filled diagonal gets no rounded corner there.
					if (!isTileFilled(x, y - 1) && !isTileFilled(x - 1, y) && !isTileFilled(x - 1, y - 1)) {
						tiles[index].edges |= (byte)DIRT_EDGES.DE_CONVEX_TOP_LEFT;
					}
					if (!isTileFilled(x, y + 1) && !isTileFilled(x - 1, y) && !isTileFilled(x - 1, y + 1)) {
						tiles[index].edges |= (byte)DIRT_EDGES.DE_CONVEX_BOTTOM_LEFT;
					}
					if (!isTileFilled(x, y + 1) && !isTileFilled(x + 1, y) && !isTileFilled(x + 1, y + 1)) {
						tiles[index].edges |= (byte)DIRT_EDGES.DE_CONVEX_BOTTOM_RIGHT;
					}
					if (!isTileFilled(x, y - 1) && !isTileFilled(x + 1, y) && !isTileFilled(x + 1, y - 1)) {
						tiles[index].edges |= (byte)DIRT_EDGES.DE_CONVEX_TOP_RIGHT;
					}
				}
			}
		}
		/// <summary>
		/// Applies the same rules as updateEdge to the 5 by 3 block from x - 2 to x + 2 and from y
		/// - 1 to y + 1. This refreshes the neighbours whose corners depend on a changed tile.
		/// </summary>
		public void updateEdges (int x, int y)
		{
			int index;
			for (int x1 = x - 2; x1 <= x + 2; x1++) {
				int modx1 = x1;
				// Columns fold modulo mapWidth - 1; with mapWidth 100, x1 = -1 becomes 98 and x1 =
				// 100 becomes 1. Rows are not folded; the interior check below skips rows out of
				// range.
				if (modx1 < 0) {
					modx1 += (mapWidth - 1);
				}
				modx1 %= (mapWidth - 1);
				for (int y1 = y - 1; y1 <= y + 1; y1++) {

					index = tileIndex(modx1, y1);
					if (modx1 > 0 && y1 > 0 && modx1 < mapWidth - 1 && y1 < mapHeight - 1) {
						tiles[index].edges = 0;
						// single edge piece
						if (!isTileFilled(modx1, y1)) {
							if (isTileFilled(modx1, y1 - 1) && isTileFilled(modx1 - 1, y1)) {
								tiles[index].edges |= (byte)DIRT_EDGES.DE_CONCAVE_TOP_LEFT;
							}
							if (isTileFilled(modx1, y1 + 1) && isTileFilled(modx1 - 1, y1)) {
								tiles[index].edges |= (byte)DIRT_EDGES.DE_CONCAVE_BOTTOM_LEFT;
							}
							if (isTileFilled(modx1, y1 + 1) && isTileFilled(modx1 + 1, y1)) {
								tiles[index].edges |= (byte)DIRT_EDGES.DE_CONCAVE_BOTTOM_RIGHT;
							}
							if (isTileFilled(modx1, y1 - 1) && isTileFilled(modx1 + 1, y1)) {
								tiles[index].edges |= (byte)DIRT_EDGES.DE_CONCAVE_TOP_RIGHT;
							}

							tiles[index].edges = (byte)(tiles[index].edges);
						} else {

							if (!isTileFilled(modx1, y1 - 1) && !isTileFilled(modx1 - 1, y1) && !isTileFilled(modx1 - 1, y1 - 1)) {
								tiles[index].edges |= (byte)DIRT_EDGES.DE_CONVEX_TOP_LEFT;
							}
							if (!isTileFilled(modx1, y1 + 1) && !isTileFilled(modx1 - 1, y1) && !isTileFilled(modx1 - 1, y1 + 1)) {
								tiles[index].edges |= (byte)DIRT_EDGES.DE_CONVEX_BOTTOM_LEFT;
							}
							if (!isTileFilled(modx1, y1 + 1) && !isTileFilled(modx1 + 1, y1) && !isTileFilled(modx1 + 1, y1 + 1)) {
								tiles[index].edges |= (byte)DIRT_EDGES.DE_CONVEX_BOTTOM_RIGHT;
							}
							if (!isTileFilled(modx1, y1 - 1) && !isTileFilled(modx1 + 1, y1) && !isTileFilled(modx1 + 1, y1 - 1)) {
								tiles[index].edges |= (byte)DIRT_EDGES.DE_CONVEX_TOP_RIGHT;
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Reveals the tile under a pixel position by turning EMPTY_UNKNOWN into EMPTY; other types
		/// are left unchanged.
		/// </summary>
		public void uncoverUnknown (Vector2 position)
		{
			if(tiles[tileIndex((int)position.X / World.tileSize, (int)position.Y / World.tileSize)].type == (byte)TILE_TYPE.EMPTY_UNKNOWN) {
				tiles[tileIndex((int)position.X / World.tileSize, (int)position.Y / World.tileSize)].type = (byte)TILE_TYPE.EMPTY;
			}
		}
		/// <summary>
		/// Draws the tiles in view for one layer, then all boulders; the boulder pass runs on every
		/// call, whatever the layer. Objects draws grass, ladders and teleporters. Dirt draws the
		/// dirt variant under every tile. Empty draws open space and rounded dirt edges through the
		/// parallax effect. Full draws dirt, tile art, damage and barriers.
		/// </summary>
		public void draw (SpriteBatch spriteBatch, Vector2 camera, Vector2 cameraSize, DrawLayer drawLayer)
		{
			int sX, sY;

			// Visible range in tiles, widened by one column on the left and two tiles past the
			// view on the far sides. With camera (100, 64), a 640 by 480 view and tileSize 32,
			// columns 2 to 24 and rows 2 to 19 are drawn, clamped to the map.
			int xStart = (int)camera.X / tileSize;
			xStart--;
			int yStart = (int)camera.Y / tileSize;
			if (xStart < 0)
				xStart = 0;
			if (yStart < 0)
				yStart = 0;
			int xEnd = xStart + (int)cameraSize.X / tileSize + 2;
			int yEnd = yStart + (int)cameraSize.Y / tileSize + 2;
			if (xEnd >= mapWidth) {
				xEnd = mapWidth - 1;
			}
			if (yEnd >= mapHeight) {
				yEnd = mapHeight - 1;
			}


			Rectangle rect = new Rectangle();
			// The Empty layer first ends the caller's batch, so the batch must already be begun.
			// It then restarts the batch with wrap sampling and the emptyParallax effect, with the
			// empty texture in texture slot 1.
			if (drawLayer == DrawLayer.Empty) {
				// draw empty background
				spriteBatch.End();
				spriteBatch.GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
				spriteBatch.GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;

				// The effect offset is -camera / tileSize + 0.93 * camera / tileSize, a net of
				// -0.07 * camera / tileSize; at camera X 1000 and tileSize 32 that is -2.1875
				// tiles.
				Vector2 offset = new Vector2(-camera.X, -camera.Y);
				offset /= tileSize;
				offset += camera / tileSize * 0.93f;
				Minor.offsetParam.SetValue(offset);

				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
				spriteBatch.GraphicsDevice.Textures[1] = World.tileTextures[(int)TILE_TYPE.EMPTY];
				spriteBatch.GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
				spriteBatch.GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
				Minor.emptyParallax.Begin();
				Minor.emptyParallax.CurrentTechnique.Passes[0].Begin();
				

			}
			for (sX = xStart; sX <= xEnd; sX++) {
				rect.X = sX * tileSize - (int)camera.X;
				rect.Width = World.tileSize;

				for (sY = yStart; sY <= yEnd; sY++) {
					rect.Y = sY * tileSize - (int)camera.Y;
					rect.Height = World.tileSize;

					int index = tileIndex(sX, sY);

					// draw tile
					if (drawLayer == DrawLayer.Objects) {
						if (tiles[index].type == (byte)TILE_TYPE.GRASS || tiles[index].type == (byte)TILE_TYPE.GRASS_TALL) {
							spriteBatch.Draw(World.tileTextures[tiles[index].type], rect, Color.White);
						} else if (tiles[index].type == (byte)TILE_TYPE.LADDER || tiles[index].type == (byte)TILE_TYPE.TELEPORTER) {
							if (tiles[index].type == (byte)TILE_TYPE.TELEPORTER) {
								float oldScale = Sprite.scale;
								Sprite.scale = 0.75f;
								Minor.swirlSprite.draw(spriteBatch, new Vector2(rect.X, rect.Y), SpriteEffects.None);
								Sprite.scale = oldScale;
							}
							spriteBatch.Draw(World.tileTextures[tiles[index].type], rect, Color.White);
	
						}
					} else if (drawLayer == DrawLayer.Dirt) {
						// Tinted to 168 of 255 per channel, darker than the white used by the Full
						// layer.
						spriteBatch.Draw(World.weakDirtTextures[tiles[index].random], rect, new Color(168, 168, 168, 255));
					} else if (drawLayer == DrawLayer.Empty) {
						// Sky, unknown space and tall grass get no open-space art on this layer.
						if (tiles[index].type != (byte)TILE_TYPE.SKY
						    && tiles[index].type != (byte)TILE_TYPE.EMPTY_UNKNOWN
						    && tiles[index].type != (byte)TILE_TYPE.GRASS_TALL) {
							Color colour = Color.LightGray;
							// An open tile with no corner bits gets only the plain empty texture.
							if (tiles[index].edges == 0 && !isTileFilled(sX, sY)) {
								spriteBatch.Draw(World.tileTextures[(int)TILE_TYPE.EMPTY], rect, colour);
							}
							if (tiles[index].edges != 0) {
								int edges;
								// On an open tile with corner bits, each corner draws its concave
								// edge piece if the bit is set, or otherwise the matching
								// filled-corner piece, so all four quadrants are covered.
								if (!isTileFilled(sX, sY)) {
									edges = tiles[index].edges & (int)DIRT_EDGES.DE_CONCAVE_TOP_RIGHT;
									if (edges > 0) {
										spriteBatch.Draw(World.dirtEdgeTextures[(int)DIRT_EDGES_IND.DE_CONCAVE_TOP_RIGHT], rect, colour);
									} else {
										spriteBatch.Draw(World.dirtFilledTextures[0], rect, colour);
									}
									// tl edge
									edges = tiles[index].edges & (int)DIRT_EDGES.DE_CONCAVE_TOP_LEFT;
									if (edges > 0) {
										spriteBatch.Draw(World.dirtEdgeTextures[(int)DIRT_EDGES_IND.DE_CONCAVE_TOP_LEFT], rect, colour);
									} else {
										spriteBatch.Draw(World.dirtFilledTextures[1], rect, colour);
									}
									// bl edge
									edges = tiles[index].edges & (int)DIRT_EDGES.DE_CONCAVE_BOTTOM_LEFT;
									if (edges > 0) {
										spriteBatch.Draw(World.dirtEdgeTextures[(int)DIRT_EDGES_IND.DE_CONCAVE_BOTTOM_LEFT], rect, colour);
									} else {
										spriteBatch.Draw(World.dirtFilledTextures[3], rect, colour);
									}
									// br edge
									edges = tiles[index].edges & (int)DIRT_EDGES.DE_CONCAVE_BOTTOM_RIGHT;
									if (edges > 0) {
										spriteBatch.Draw(World.dirtEdgeTextures[(int)DIRT_EDGES_IND.DE_CONCAVE_BOTTOM_RIGHT], rect, colour);
									} else {
										spriteBatch.Draw(World.dirtFilledTextures[2], rect, colour);
									}
								} else {
									// tr edge
									edges = tiles[index].edges & (int)DIRT_EDGES.DE_CONVEX_TOP_RIGHT;
									if (edges > 0) {
										spriteBatch.Draw(World.dirtEdgeTextures[(int)DIRT_EDGES_IND.DE_CONVEX_TOP_RIGHT], rect, colour);
									}
									edges = tiles[index].edges & (int)DIRT_EDGES.DE_CONVEX_TOP_LEFT;
									if (edges > 0) {
										spriteBatch.Draw(World.dirtEdgeTextures[(int)DIRT_EDGES_IND.DE_CONVEX_TOP_LEFT], rect, colour);
									}
									
									edges = tiles[index].edges & (int)DIRT_EDGES.DE_CONVEX_BOTTOM_LEFT;
									if (edges > 0) {
										spriteBatch.Draw(World.dirtEdgeTextures[(int)DIRT_EDGES_IND.DE_CONVEX_BOTTOM_LEFT], rect, colour);
									}
									edges = tiles[index].edges & (int)DIRT_EDGES.DE_CONVEX_BOTTOM_RIGHT;
									if (edges > 0) {
										spriteBatch.Draw(World.dirtEdgeTextures[(int)DIRT_EDGES_IND.DE_CONVEX_BOTTOM_RIGHT], rect, colour);
									}
								}
							}
						}
					
					} else if (drawLayer == DrawLayer.Full) {
						Color colour = Color.White;
						// Every tile except sky and tall grass gets a dirt variant underneath its
						// own texture, drawn gray when the tile is EMPTY_UNKNOWN.
						if (tiles[index].type != (byte)TILE_TYPE.SKY && tiles[index].type != (byte)TILE_TYPE.GRASS_TALL) {
	
							Color col = Color.White;
							
							if (tiles[index].type == (byte)TILE_TYPE.EMPTY_UNKNOWN) {
								col = Color.Gray;
							}
							spriteBatch.Draw(World.weakDirtTextures[tiles[index].random], rect, col);
							rect.Width = World.tileSize;
							rect.Height = World.tileSize;
							SpriteEffects spriteEffect = SpriteEffects.None;
							// The types listed before default show only the dirt underlay; every
							// other type draws its texture on top.
							switch ((TILE_TYPE)tiles[index].type) {
							
							case TILE_TYPE.EMPTY:
								break;

							case TILE_TYPE.EMPTY_UNKNOWN: // 25
								break;

							
							case TILE_TYPE.START: // 23
								// prevents the below being drawn
								break;
							case TILE_TYPE.GRASS_TALL: // 24
								// prevents the below being drawn
								break;
							case TILE_TYPE.DIRT_WEAK: // 2
								// prevents the below being drawn
								break;
							case TILE_TYPE.SKY:
								// prevents the below being drawn
								break;
							
							default:
								Rectangle source = new Rectangle(0, 0, World.tileTextures[(int)tiles[index].type].Width, World.tileTextures[(int)tiles[index].type].Height);
								// Orientation comes from the tile's random byte. Above 5 flips
								// horizontally, except for GRASS; a ROCK above 8 flips vertically,
								// and above 10 it flips both ways. Within the constructor's range
								// of 0 to 11, a ROCK with random 11 is flipped both ways.
								if (tiles[index].random > 5 && tiles[index].type != (byte)TILE_TYPE.GRASS) {
									spriteEffect = SpriteEffects.FlipHorizontally;
									if (tiles[index].random > 8 && tiles[index].type == (byte) TILE_TYPE.ROCK) {
										spriteEffect = SpriteEffects.FlipVertically;
										if (tiles[index].random > 10) {
											spriteEffect = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
										}
									}
								}
								spriteBatch.Draw(World.tileTextures[tiles[index].type], rect, source, colour, 0.0f, new Vector2(0, 0), spriteEffect, 0.0f);
								break;
							}
							if (tiles[index].damage > 0.0f && Minor.tileData[tiles[index].type].isDrillable) {
								Rectangle damageRect = new Rectangle(0, 0, World.damageTexture.Width, World.damageTexture.Height);
								Color colour2 = Color.White;
								// The damage overlay's alpha rises from 15% to 100% as damage
								// approaches maxDamage; half damage gives 0.15 + 0.85 * 0.5 =
								// 0.575, which is alpha 146. The overlay is drawn twice, stacking
								// the blend.
								float percent = tiles[index].damage / Minor.tileData[tiles[index].type].maxDamage;
								percent *= 0.85f;
								percent += 0.15f;
								colour2.A = (byte)(255.0f * percent);

								spriteBatch.Draw(World.damageTexture, rect, damageRect, colour2, 0.0f, new Vector2(0, 0), spriteEffect, 0.0f);
								spriteBatch.Draw(World.damageTexture, rect, damageRect, colour2, 0.0f, new Vector2(0, 0), spriteEffect, 0.0f);									
								
							}
							
						}
						// Barrier art is drawn over everything else in this cell, even if the
						// tile's default texture was already drawn above.
						if (tiles[index].type == (byte)TILE_TYPE.BARRIER_1
						    || tiles[index].type == (byte)TILE_TYPE.BARRIER_2) {
							spriteBatch.Draw(World.tileTextures[tiles[index].type], rect, Color.White);
						}
					}
				}
			}
			
			// Ends the effect batch and begins a default one, so the caller gets back a begun
			// batch as on entry; texture slot 1 is cleared.
			if (drawLayer == DrawLayer.Empty) {
				spriteBatch.End();

				Minor.emptyParallax.CurrentTechnique.Passes[0].End();
				Minor.emptyParallax.End();

				spriteBatch.Begin();
				spriteBatch.GraphicsDevice.Textures[1] = null;
			}
			for (int i = 0; i < boulders.Count; i++)
			{
				boulders[i].draw(spriteBatch, camera, cameraSize);
			}
		}
		// returns true if a collision occured
		public bool objectMapSolidCollision (Obj ob, float deltaTime)
		{

			// Moves the object by its velocity one axis at a time, X first and then Y. On an axis
			// that ends in solid map, the move is undone and that velocity zeroed. The
			// tile-aligned positions computed in each branch are overwritten by the saved old
			// position. So the object ends at its pre-move coordinate on a blocked axis, except
			// when rising into a ceiling.
			int tile;
			bool hit = false;

			int sizeX = (int)ob.size.X / tileSize;
			sizeX *= tileSize;
			int sizeY = (int)ob.size.Y / tileSize;
			sizeY *= tileSize;


			// ------------------
			// Horizontal collision  
			// ------------------

			// apply velocity
			float old_posX = ob.position.X;
			// X is resolved first, so the Y test below uses the already settled X.
			ob.position.X += ob.velocity.X * deltaTime;

			if (mapSolidCollision((int)ob.position.X, (int)ob.position.Y, (int)ob.size.X, (int)ob.size.Y)) {
				int posX = (int)ob.position.X / tileSize;
				posX *= tileSize;
				posX += tileSize / 2;
				if (ob.position.X + ob.size.X / 2.0f > posX) {
					// colliding on right side
					tile = (int)ob.position.X / tileSize;
					ob.position.X = tile * tileSize;
					ob.position.X += (tileSize - ob.size.X);
					ob.position.X = old_posX;
					posX = (int)(ob.position.X + ob.size.X) / tileSize;
					
				} else {
					// colliding on left side
					tile = (int)ob.position.X / tileSize;
					tile++;
					ob.position.X = tile * tileSize;
					ob.position.X = old_posX;
					posX = (int)ob.position.X / tileSize;
					
				}
				ob.velocity.X = 0.0f;
				hit = true;
			}


			// ------------------
			// Vertical collision  
			// ------------------

			// apply velocity
			float old_posY = ob.position.Y;
			ob.touchingFloor = false;
			ob.position.Y += ob.velocity.Y * deltaTime;

			if (mapSolidCollision((int)ob.position.X, (int)ob.position.Y, (int)ob.size.X, (int)ob.size.Y)) {
				// If a thin 2-pixel probe down the object's centre is clear, only its sides are
				// blocked. X then snaps to the left edge of the tile column holding its centre,
				// which lines it up with that column.
				if (!mapSolidCollision((int)ob.position.X + (int)ob.size.X / 2, (int)ob.position.Y, 2, (int)ob.size.Y)) {
					int posX;
					posX = (int)ob.position.X + (int)ob.size.X / 2;
					posX /= tileSize;
					ob.position.X = posX * tileSize;
				}
				// Falling into something sets touchingFloor and restores the pre-move Y. Rising
				// pushes the top down to the lower edge of the row holding it: a top at Y 70 with
				// tileSize 32 ends at Y 96.
				if (ob.velocity.Y > 0.0f) {
					// colliding on bottom side

					tile = (int)ob.position.Y / tileSize;
					// reset position, to tile aligned
					ob.position.Y = tile * tileSize;
					ob.touchingFloor = true;
					
					ob.position.Y += (tileSize - ob.size.Y);

					ob.position.Y = old_posY;
				} else {
					// colliding on top side
					tile = (int)ob.position.Y / tileSize;
					tile++;
					ob.position.Y = tile * tileSize;
				}
				ob.velocity.Y = 0.0f;
				hit = true;
			}
			return hit;
		}
		// returns true if a collision occured
		public bool objectMapSolidCollision (Obj ob, ref bool hitY, float deltaTime)
		{

			// Performs the same axis-by-axis move as the overload above, and adds three things. It
			// steps the object up onto one-tile ledges, snaps it to a column while moving
			// vertically, and sets hitY, which becomes true only when a downward move is stopped.
			int tile;
			bool hit = false;
			hitY = false;
			int sizeX = (int)ob.size.X / tileSize;
			sizeX *= tileSize;
			int sizeY = (int)ob.size.Y / tileSize;
			sizeY *= tileSize;


			// ------------------
			// Horizontal collision  
			// ------------------

			// apply velocity
			float old_posX = ob.position.X;
			ob.position.X += ob.velocity.X * deltaTime;
			
			Rectangle objectRectangle = new Rectangle((int)ob.position.X, (int)ob.position.Y, (int)ob.size.X, (int)ob.size.Y);

			if (mapSolidCollision(objectRectangle.X, objectRectangle.Y, objectRectangle.Width, objectRectangle.Height)) {
				int posX = (int)ob.position.X / tileSize;
				posX *= tileSize;
				posX += tileSize / 2;
				if (ob.position.X + ob.size.X / 2.0f > posX) {
					// colliding on right side
					tile = (int)ob.position.X / tileSize;
					ob.position.X = tile * tileSize;
					ob.position.X += (tileSize - ob.size.X);
					ob.position.X = old_posX;
					posX = (int)(ob.position.X + ob.size.X) / tileSize;
					
				} else {
					// colliding on left side
					tile = (int)ob.position.X / tileSize;
					tile++;
					ob.position.X = tile * tileSize;
					ob.position.X = old_posX;
					posX = (int)ob.position.X / tileSize;
					
				}
				// Step-up: posX is the column of the object's right or left edge, depending on the
				// branch taken, and ySpot is the row holding its feet. If that tile is filled, the
				// two tiles above it are open, and the feet are within the top third of it, the
				// object is lifted to stand on it. With tileSize 32 and feet at Y 325 in row 10,
				// 325 < 320 + 10 holds, so Y becomes 320 minus the height.
				int ySpot = (int)(ob.position.Y + ob.size.Y) / tileSize;
				if (isTileFilled(posX, ySpot) && !isTileFilled(posX, ySpot - 1) && !isTileFilled(posX, ySpot - 2)) {
					ySpot *= tileSize;
					// if player is close to the step, but not on the ground
					if (ob.position.Y + ob.size.Y < ySpot + (tileSize / 3)) {
						ob.position.Y = ySpot - ob.size.Y;
					}
				}
				ob.velocity.X = 0.0f;
				hit = true;
			}


			// ------------------
			// Vertical collision  
			// ------------------

			// apply velocity
			float old_posY = ob.position.Y;
			ob.touchingFloor = false;
			ob.position.Y += ob.velocity.Y * deltaTime;

			objectRectangle = new Rectangle((int)ob.position.X, (int)ob.position.Y, (int)ob.size.X, (int)ob.size.Y);
			if (mapSolidCollision(objectRectangle.X, objectRectangle.Y, objectRectangle.Width, objectRectangle.Height)) {
				// While rising with only the sides blocked, X snaps to 4 pixels inside the column
				// that holds the object's centre.
				if (ob.velocity.Y < 0.0f) {
					// colliding top side
					if (!mapSolidCollision((int)ob.position.X + (int)ob.size.X / 2, (int)ob.position.Y, 2, (int)ob.size.Y)) {
						// colliding with ladder or something that can be fixed with a small amount of influence towards the floor
						int posX;
						posX = (int)ob.position.X + (int)ob.size.X / 2;
						posX /= tileSize;
						// Column left edge plus 4 pixels; with tileSize 32 and the centre in
						// column 5, that is X 164.
						ob.position.X = posX * tileSize + 4;
					}
				}
				else if (!mapSolidCollision((int)ob.position.X + (int)ob.size.X / 3, (int)ob.position.Y, (int)ob.size.X / 3, (int)ob.size.Y)) {
					int posX;
					posX = (int)ob.position.X + (int)ob.size.X / 2;
					posX /= tileSize;
					// With a target of 164, X 160 moving right snaps to 164, while X 160 moving
					// left stays put.
					if ((ob.position.X - (posX * tileSize + 4) < 0.0f && ob.velocity.X > 0.0f) || (ob.position.X - (posX * tileSize + 4) > 0.0f && ob.velocity.X < 0.0f)) {
						ob.position.X = posX * tileSize + 4;
					}
				}
			}
			// Collision is tested again after any snap. The resolution below matches the first
			// overload, and only the downward case sets hitY.
			if (mapSolidCollision((int)ob.position.X, (int)ob.position.Y, (int)ob.size.X, (int)ob.size.Y)) {
				if (ob.velocity.Y > 0.0f) {
					// colliding on bottom side

					tile = (int)ob.position.Y / tileSize;
					// reset position, to tile aligned
					ob.position.Y = tile * tileSize;
					ob.touchingFloor = true;

					ob.position.Y += (tileSize - ob.size.Y);

					ob.position.Y = old_posY;
					hitY = true;
				} else {
					// colliding on top side
					tile = (int)ob.position.Y / tileSize;
					tile++;
					ob.position.Y = tile * tileSize;
				}
				ob.velocity.Y = 0.0f;
				hit = true;
			}
			return hit;
		}
		// returns true if overlapping
		public bool objectMapOverlap (Obj ob, int typeCheck)
		{
			// True when any tile of exactly type typeCheck lies under the object's rectangle,
			// truncated to whole pixels.
			bool overlap = false;

			if (mapCollision((int)ob.position.X, (int)ob.position.Y, (int)ob.size.X, (int)ob.size.Y, typeCheck)) {
				overlap = true;
			}
			return overlap;
		}
		// returns true if overlapping
		public bool objectMapSolidOverlap (Obj ob)
		{
			bool overlap = false;
			if (mapSolidCollision((int)ob.position.X, (int)ob.position.Y, (int)ob.size.X, (int)ob.size.Y)) {
				overlap = true;
			}
			return overlap;
		}
		// returns true if a collision occured 
		public bool objectMapSolidCollisionBounce (Obj ob, float deltaTime)
		{
			// Reflects velocity instead of stopping the object. Each axis moves in turn, and if it
			// hits solid map the move is undone and that velocity component negated. touchingFloor
			// is cleared here and never set, so a bouncing object reads as airborne after this
			// call.
			bool hit = false;

			// ------------------
			// Horizontal collision  
			// ------------------

			// apply velocity
			float old_posX = ob.position.X;
			ob.position.X += ob.velocity.X * deltaTime;

			if (mapSolidCollision((int)ob.position.X, (int)ob.position.Y, (int)ob.size.X, (int)ob.size.Y)) {
				ob.position.X = old_posX;
				ob.velocity.X = -ob.velocity.X;
				hit = true;
			}

			// ------------------
			// Vertical collision  
			// ------------------

			// apply velocity
			float old_posY = ob.position.Y;
			ob.touchingFloor = false;
			ob.position.Y += ob.velocity.Y * deltaTime;

			if (mapSolidCollision((int)ob.position.X, (int)ob.position.Y, (int)ob.size.X, (int)ob.size.Y)) {
				ob.position.Y = old_posY;
				ob.velocity.Y = -ob.velocity.Y;
				hit = true;
			}
			return hit;
		}
			
		/// <summary>
		/// Scans the tiles under a pixel rectangle, clamped to the map. Returns true at the first
		/// tile of type typeCheck for which Collision.rectangleCollision reports a hit. The end
		/// tile is found from x + w, so a rectangle that ends exactly on a tile boundary also scans
		/// the next tile, and the rectangle test decides that tile.
		/// </summary>
		public bool mapCollision (int x, int y, int w, int h, int typeCheck)
		{
			int sX, sY;
			int endTile_x, startTile_x, endTile_y, startTile_y;
			startTile_x = x / tileSize;
			if (startTile_x < 0)
				startTile_x = 0;
			startTile_y = y / tileSize;
			if (startTile_y < 0)
				startTile_y = 0;
			endTile_x = (x + w) / tileSize;
			if (endTile_x >= mapWidth)
				endTile_x = mapWidth - 1;
			endTile_y = (y + h) / tileSize;
			if (endTile_y >= mapHeight)
				endTile_y = mapHeight - 1;
			for (sX = startTile_x; sX <= endTile_x; sX++) {
				for (sY = startTile_y; sY <= endTile_y; sY++) {
					// Collision check, then type check
					int index;
					int modSX = sX % (mapWidth - 1);
					index = tileIndex(modSX, sY);
					// The pixel square uses the unfolded sX; only the tile index uses the folded
					// column.
					if (Collision.rectangleCollision(x, y, w, h, sX * tileSize, sY * tileSize, tileSize, tileSize)) {
						if (tiles[index].type == typeCheck) {
							return true;
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Runs the same scan as mapCollision but tests Minor.tileData isSolid. Rows above the map
		/// are clamped away, so the space above the top counts as open, and rows below are clamped
		/// to the last row. Columns are not clamped; the index folds them modulo mapWidth - 1.
		/// </summary>
		public bool mapSolidCollision (int x, int y, int w, int h)
		{
			int startY, startX;
			int endY, endX;


			int sizeX = tileSize;
			int sizeY = tileSize;

			// Pixel-to-tile uses integer division, which truncates toward zero, so at tileSize 32
			// any x from -31 to 31 gives column 0.
			startX = x / sizeX;
			startY = y / sizeY;
			// don't check above ground
			if (startY < 0) {
				startY = 0;
			}
			endX = (x + w) / sizeX;
			endY = (y + h) / sizeY;
			// don't check below the map
			if (endY >= mapHeight) {
				endY = mapHeight - 1;
			}
			for (int sX = startX; sX <= endX; sX++) {
				for (int sY = startY; sY <= endY; sY++) {
					
					int index;
					int modSX = sX % (mapWidth - 1);
					index = tileIndex(modSX, sY);
					if (Collision.rectangleCollision(x, y, w, h, sX * tileSize, sY * tileSize, sizeX, sizeY)) {
						// Solidity here comes from the per-type table, not from isTileFilled, so
						// solid for collision and filled for edges are separate rules.
						if (Minor.tileData[(int)tiles[index].type].isSolid) {
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Builds a ladder on the EMPTY tile under pixel (x, y) once the accumulated deltaTime
		/// passes 0.01 seconds, and returns true on the call that places it. Any other tile type
		/// returns false with nothing changed. The damage field serves as the timer: at 0.016 per
		/// frame the first call places the ladder, and at 0.004 the third call does.
		/// </summary>
		public bool ladder (int x, int y, float deltaTime)
		{
			int startTile_x = x / tileSize;
			int startTile_y = y / tileSize;
			int index = tileIndex(startTile_x, startTile_y);
			if (tiles[index].type == (byte)TILE_TYPE.EMPTY) {
				tiles[index].damage += deltaTime;
				if (0.01 < tiles[index].damage) {
					tiles[index].type = (byte)TILE_TYPE.LADDER;

					tiles[index].damage = 0.0f;

					// With nothing filled below, the ladder is not kept as a tile. It becomes weak
					// dirt and is dug out with deltaTime scaled by 100000, so if that type is
					// drillable its damage passes maxDamage at once. A Ladder boulder is then
					// spawned on that tile instead.
					if (!isTileFilled(startTile_x, startTile_y + 1)) {
						tiles[tileIndex(startTile_x, startTile_y)].type = (byte)TILE_TYPE.DIRT_WEAK;

						dig(x, y, deltaTime * 100000.0f, false);

						updateEdges(startTile_x, startTile_y);

						Boulder boulder = new Boulder(BoulderType.Ladder);
						boulder.position.X = startTile_x * tileSize;
						boulder.position.Y = startTile_y * tileSize;
						boulders.Add(boulder);
					}
					return true;
				}
			}
			return false;
		}
		public void setTile(int x, int y, TILE_TYPE type) {
			// Converts pixels to a tile and writes only the type. Edges and damage are left as
			// they were; updateEdges is not called here, and tileIndex does no bounds check.
			int startTile_x = x / tileSize;
			int startTile_y = y / tileSize;
			int index = tileIndex(startTile_x, startTile_y);
			tiles[index].type = (byte)type;
		}
		public TILE_TYPE getTile(int x, int y) {
			int startTile_x = x / tileSize;
			int startTile_y = y / tileSize;
			int index = tileIndex(startTile_x, startTile_y);
			return (TILE_TYPE)tiles[index].type;
		}
		/// <summary>
		/// Returns the fraction of filled tiles in a pixel rectangle, counting whole tiles only and
		/// skipping column 0, the last column and rows above earthTop. A 64 by 64 rectangle at
		/// tileSize 32 covers 4 tiles, and 3 filled gives 0.75. If no tile is counted, the float
		/// division 0 / 0 returns NaN.
		/// </summary>
		public float getSolidPercent(int x, int y, int width, int height) {
			int startTile_x = x / tileSize;
			int startTile_y = y / tileSize;
			if (startTile_y < Minor.earthTop) {
				startTile_y = Minor.earthTop;
			}
			int solidCount = 0;
			int tileCount = 0;
			// width / tileSize truncates, so a width of 40 at tileSize 32 covers one column.
			for (int incX = startTile_x; incX < startTile_x + width / tileSize; incX++) {
				if (incX > 0 && incX < Minor.worldWidth - 1) {
					for (int incY = startTile_y; incY < startTile_y + height / tileSize; incY++) {
						if (isTileFilled(incX, incY)) {
							solidCount++;
						}
						tileCount++;
					}
				}
			}
			return (float)solidCount / (float)tileCount;
		}
		/// <summary>
		/// Adds deltaTime to the damage of the tile under pixel (x, y), and removes the tile once
		/// its damage exceeds maxDamage. Returns the removed tile's former type as an int, -2 when
		/// the tile is drillable but still standing, and -1 when it is not drillable. Removing a
		/// tile may turn the tile above into a rock or ladder boulder, refreshes edges, and can
		/// emit particles.
		/// </summary>
		public int dig (int x, int y, float deltaTime, bool createParticles)
		{
			int startTile_x = x / tileSize;
			int startTile_y = y / tileSize;
			int index = tileIndex(startTile_x, startTile_y);

			TILE_TYPE type = (TILE_TYPE)(tiles[index].type);

			bool removeTile = false;
			bool showGem = false;

			// Pixel centre of the tile, used as the particle origin.
			Vector2 pos = new Vector2(startTile_x * tileSize, startTile_y * tileSize);
			pos.X += tileSize / 2;
			pos.Y += tileSize / 2;
			Color colour = Color.White;

			int drill = 0; // 0 for nothing, 1 for drillable
			if (Minor.tileData[tiles[index].type].isDrillable) {
				tiles[index].damage += deltaTime;
				drill = 1;
				if (Minor.tileData[tiles[index].type].maxDamage < tiles[index].damage) {
					removeTile = true;
					showGem = true;
					colour = Minor.tileData[tiles[index].type].particleColour;
				}
			}
			if (removeTile) {
				// A dug blueprint's lantern shrinks from 5 to 4.5 tiles of radius, but stays in
				// place.
				if (tiles[index].type == (byte) TILE_TYPE.BLUE_PRINT_1_1) {
					Minor.lanternsDist[0] = tileSize * 4.5f;
				}
				if (tiles[index].type == (byte) TILE_TYPE.BLUE_PRINT_1_2) {
					Minor.lanternsDist[1] = tileSize * 4.5f;
				}
				if (tiles[index].type == (byte) TILE_TYPE.BLUE_PRINT_1_3) {
					Minor.lanternsDist[2] = tileSize * 4.5f;
				}		
				if (tiles[index].type == (byte) TILE_TYPE.BLUE_PRINT_1_4) {
					Minor.lanternsDist[3] = tileSize * 4.5f;
				}
				if (tiles[index].type == (byte) TILE_TYPE.BLUE_PRINT_1_5) {
					Minor.lanternsDist[4] = tileSize * 4.5f;
				}
				if (tiles[index].type == (byte) TILE_TYPE.BLUE_PRINT_2_1) {
					Minor.lanternsDist[5] = tileSize * 4.5f;
				}
				if (tiles[index].type == (byte) TILE_TYPE.BLUE_PRINT_2_2) {
					Minor.lanternsDist[6] = tileSize * 4.5f;
				}				
				if (tiles[index].type == (byte) TILE_TYPE.BLUE_PRINT_2_3) {
					Minor.lanternsDist[7] = tileSize * 4.5f;
				}
				if (tiles[index].type == (byte) TILE_TYPE.BLUE_PRINT_2_4) {
					Minor.lanternsDist[8] = tileSize * 4.5f;
				}
				if (tiles[index].type == (byte) TILE_TYPE.BLUE_PRINT_2_5) {
					Minor.lanternsDist[9] = tileSize * 4.5f;
				}


				// The tile becomes EMPTY and its damage resets to 0, so ladder's timer on this
				// tile starts from zero.
				tiles[index].type = (byte)TILE_TYPE.EMPTY;

				tiles[index].damage = 0.0f;
				// handle wrapped sides
				if (startTile_x < 0)
					startTile_x += tileSize * Minor.worldWidth;
				// Rock directly above becomes weak dirt, is dug at once by a recursive call one
				// tile higher, and is replaced by a Rock boulder on that tile. If the recursive
				// dig removes the tile, the same check runs one row further up, so a stack of rock
				// can become several boulders in one call.
				if (tiles[tileIndex(startTile_x, startTile_y - 1)].type == (byte)TILE_TYPE.ROCK) {
					tiles[tileIndex(startTile_x, startTile_y - 1)].type = (byte)TILE_TYPE.DIRT_WEAK;
					dig(x, y - tileSize, deltaTime * 100000.0f, true);
					updateEdges(startTile_x, startTile_y - 1);

					Boulder boulder = new Boulder(BoulderType.Rock);
					boulder.position.X = startTile_x * tileSize;
					boulder.position.Y = (startTile_y - 1) * tileSize;
					boulders.Add(boulder);
				} else if (tiles[tileIndex(startTile_x, startTile_y - 1)].type == (byte)TILE_TYPE.LADDER) {
					tiles[tileIndex(startTile_x, startTile_y - 1)].type = (byte)TILE_TYPE.DIRT_WEAK;

					dig(x, y - tileSize, deltaTime * 100000.0f, false);

					updateEdges(startTile_x, startTile_y - 1);

					Boulder boulder = new Boulder(BoulderType.Ladder);
					boulder.position.X = startTile_x * tileSize;
					boulder.position.Y = (startTile_y - 1) * tileSize;
					boulders.Add(boulder);
				}
				// Edges around the dug tile are refreshed after the tile above has been handled.
				updateEdges(startTile_x, startTile_y);
				Vector2 offset = new Vector2();
				if (createParticles) {
					// don't create dirt particles below barriers
					if (tiles[tileIndex(startTile_x, startTile_y - 1)].type != (byte)TILE_TYPE.BARRIER_1
						&& tiles[tileIndex(startTile_x, startTile_y - 1)].type != (byte)TILE_TYPE.BARRIER_2) {

						// 30 dirt particles start at random offsets from the tile centre; X and Y
						// each span from -tileSize / 2 to +tileSize / 4, which is -16 to 8 at
						// tileSize 32.
						for (int i = 0; i < 30; i++) {
							offset.X = (float)Minor.rnd.NextDouble() * (tileSize * 0.75f);
							offset.X -= (tileSize / 2);
							offset.Y = (float)Minor.rnd.NextDouble() * (tileSize * 0.75f);
							offset.Y -= (tileSize / 2);
							Particle part = new Particle(pos + offset, new Vector2(-100, -100), new Vector2(100, -1), new Vector2(0.0f, tileSize * 9.8f)
							                             // 9.8m/s at this rate
							                             , 300, 2000,
							                                                                  PARTICLE_REACTION.BOUNCE, World.dirtParticleTexture, new Color(106, 53, 0, 255), 0.5f);
							Minor.partSys.addParticle(part);
						}
					}

					// showGem is set together with removeTile, so every removal with particles
					// enabled also emits 15 particles in the tile's particleColour, spread over a
					// full tile around the centre.
					if (showGem) {
						for (int i = 0; i < 15; i++) {

							offset.X = (float)Minor.rnd.NextDouble() * (tileSize);
							offset.X -= (tileSize / 2);
							offset.Y = (float)Minor.rnd.NextDouble() * (tileSize);
							offset.Y -= (tileSize / 2);
							Particle part = new Particle(pos + offset, new Vector2(-100, -100), new Vector2(100, -1), new Vector2(0.0f, tileSize * 9.8f), 400, 1000, PARTICLE_REACTION.BOUNCE, World.dirtParticleTexture, colour, 0.5f);
							Minor.partSys.addParticle(part);
						}
					}
				}
				// type was read before the tile was cleared, so this is the type that was dug.
				return (int)type;

			} else {
				// drill is 1 for a drillable tile, giving -2, and 0 otherwise, giving -1.
				return -(1 + drill);
			}
		}
		/// <summary>
		/// Generates a fresh map in place. Rows at and above earthTop are sky. Below them is weak
		/// dirt with depth-banded random ores, rock and kill pits, topped by a grass surface, with
		/// rock border columns, nine rock rows at the bottom, and full-width barriers at
		/// barrier1Depth and barrier2Depth. It then places five teleporters, the ten blueprints and
		/// their lanterns, and appends a light for each teleporter to the given scenery list.
		/// </summary>
		public void newMap (List<Scenery> scenery)
		{
		
			int row, col;
			

			int index;
			float num;

			// Rows are generated top down, so when addKillPit carves upward from the current row,
			// it only rewrites rows that have already been generated.
			for (row = 0; row < mapHeight; row++) {
				for (col = 0; col < mapWidth; col++) {
					index = tileIndex(col, row);
					
					tiles[index].type = (byte)TILE_TYPE.SKY;

					// Rows beyond mapHeight - 10, the last nine, are solid ROCK.
					if (row > mapHeight - 10) {
						tiles[index].type = (byte)TILE_TYPE.ROCK;
					} else if (row <= Minor.earthTop) {
						if (col < Minor.worldWidth / 2 - 6) {
							// Sky already present in World.Draw All, in background 
						}
					} else if (row > Minor.earthTop) {
						tiles[index].type = (byte)TILE_TYPE.DIRT_WEAK;
						// One roll per tile picks its contents from the band for its row; rows 54
						// to 199 roll again, while deeper bands reuse this roll, and rows down to
						// 53 stay weak dirt. Each band is a cascade of thresholds: a roll of 0.05
						// in rows 100 to 199 gives TIN, and a roll above the last threshold leaves
						// weak dirt.
						num = (float)Minor.rnd.NextDouble();
						if (row > 53) {
							if (row < 100) {
								num = (float)Minor.rnd.NextDouble();
								if (num < 0.0025) {
									tiles[index].type = (byte)TILE_TYPE.GEM_EMERALD;
								} else if (num < 0.05) {
									tiles[index].type = (byte)TILE_TYPE.COPPER;
								} else if (num < 0.07) {
									tiles[index].type = (byte)TILE_TYPE.TIN;
								} else if (num < 0.08) {
									tiles[index].type = (byte)TILE_TYPE.DIRT_STRONG;
								} else if (num < 0.13) {
									tiles[index].type = (byte)TILE_TYPE.ROCK;
								} else if (num < 0.135) {
								}
							} else if (row < 200) {
								num = (float)Minor.rnd.NextDouble();
								if (num < 0.0035) {
									tiles[index].type = (byte)TILE_TYPE.GEM_EMERALD;
								} else if (num < 0.04) {
									tiles[index].type = (byte)TILE_TYPE.COPPER;
								} else if (num < 0.06) {
									tiles[index].type = (byte)TILE_TYPE.TIN;
								} else if (num < 0.1) {
									tiles[index].type = (byte)TILE_TYPE.DIRT_STRONG;
								} else if (num < 0.15) {
									tiles[index].type = (byte)TILE_TYPE.ROCK;
								} else if (num < 0.158) {
									tiles[index].type = (byte)TILE_TYPE.IRON;
								}
							} else if (row < barrier1Depth) {
								if (num < 0.0045f) {
									tiles[index].type = (byte)TILE_TYPE.GEM_EMERALD;
								} else if (num < 0.015f) {
									tiles[index].type = (byte)TILE_TYPE.COBALT;
								} else if (num < 0.03f) {
									tiles[index].type = (byte)TILE_TYPE.TIN;
								} else if (num < 0.05) {
									tiles[index].type = (byte)TILE_TYPE.DIRT_STRONG;
								} else if (num < 0.1) {
									tiles[index].type = (byte)TILE_TYPE.ROCK;
								} else if (num < 0.11) {
									tiles[index].type = (byte)TILE_TYPE.IRON;
								} else if (num < 0.14) {
									tiles[index].type = (byte)TILE_TYPE.COPPER;
								} else if (num < 0.142) {
									// A kill pit carves a vertical shaft upward from this tile,
									// here 5 rows of EMPTY; some deeper bands use 10 rows of
									// EMPTY_UNKNOWN.
									addKillPit(col, row, 5, TILE_TYPE.EMPTY);
								}
							} else if (row < 300) {
								if (num < 0.0025f) {
									tiles[index].type = (byte)TILE_TYPE.GEM_RUBY;
								} else if (num < 0.015f) {
									tiles[index].type = (byte)TILE_TYPE.COBALT;
								} else if (num < 0.02f) {
									tiles[index].type = (byte)TILE_TYPE.TITANIUM;
								} else if (num < 0.023f) {
									tiles[index].type = (byte)TILE_TYPE.DIRT_STRONG;
								} else if (num < 0.075f) {
									tiles[index].type = (byte)TILE_TYPE.ROCK;
								} else if (num < 0.078f) {
									tiles[index].type = (byte)TILE_TYPE.SILVER;
								} else if (num < 0.085f) {
									tiles[index].type = (byte)TILE_TYPE.COPPER;
								} else if (num < 0.09f) {
									tiles[index].type = (byte)TILE_TYPE.TIN;
								} else if (num < 0.091f) {
									addKillPit(col, row, 5, TILE_TYPE.EMPTY);
								}
							} else if (row < 400) {
								if (num < 0.0035f) {
									tiles[index].type = (byte)TILE_TYPE.GEM_RUBY;
								} else if (num < 0.01f) {
									tiles[index].type = (byte)TILE_TYPE.TITANIUM;
								} else if (num < 0.02f) {
									tiles[index].type = (byte)TILE_TYPE.DIRT_STRONG;
								} else if (num < 0.04f) {
									tiles[index].type = (byte)TILE_TYPE.ROCK;
								} else if (num < 0.05f) {
									tiles[index].type = (byte)TILE_TYPE.SILVER;
								} else if (num < 0.055f) {
									tiles[index].type = (byte)TILE_TYPE.GOLD_SMALL;
								} else if (num < 0.075f) {
									tiles[index].type = (byte)TILE_TYPE.COPPER;
								} else if (num < 0.085f) {
									tiles[index].type = (byte)TILE_TYPE.TIN;
								} else if (num < 0.1f) {
									tiles[index].type = (byte)TILE_TYPE.COBALT;
								} else if (num < 0.102f) {
									addKillPit(col, row, 10, TILE_TYPE.EMPTY_UNKNOWN);
								}
							} else if (row < 500) {
								if (num < 0.005f) {
									tiles[index].type = (byte)TILE_TYPE.AURORALITE;
								} else if (num < 0.025f) {
									tiles[index].type = (byte)TILE_TYPE.TITANIUM;
								} else if (num < 0.035f) {
									tiles[index].type = (byte)TILE_TYPE.GOLD_SMALL;
								} else if (num < 0.036f) {
									tiles[index].type = (byte)TILE_TYPE.GEM_SAPHIRE;
								} else if (num < 0.06f) {
									tiles[index].type = (byte)TILE_TYPE.ROCK;
								} else if (num < 0.0608f) {
									tiles[index].type = (byte)TILE_TYPE.SILVER;
								} else if (num < 0.065f) {
									tiles[index].type = (byte)TILE_TYPE.COPPER;
								} else if (num < 0.07f) {
									tiles[index].type = (byte)TILE_TYPE.TIN;
								} else if (num < 0.09f) {
									tiles[index].type = (byte)TILE_TYPE.COBALT;
								}
							} else if (row < barrier2Depth) {
								if (num < 0.02f) {
									tiles[index].type = (byte)TILE_TYPE.AURORALITE;
								} else if (num < 0.0245f) {
									tiles[index].type = (byte)TILE_TYPE.GOLD_SMALL;
								} else if (num < 0.0265f) {
									tiles[index].type = (byte)TILE_TYPE.GEM_SAPHIRE;
								} else if (num < 0.021f) {
									tiles[index].type = (byte)TILE_TYPE.DIRT_STRONG;
								} else if (num < 0.058f) {
									tiles[index].type = (byte)TILE_TYPE.ROCK;
								} else if (num < 0.063f) {
									tiles[index].type = (byte)TILE_TYPE.TITANIUM;
								} else if (num < 0.073f) {
									tiles[index].type = (byte)TILE_TYPE.TIN;
								} else if (num < 0.083f) {
									tiles[index].type = (byte)TILE_TYPE.COBALT;
								} else if (num < 0.086f) {
									addKillPit(col, row, 10, TILE_TYPE.EMPTY_UNKNOWN);
								}
							} else if (row < 700) {
								if (num < 0.004f) {
									tiles[index].type = (byte)TILE_TYPE.INCEDIOLITE;
								} else if (num < 0.014f) {
									tiles[index].type = (byte)TILE_TYPE.GEM_DIAMOND;
								} else if (num < 0.14f) {
									tiles[index].type = (byte)TILE_TYPE.ROCK;
								} else if (num < 0.15f) {
									tiles[index].type = (byte)TILE_TYPE.TITANIUM;
								} else if (num < 0.16f) {
									tiles[index].type = (byte)TILE_TYPE.AURORALITE;
								} else if (num < 0.17f) {
									tiles[index].type = (byte)TILE_TYPE.COBALT;
								} else if (num < 0.171f) {
									addKillPit(col, row, 5, TILE_TYPE.EMPTY);
								}
							} else if (row < 800) {
								if (num < 0.004f) {
									tiles[index].type = (byte)TILE_TYPE.INCEDIOLITE;
								} else if (num < 0.014f) {
									tiles[index].type = (byte)TILE_TYPE.GEM_DIAMOND;
								} else if (num < 0.14f) {
									tiles[index].type = (byte)TILE_TYPE.ROCK;
								} else if (num < 0.15f) {
									tiles[index].type = (byte)TILE_TYPE.TITANIUM;
								} else if (num < 0.16f) {
									tiles[index].type = (byte)TILE_TYPE.AURORALITE;
								} else if (num < 0.17f) {
									tiles[index].type = (byte)TILE_TYPE.COBALT;
								} else if (num < 0.175f) {
									tiles[index].type = (byte)TILE_TYPE.HORRORLITE;
								} else if (num < 0.176f) {
									addKillPit(col, row, 5, TILE_TYPE.EMPTY);
								}
							} else if (row < 900) {
								if (num < 0.004f) {
									tiles[index].type = (byte)TILE_TYPE.INCEDIOLITE;
								} else if (num < 0.014f) {
									tiles[index].type = (byte)TILE_TYPE.GEM_DIAMOND;
								} else if (num < 0.14f) {
									tiles[index].type = (byte)TILE_TYPE.ROCK;
								} else if (num < 0.15f) {
									tiles[index].type = (byte)TILE_TYPE.TITANIUM;
								} else if (num < 0.16f) {
									tiles[index].type = (byte)TILE_TYPE.AURORALITE;
								} else if (num < 0.17f) {
									tiles[index].type = (byte)TILE_TYPE.COBALT;
								} else if (num < 0.18f) {
									tiles[index].type = (byte)TILE_TYPE.HORRORLITE;
								} else if (num < 0.185f) {
									tiles[index].type = (byte)TILE_TYPE.MYTHOLITE;
								} else if (num < 0.187f) {
									addKillPit(col, row, 10, TILE_TYPE.EMPTY_UNKNOWN);
								}
							} else if (row < 1000) {
								if (num < 0.004f) {
									tiles[index].type = (byte)TILE_TYPE.INCEDIOLITE;
								} else if (num < 0.014f) {
									tiles[index].type = (byte)TILE_TYPE.GEM_DIAMOND;
								} else if (num < 0.14f) {
									tiles[index].type = (byte)TILE_TYPE.ROCK;
								} else if (num < 0.16f) {
									tiles[index].type = (byte)TILE_TYPE.COBALT;
								} else if (num < 0.17f) {
									tiles[index].type = (byte)TILE_TYPE.HORRORLITE;
								} else if (num < 0.18f) {
									tiles[index].type = (byte)TILE_TYPE.MYTHOLITE;
								} else if (num < 0.183f) {
									tiles[index].type = (byte)TILE_TYPE.TOXIUM;
								} else if (num < 0.1831f) {
									addKillPit(col, row, 10, TILE_TYPE.EMPTY_UNKNOWN);
								}
							} else if (row < 1100) {
								if (num < 0.014f) {
									tiles[index].type = (byte)TILE_TYPE.GEM_DIAMOND;
								} else if (num < 0.14f) {
									tiles[index].type = (byte)TILE_TYPE.ROCK;
								} else if (num < 0.16f) {
									tiles[index].type = (byte)TILE_TYPE.TITANIUM;
								} else if (num < 0.163f) {
									tiles[index].type = (byte)TILE_TYPE.HORRORLITE;
								} else if (num < 0.18f) {
									tiles[index].type = (byte)TILE_TYPE.MYTHOLITE;
								} else if (num < 0.183f) {
									tiles[index].type = (byte)TILE_TYPE.TOXIUM;
								} else if (num < 0.1831f) {
									addKillPit(col, row, 10, TILE_TYPE.EMPTY_UNKNOWN);
								}
							} else if (row < 1200) {
								if (num < 0.014f) {
									tiles[index].type = (byte)TILE_TYPE.GEM_DIAMOND;
								} else if (num < 0.14f) {
									tiles[index].type = (byte)TILE_TYPE.ROCK;
								} else if (num < 0.16f) {
									tiles[index].type = (byte)TILE_TYPE.TITANIUM;
								} else if (num < 0.163f) {
									tiles[index].type = (byte)TILE_TYPE.HORRORLITE;
								} else if (num < 0.18f) {
									tiles[index].type = (byte)TILE_TYPE.MYTHOLITE;
								} else if (num < 0.189f) {
									tiles[index].type = (byte)TILE_TYPE.TOXIUM;
								} else if (num < 0.192f) {
									tiles[index].type = (byte)TILE_TYPE.ROYALITE;
								} else if (num < 0.1921f) {
									addKillPit(col, row, 10, TILE_TYPE.EMPTY_UNKNOWN);
								}
							} else if (row < 1300) {
								if (num < 0.14f) {
									tiles[index].type = (byte)TILE_TYPE.ROCK;
								} else if (num < 0.16f) {
									tiles[index].type = (byte)TILE_TYPE.TITANIUM;
								} else if (num < 0.163f) {
									tiles[index].type = (byte)TILE_TYPE.HORRORLITE;
								} else if (num < 0.165f) {
									tiles[index].type = (byte)TILE_TYPE.MYTHOLITE;
								} else if (num < 0.17f) {
									tiles[index].type = (byte)TILE_TYPE.TOXIUM;
								} else if (num < 0.175f) {
									tiles[index].type = (byte)TILE_TYPE.ROYALITE;
								} else if (num < 0.1751f) {
									addKillPit(col, row, 10, TILE_TYPE.EMPTY_UNKNOWN);
								}
							} else if (row < 1400) {
								if (num < 0.14f) {
									tiles[index].type = (byte)TILE_TYPE.ROCK;
								} else if (num < 0.16f) {
									tiles[index].type = (byte)TILE_TYPE.TITANIUM;
								} else if (num < 0.163f) {
									tiles[index].type = (byte)TILE_TYPE.INFERNALITE;
								} else if (num < 0.165f) {
									tiles[index].type = (byte)TILE_TYPE.MYTHOLITE;
								} else if (num < 0.17f) {
									tiles[index].type = (byte)TILE_TYPE.TOXIUM;
								} else if (num < 0.175f) {
									tiles[index].type = (byte)TILE_TYPE.ROYALITE;
								} else if (num < 0.1751f) {
									addKillPit(col, row, 10, TILE_TYPE.EMPTY_UNKNOWN);
								}
							} else if (row < 1500) {
								if (num < 0.14f) {
									tiles[index].type = (byte)TILE_TYPE.ROCK;
								} else if (num < 0.183f) {
									tiles[index].type = (byte)TILE_TYPE.INFERNALITE;
								} else if (num < 0.195f) {
									tiles[index].type = (byte)TILE_TYPE.ROYALITE;
								} 
							}
						}
					}
					// Earth texture top layer
					if (row == Minor.earthTop + 1) {
						// Surface rows: earthTop is tall grass and earthTop + 1 is rooted grass,
						// except in columns where col / 3 equals tileSize / 3. Those columns get
						// open ground, with grass again at earthTop + 3; at tileSize 32 they are
						// columns 30 to 32.
						tiles[index].type = (byte)(TILE_TYPE.GRASS);
						if (col / 3 == World.tileSize / 3) {
							tiles[index].type = (byte)TILE_TYPE.EMPTY;
						}
					}
					if (row == Minor.earthTop) {
						if (col / 3 != World.tileSize / 3) {
							tiles[index].type = (byte)TILE_TYPE.GRASS_TALL;
						}
					}
					if (row == Minor.earthTop + 3) {
						if (col / 3 == World.tileSize / 3) {
							tiles[index].type = (byte)TILE_TYPE.GRASS;
						}
					}
					// Border columns override everything generated above.
					if (col < mapBorderSize || col >= mapWidth - mapBorderSize) {
						tiles[index].type = (byte)TILE_TYPE.ROCK;
					}
				}
			}
			// Second pass, run after the first pass has set every tile's type. Barrier rows are
			// laid across the interior columns, and edges are computed, because updateEdge reads
			// the types of neighbouring tiles.
			for (row = 0; row < mapHeight; row++) {
				for (col = 0; col < mapWidth; col++) {
					if (col >= mapBorderSize && col < mapWidth - mapBorderSize) {
						index = tileIndex(col, row);
						if (row == barrier1Depth) {
							tiles[index].type = (byte)TILE_TYPE.BARRIER_1;
						}
						if (row == barrier2Depth) {
							tiles[index].type = (byte)TILE_TYPE.BARRIER_2;
						}

						updateEdge(col, row);
					}
				}
			}
			// In trial mode, a ruby is placed on the row of the first blueprint's fixed spot,
			// three columns to its left.
			if (Guide.IsTrialMode) {
				int xPos = (int)((float)Minor.worldWidth / 1.5f * tileSize) + tileSize / 2;
				int yPos = (Minor.earthTop + 3) * tileSize + tileSize / 2;
				
				xPos /= tileSize;
				yPos /= tileSize;
					tiles[tileIndex(xPos - 3, yPos)].type = (byte)TILE_TYPE.GEM_RUBY;
				
				
			}
			// fix base camp to a spot at the start
			int minX = 20, maxX = Minor.worldWidth - 15;
			// Random picks use (int)(NextDouble() * (max - min)) + min, which gives min to max -
			// 1. That means columns 20 up to worldWidth - 16, and rows earthTop + 2 up to
			// barrier1Depth - 2.
			int xSpot = (int)(Minor.rnd.NextDouble() * (maxX - minX)) + minX;
			int minY = Minor.earthTop + 2, maxY = barrier1Depth - 1;
			int ySpot = (int)(Minor.rnd.NextDouble() * (maxY - minY)) + minY;
			// The first roll is replaced. Blueprint 1_1 always sits at a fixed spot two thirds of
			// the way across and three rows below earthTop. With worldWidth 120 and tileSize 32,
			// (int)(80 * 32) + 16 = 2576 pixels, which is column 80.
			xSpot = (int)((float)Minor.worldWidth / 1.5f * tileSize) + tileSize / 2;

			ySpot = (Minor.earthTop + 3) * tileSize + tileSize / 2;
				
			xSpot /= tileSize;
			ySpot /= tileSize;

			tiles[tileIndex(xSpot, ySpot)].type = (byte) TILE_TYPE.BLUE_PRINT_1_1;
			
			Minor.lanternsPos[0].X = (float)(xSpot * tileSize + tileSize / 2);
			Minor.lanternsPos[0].Y = (float)(ySpot * tileSize + tileSize / 2);
			Minor.lanternsDist[0] = tileSize * 5;	
			// Each re-roll loop starts on the spot just written, so it always draws at least one
			// new spot. It repeats until the spot holds none of this layer's earlier blueprints. A
			// spot holding any other type, a resource included, is overwritten.
			while (tiles[tileIndex(xSpot, ySpot)].type == (byte) TILE_TYPE.BLUE_PRINT_1_1) {
				xSpot = (int)(Minor.rnd.NextDouble() * (maxX - minX)) + minX;
				ySpot = (int)(Minor.rnd.NextDouble() * (maxY - minY)) + minY;
			}
			tiles[tileIndex(xSpot, ySpot)].type = (byte) TILE_TYPE.BLUE_PRINT_1_2;
			
			Minor.lanternsPos[1].X = (float)(xSpot * tileSize + tileSize / 2);
			Minor.lanternsPos[1].Y = (float)(ySpot * tileSize + tileSize / 2);
			Minor.lanternsDist[1] = tileSize * 5;
			while (tiles[tileIndex(xSpot, ySpot)].type == (byte) TILE_TYPE.BLUE_PRINT_1_1 || 
			       tiles[tileIndex(xSpot, ySpot)].type == (byte) TILE_TYPE.BLUE_PRINT_1_2) {
				xSpot = (int)(Minor.rnd.NextDouble() * (maxX - minX)) + minX;
				ySpot = (int)(Minor.rnd.NextDouble() * (maxY - minY)) + minY;
			}
			tiles[tileIndex(xSpot, ySpot)].type = (byte) TILE_TYPE.BLUE_PRINT_1_3;

			Minor.lanternsPos[2].X = (float)(xSpot * tileSize + tileSize / 2);
			Minor.lanternsPos[2].Y = (float)(ySpot * tileSize + tileSize / 2);
			Minor.lanternsDist[2] = tileSize * 5;	
			while (tiles[tileIndex(xSpot, ySpot)].type == (byte) TILE_TYPE.BLUE_PRINT_1_1 || 
			       tiles[tileIndex(xSpot, ySpot)].type == (byte) TILE_TYPE.BLUE_PRINT_1_2 ||
			       tiles[tileIndex(xSpot, ySpot)].type == (byte) TILE_TYPE.BLUE_PRINT_1_3) {
				xSpot = (int)(Minor.rnd.NextDouble() * (maxX - minX)) + minX;
				ySpot = (int)(Minor.rnd.NextDouble() * (maxY - minY)) + minY;
			}
			tiles[tileIndex(xSpot, ySpot)].type = (byte) TILE_TYPE.BLUE_PRINT_1_4;

			Minor.lanternsPos[3].X = (float)(xSpot * tileSize + tileSize / 2);
			Minor.lanternsPos[3].Y = (float)(ySpot * tileSize + tileSize / 2);
			Minor.lanternsDist[3] = tileSize * 5;
			while (tiles[tileIndex(xSpot, ySpot)].type == (byte) TILE_TYPE.BLUE_PRINT_1_1 || 
			       tiles[tileIndex(xSpot, ySpot)].type == (byte) TILE_TYPE.BLUE_PRINT_1_2 ||
			       tiles[tileIndex(xSpot, ySpot)].type == (byte) TILE_TYPE.BLUE_PRINT_1_3 ||
			       tiles[tileIndex(xSpot, ySpot)].type == (byte) TILE_TYPE.BLUE_PRINT_1_4) {
				xSpot = (int)(Minor.rnd.NextDouble() * (maxX - minX)) + minX;
				ySpot = (int)(Minor.rnd.NextDouble() * (maxY - minY)) + minY;
			}
			tiles[tileIndex(xSpot, ySpot)].type = (byte) TILE_TYPE.BLUE_PRINT_1_5;

			Minor.lanternsPos[4].X = (float)(xSpot * tileSize + tileSize / 2);
			Minor.lanternsPos[4].Y = (float)(ySpot * tileSize + tileSize / 2);
			Minor.lanternsDist[4] = tileSize * 5;

			// stone boulder
			xSpot = (int)(Minor.rnd.NextDouble() * (maxX - minX)) + minX;
			// Layer 2 blueprints are rolled in rows 350 to 449, between the two barriers; the
			// check below throws if that range is empty.
			minY = 350; 
			maxY = 450;
			if (maxY <= minY) {
				throw new Exception("Invalid values for the second round of blueprints.");
			}

			// Teleporters go in the middle column at rows 300, 650, 900, 1200 and 1400. Because
			// these rows lie outside 350 to 449, the layer 2 blueprints placed afterwards cannot
			// land on them.
			addTeleporter(Minor.worldWidth/2, 300, scenery);
			addTeleporter(Minor.worldWidth / 2, 650, scenery);
			addTeleporter(Minor.worldWidth / 2, 900, scenery);
			addTeleporter(Minor.worldWidth / 2, 1200, scenery);
			addTeleporter(Minor.worldWidth / 2, 1400, scenery);

			xSpot = (int)(Minor.rnd.NextDouble() * (maxX - minX)) + minX;
			ySpot = (int)(Minor.rnd.NextDouble() * (maxY - minY)) + minY;
			// BLUE_PRINT_2_1 takes its first roll with no retry check. Each later layer 2
			// blueprint re-rolls away from the earlier ones, as in layer 1.
			tiles[tileIndex(xSpot, ySpot)].type = (byte) TILE_TYPE.BLUE_PRINT_2_1;

			Minor.lanternsPos[5].X = (float)(xSpot * tileSize + tileSize / 2);
			Minor.lanternsPos[5].Y = (float)(ySpot * tileSize + tileSize / 2);
			Minor.lanternsDist[5] = tileSize * 5;

			while (tiles[tileIndex(xSpot, ySpot)].type == (byte) TILE_TYPE.BLUE_PRINT_2_1) {
				xSpot = (int)(Minor.rnd.NextDouble() * (maxX - minX)) + minX;
				ySpot = (int)(Minor.rnd.NextDouble() * (maxY - minY)) + minY;
			}

			tiles[tileIndex(xSpot, ySpot)].type = (byte) TILE_TYPE.BLUE_PRINT_2_2;
			
			Minor.lanternsPos[6].X = (float)(xSpot * tileSize + tileSize / 2);
			Minor.lanternsPos[6].Y = (float)(ySpot * tileSize + tileSize / 2);
			Minor.lanternsDist[6] = tileSize * 5;

			while (tiles[tileIndex(xSpot, ySpot)].type == (byte) TILE_TYPE.BLUE_PRINT_2_1 ||
			      tiles[tileIndex(xSpot, ySpot)].type == (byte) TILE_TYPE.BLUE_PRINT_2_2) {
				xSpot = (int)(Minor.rnd.NextDouble() * (maxX - minX)) + minX;
				ySpot = (int)(Minor.rnd.NextDouble() * (maxY - minY)) + minY;
			}

			tiles[tileIndex(xSpot, ySpot)].type = (byte) TILE_TYPE.BLUE_PRINT_2_3;

			Minor.lanternsPos[7].X = (float)(xSpot * tileSize + tileSize / 2);
			Minor.lanternsPos[7].Y = (float)(ySpot * tileSize + tileSize / 2);
			Minor.lanternsDist[7] = tileSize * 5;



			while (tiles[tileIndex(xSpot, ySpot)].type == (byte) TILE_TYPE.BLUE_PRINT_2_1 ||
			      tiles[tileIndex(xSpot, ySpot)].type == (byte) TILE_TYPE.BLUE_PRINT_2_2 ||
			      tiles[tileIndex(xSpot, ySpot)].type == (byte) TILE_TYPE.BLUE_PRINT_2_3) {
				xSpot = (int)(Minor.rnd.NextDouble() * (maxX - minX)) + minX;
				ySpot = (int)(Minor.rnd.NextDouble() * (maxY - minY)) + minY;
			}

			tiles[tileIndex(xSpot, ySpot)].type = (byte) TILE_TYPE.BLUE_PRINT_2_4;

			Minor.lanternsPos[8].X = (float)(xSpot * tileSize + tileSize / 2);
			Minor.lanternsPos[8].Y = (float)(ySpot * tileSize + tileSize / 2);
			Minor.lanternsDist[8] = tileSize * 5;

			while (tiles[tileIndex(xSpot, ySpot)].type == (byte) TILE_TYPE.BLUE_PRINT_2_1 ||
			      tiles[tileIndex(xSpot, ySpot)].type == (byte) TILE_TYPE.BLUE_PRINT_2_2 ||
			      tiles[tileIndex(xSpot, ySpot)].type == (byte) TILE_TYPE.BLUE_PRINT_2_3 ||
			      tiles[tileIndex(xSpot, ySpot)].type == (byte) TILE_TYPE.BLUE_PRINT_2_4) {
				xSpot = (int)(Minor.rnd.NextDouble() * (maxX - minX)) + minX;
				ySpot = (int)(Minor.rnd.NextDouble() * (maxY - minY)) + minY;
			}

			tiles[tileIndex(xSpot, ySpot)].type = (byte) TILE_TYPE.BLUE_PRINT_2_5;

			Minor.lanternsPos[9].X = (float)(xSpot * tileSize + tileSize / 2);
			Minor.lanternsPos[9].Y = (float)(ySpot * tileSize + tileSize / 2);
			Minor.lanternsDist[9] = tileSize * 5;
			
		}
		/// <summary>
		/// Carves a vertical shaft of depth tiles upward from startY in column x, filled with
		/// pitType; startY 260 with depth 5 sets rows 260 down to 256. Column 0, the last column,
		/// rows outside the map and rows up to earthTop + 1 are skipped. Barriers, blueprints, both
		/// grass types, sky and teleporters are left intact.
		/// </summary>
		public void addKillPit(int x, int startY, int depth, TILE_TYPE pitType) {
			if (x > 0 && x < Minor.worldWidth - 1) {
				for (int i = startY; i > startY - depth; i--) {
					if (i > 0 && i < Minor.worldHeight) {
						if (i > Minor.earthTop + 1) { 
							if (tiles[tileIndex(x, i)].type != (byte)TILE_TYPE.BARRIER_1 
							    && tiles[tileIndex(x, i)].type != (byte)TILE_TYPE.BARRIER_2
							    && tiles[tileIndex(x, i)].type != (byte)TILE_TYPE.BLUE_PRINT_1_1
							    && tiles[tileIndex(x, i)].type != (byte)TILE_TYPE.BLUE_PRINT_1_2
							    && tiles[tileIndex(x, i)].type != (byte)TILE_TYPE.BLUE_PRINT_1_3
							    && tiles[tileIndex(x, i)].type != (byte)TILE_TYPE.BLUE_PRINT_1_4
							    && tiles[tileIndex(x, i)].type != (byte)TILE_TYPE.BLUE_PRINT_1_5
							    && tiles[tileIndex(x, i)].type != (byte)TILE_TYPE.BLUE_PRINT_2_1
							    && tiles[tileIndex(x, i)].type != (byte)TILE_TYPE.BLUE_PRINT_2_2
							    && tiles[tileIndex(x, i)].type != (byte)TILE_TYPE.BLUE_PRINT_2_3
							    && tiles[tileIndex(x, i)].type != (byte)TILE_TYPE.BLUE_PRINT_2_4
							    && tiles[tileIndex(x, i)].type != (byte)TILE_TYPE.BLUE_PRINT_2_5
							    && tiles[tileIndex(x, i)].type != (byte)TILE_TYPE.GRASS
							    && tiles[tileIndex(x, i)].type != (byte)TILE_TYPE.GRASS_TALL
							    && tiles[tileIndex(x, i)].type != (byte)TILE_TYPE.SKY
							    && tiles[tileIndex(x, i)].type != (byte)TILE_TYPE.TELEPORTER
								)
							{
								tiles[tileIndex(x, i)].type = (byte)pitType;
							}
							
						}
					}
				}
			}

		}
		/// <summary>
		/// Places a teleporter tile at (x, y) on a three-wide grass footing in row y + 1. It
		/// refreshes edges around all four changed tiles and adds a Light scenery centred on the
		/// teleporter tile. Columns within 4 of either edge are ignored, and y is not
		/// range-checked.
		/// </summary>
		public void addTeleporter(int x, int y, List<Scenery> scenery) {
			if (x > 4 && x < Minor.worldWidth - 4) {
				tiles[tileIndex(x, y)].type = (byte)TILE_TYPE.TELEPORTER;
				tiles[tileIndex(x, y + 1)].type = (byte)TILE_TYPE.GRASS;
				tiles[tileIndex(x - 1, y + 1)].type = (byte)TILE_TYPE.GRASS;
				tiles[tileIndex(x + 1, y + 1)].type = (byte)TILE_TYPE.GRASS;

				updateEdges(x, y);
				updateEdges(x - 1, y + 1);
				updateEdges(x, y + 1);
				updateEdges(x + 1, y + 1);

				Scenery portalLight = new Scenery(SceneryType.Light, true);
				// Tile centre minus half the light's size, so the middle of the light sits on the
				// tile's pixel centre.
				portalLight.position.X = x * World.tileSize + World.tileSize / 2 - portalLight.size.X / 2.0f;
				portalLight.position.Y = y * World.tileSize + World.tileSize / 2 - portalLight.size.Y / 2.0f;
				scenery.Add(portalLight);
			}
		}

	}
}
