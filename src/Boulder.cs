/*
 * Models a tile-sized block that falls under gravity and turns into a map tile when it lands. It
 * lands on solid tiles or teleporters, and a ladder boulder also lands on ladder tiles. On landing
 * it writes a rock, weak-dirt or ladder tile at its centre, refreshes that tile's edges and sets
 * deleteMe. After that, update and draw return at once. saveData and loadData add the boulder's
 * fields after the base Obj fields, so both must keep the same order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Miner
{
    public class Boulder : Obj
    {
        /// <summary>
        /// Acceleration added to velocity each second, in pixels per second squared; the
        /// constructor sets only Y, to 100.
        /// </summary>
        public Vector2 gravity;
        bool deleteMe;

        public BoulderType type;
        /// <summary>
        /// Indexed by (int)type in draw, so it needs one texture for each BoulderType value used,
        /// at indices 0 to 2.
        /// </summary>
        public static Texture2D[] textures = new Texture2D[3];

        public bool DeleteMe
        {
            get { return deleteMe; }
            set { deleteMe = value; }
        }

        public Boulder(BoulderType type)
        {
            this.type = type;
            gravity.Y = 100;

            deleteMe = false;

            size.X = World.tileSize;
            size.Y = World.tileSize;
        }

        /// <summary>
        /// The base Obj fields go first, then gravity as floats, deleteMe and type as an int.
        /// loadData reads them back in this exact order with ReadSingle, so the two methods must
        /// change together.
        /// </summary>
        public void saveData(ref System.IO.FileStream fs)
        {
            saveObjData(ref fs);
            System.IO.BinaryWriter binWriter = new System.IO.BinaryWriter(fs);

            binWriter.Write(gravity.X);
            binWriter.Write(gravity.Y);
            binWriter.Write(deleteMe);
            binWriter.Write((int)type);
        }

        public void loadData(ref System.IO.FileStream fs)
        {
            loadObjData(ref fs);
            System.IO.BinaryReader binReader = new System.IO.BinaryReader(fs);

            gravity.X = binReader.ReadSingle();
            gravity.Y = binReader.ReadSingle();
            deleteMe = binReader.ReadBoolean();
            type = (BoulderType)binReader.ReadInt32();
        }

        public void update(float deltaTime, World world)
        {
            if (deleteMe)
                return;

            // Caps vertical speed so one step moves at most a quarter tile, which keeps the
            // boulder from skipping over a tile between overlap checks. For example, with tileSize
            // 32 and deltaTime 0.02, speed is capped at 8 / 0.02 = 400.
            if (velocity.Y * deltaTime > World.tileSize / 4)
                velocity.Y = World.tileSize / 4 / deltaTime;
            if (velocity.Y * deltaTime < -(World.tileSize / 4))
                velocity.Y = -( World.tileSize / 4 / deltaTime);

            // Position moves before gravity is added, so this frame's gravity first affects
            // movement on the next frame.
            position += velocity * deltaTime;
            velocity += gravity * deltaTime;

            bool collisionFlag = false;
            if (world.objectMapSolidOverlap(this) == true)
                collisionFlag = true;
            // Ladder tiles stop only ladder boulders; other boulders fall past them.
            if (type == BoulderType.Ladder && world.objectMapOverlap(this, (int)TILE_TYPE.LADDER) == true)
                collisionFlag = true;
            if (world.objectMapOverlap(this, (int)TILE_TYPE.TELEPORTER) == true)
                collisionFlag = true;
                

            if (collisionFlag == true)
            {
                // Plays the impact sound only for a non-ladder boulder that is falling. Any
                // exception from playback is swallowed so that landing still goes ahead.
                if (velocity.Y > 0 && type != BoulderType.Ladder)
                {
                    try
                    {
                        Minor.boulderImpactSound.Play();
                    }
                    catch { }
                }

                // Samples the tile under the boulder's centre pixel; here getTile is given pixel
                // coordinates.
                TILE_TYPE overTile = world.getTile((int)(position.X + size.X / 2), (int)(position.Y + size.Y / 2));
                // The boulder settles only if its centre is not over a teleporter, blueprint,
                // barrier or grass tile. Otherwise it keeps falling, and the check runs again on
                // the next frame.
                if (overTile != TILE_TYPE.TELEPORTER && overTile != TILE_TYPE.BLUE_PRINT_1_1 && overTile != TILE_TYPE.BLUE_PRINT_1_2 &&
                    overTile != TILE_TYPE.BLUE_PRINT_1_3 && overTile != TILE_TYPE.BLUE_PRINT_1_4 && overTile != TILE_TYPE.BLUE_PRINT_1_5 &&
                    overTile != TILE_TYPE.BLUE_PRINT_2_1 && overTile != TILE_TYPE.BLUE_PRINT_2_2 && overTile != TILE_TYPE.BLUE_PRINT_2_3 &&
                    overTile != TILE_TYPE.BLUE_PRINT_2_4 && overTile != TILE_TYPE.BLUE_PRINT_2_5 && overTile != TILE_TYPE.BARRIER_1 && 
                    overTile != TILE_TYPE.BARRIER_2 && overTile != TILE_TYPE.GRASS_TALL && overTile != TILE_TYPE.GRASS)
                {
                    // The boulder is always flagged for removal here, but only the Rock, Dirt and
                    // Ladder types place a tile.
                    deleteMe = true;

                    if (type == BoulderType.Rock)
                        world.setTile((int)(position.X + size.X / 2), (int)(position.Y + size.Y / 2), TILE_TYPE.ROCK);
                    else if (type == BoulderType.Dirt)
                        world.setTile((int)(position.X + size.X / 2), (int)(position.Y + size.Y / 2), TILE_TYPE.DIRT_WEAK);
                    else if (type == BoulderType.Ladder)
                        world.setTile((int)(position.X + size.X / 2), (int)(position.Y + size.Y / 2), TILE_TYPE.LADDER);

                    // Unlike setTile, updateEdges takes tile indices, so the centre pixel is
                    // divided by tileSize.
                    world.updateEdges((int)(position.X + size.X / 2) / World.tileSize,
                        (int)(position.Y + size.Y / 2) / World.tileSize);
                }
            }
        }

        public override void draw(SpriteBatch spriteBatch, Vector2 camera, Vector2 cameraSize)
        {
            if (deleteMe)
                return;

            Rectangle destRect = new Rectangle((int)position.X - (int)camera.X, (int)position.Y - (int)camera.Y,
                (int)size.X, (int)size.Y);
            spriteBatch.Draw(textures[(int)type], destRect, Color.White);
        }

    }
}
