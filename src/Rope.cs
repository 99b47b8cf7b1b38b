/*
 * Models a rope with an elevator hanging below a fixed anchor tile. move lengthens the rope by
 * finding the first blocking tile below and digging it. update drives the attached Elevator from
 * player input or toward a player who called it. playerElevatorCollision lands, carries and
 * releases the player on the platform. The anchor is kept in tile units (topX, topY) and the
 * length in pixels (depth); getTopX, getTopY and getEndY turn them into world pixels used by
 * drawing, digging and collision. seekSpeed is set by playerElevatorCollision and read and cleared
 * by update, so it only has an effect when the collision check runs between updates.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Miner
{
    public class Rope
    {
        const bool manualControl = true;
        /// <summary>
        /// Passed to the Elevator constructor as its speed.
        /// </summary>
        public const float elevatorSpeed = 0.1f;
        int topX;
        int topY;
        /// <summary>
        /// Rope length in pixels below getTopY.
        /// </summary>
        float depth;
        /// <summary>
        /// Upper limit on depth, in pixels. The constructor converts it from tiles.
        /// </summary>
        int maximumDepth;
        private static Texture2D texture;
        private static Texture2D machineTexture;
        private static Texture2D sproketTexture;
        private static Texture2D platformTexture;
        Elevator elavator;
        World world;
        bool isRunning;
        /// <summary>
        /// Speed-weighted milliseconds. draw uses it to rotate the sprockets, so they turn with the
        /// elevator and turn back when it reverses.
        /// </summary>
        int elapsedTime;
        private static Animation ropeAnim;
        Sprite ropeSprite;
        /// <summary>
        /// Waiting state and the two timers below are in milliseconds and are set by
        /// playerElevatorCollision.
        /// </summary>
        bool waiting;
        int currentWaitingTime;
        int waitingTime=3000;
        int currentCoolDown;
        int coolDown=2000;
        public bool PlayerCalling
        {
            get
            {
                return playerCalling;
            }
            set
            {
                playerCalling = value;
            }
        }
        bool playerCalling;
        /// <summary>
        /// Direction toward a calling player (-1, 0 or 1, reduced to a quarter when close), set by
        /// playerElevatorCollision and turned into elevator speed by update.
        /// </summary>
        float seekSpeed;
        public bool PlayerOn
        {
            get
            {
                return playerOn;
            }
            set
            {
                playerOn = value;
            }
        }
        bool playerOn;
        /// <summary>
        /// Controls whether draw adds the platform graphic under the top frame.
        /// </summary>
        bool topPlatform;
        public bool TopPlatformExist
        {
            get
            {
                return topPlatform;
            }
            set
            {
                topPlatform = value;
            }
        }
        public Rope(int nTopX, int nTopY, int maxDepth, World world)
        {
            playerCalling = false;
            topPlatform = true;
            currentCoolDown = 0;
            currentWaitingTime = 0;
            waiting = false;
            elapsedTime = 0;
            this.world = world;
            topX = nTopX;
            topY = nTopY;
            // maxDepth arrives in tiles. For example, 20 tiles becomes 20 × tileSize pixels.
            maximumDepth = World.tileSize * maxDepth;

            int y = getTopY();
            while (y < getEndY())
            {
                depth +=World.tileSize;
                y +=World.tileSize;
            }

            ropeSprite = new Sprite();
            // ropeAnim is static and set by LoadContent, which is expected to run before any Rope
            // is built.
            ropeSprite.play(ropeAnim);
            elavator = new Elevator(this, elevatorSpeed);
            isRunning = false;
        }
        /// <summary>
        /// Writes fields in a fixed order that loadData reads back in the same order, followed by
        /// the elevator's own data on the same stream.
        /// </summary>
        public void saveData(ref System.IO.FileStream fs)
        {
            BinaryWriter writer = new BinaryWriter(fs);
            writer.Write(topX);
            writer.Write(topY);
            // depth is written as a double and narrowed back to float on load.
            writer.Write((double)depth);
            writer.Write(maximumDepth);
            writer.Write(width);
            writer.Write(isRunning);
            elavator.saveData(ref fs);
        }
        /// <summary>
        /// Must read exactly what saveData wrote, in the same order and types. The elevator then
        /// continues from the same stream position.
        /// </summary>
        public void loadData(ref System.IO.FileStream fs)
        {
            BinaryReader reader = new BinaryReader(fs);
            topX = reader.ReadInt32();
            topY = reader.ReadInt32();
            depth = (float)reader.ReadDouble();
            maximumDepth = reader.ReadInt32();
            // width is static, so loading any rope sets it for every rope.
            width = reader.ReadInt32();
            isRunning = reader.ReadBoolean();
            elavator.loadData(ref fs);
        }
        /// <summary>
        /// Loads the static textures and rope animation shared by all ropes, along with the
        /// Elevator's content.
        /// </summary>
        public static void LoadContent(ContentManager Content)
        {
            Elevator.LoadContent(Content);
            texture = Content.Load<Texture2D>("items/rope");
            machineTexture = Content.Load<Texture2D>("items/elevator_frame");
            sproketTexture = Content.Load<Texture2D>("items/sproket");
            platformTexture = Content.Load<Texture2D>("items/elevator");
            ropeAnim = new Animation(Content.Load<Texture2D>("items/Rope_original"), 200.0f, true, 32);
        }

        public int getTopX()
        {
            // Pixel x of the anchor tile's centre. For example, with a tileSize of 32, topX 5
            // gives 5 × 32 + 16 = 176.
            return topX * World.tileSize + World.tileSize / 2;
        }
        public int getTopY()
        {
            // The rope starts at the top edge of the tile row under the anchor.
            return (topY + 1) * World.tileSize;
        }
        public int getEndY()
        {
            // Bottom of the rope: getTopY plus depth in pixels.
            return (topY + 1) * World.tileSize + (int)(depth);
        }
        static int width = 6;
        /// <summary>
        /// Lengthens the rope by one digging step. It measures how far the shaft is clear, then
        /// digs the tile blocking it. The downAmount argument is not used.
        /// </summary>
        public void move(float downAmount)
        {
            // -1 marks that no blocking tile has been found yet; the scan below runs until one
            // sets depth to 0 or more.
            depth = -1;

            int yPos = topY;
            while (depth < -0.5f)
            {
                // Checks the centre of each tile row under the anchor for solid ground or a
                // ladder.
                if (world.mapSolidCollision(getTopX(), yPos * World.tileSize + World.tileSize / 2, 2, 2) || world.mapCollision(getTopX(), yPos * World.tileSize + World.tileSize / 2, 2, 2, (int)TILE_TYPE.LADDER))
                {
                    //When this happens then there is already something there blocking the rope
                    depth = (yPos - topY - 1) * World.tileSize;
                }
                yPos += 1;
            }
            if (depth < maximumDepth)
            {
                //Check there is not a teleporter blocking this hole
                TILE_TYPE theTile = world.getTile(getTopX(),getEndY());
                // Blueprint and teleporter tiles are never dug, so a rope ending on one stops
                // growing.
                if (theTile != TILE_TYPE.BLUE_PRINT_1_1 && theTile != TILE_TYPE.BLUE_PRINT_1_2 && theTile != TILE_TYPE.BLUE_PRINT_1_3 && theTile != TILE_TYPE.BLUE_PRINT_1_4 && theTile != TILE_TYPE.BLUE_PRINT_1_5 &&
                    theTile != TILE_TYPE.BLUE_PRINT_2_1 && theTile != TILE_TYPE.BLUE_PRINT_2_2 && theTile != TILE_TYPE.BLUE_PRINT_2_3 && theTile != TILE_TYPE.BLUE_PRINT_2_4 && theTile != TILE_TYPE.BLUE_PRINT_2_5 && theTile != TILE_TYPE.TELEPORTER)
                {
                    int newY = getEndY();
                    // Steps down past any run of rock to the first non-rock tile. The step stops
                    // at the world's last row, at maximumDepth below the top, or 400 rows above
                    // the world bottom, whichever comes first.
                    while (world.getTile(getTopX(), newY) == TILE_TYPE.ROCK)
                    {
                        newY +=World.tileSize;
                        if (newY > (Minor.worldHeight - 1) *World.tileSize)
                        {
                            newY =(Minor.worldHeight - 1) *World.tileSize;
                            break;
                        }
                        if (newY - getTopY() > maximumDepth)
                        {
                            newY =getTopY() + maximumDepth;
                            break;
                        }
                        if (newY > (Minor.worldHeight - 400) *World.tileSize)
                        {
                            newY = (Minor.worldHeight - 400) * World.tileSize;
                            break;
                        }
                    }
                    theTile = world.getTile(getTopX(), newY);
                    // The tile found after skipping rock is checked again for the same protected
                    // types before digging.
                    if (theTile != TILE_TYPE.BLUE_PRINT_1_1 && theTile != TILE_TYPE.BLUE_PRINT_1_2 && theTile != TILE_TYPE.BLUE_PRINT_1_3 && theTile != TILE_TYPE.BLUE_PRINT_1_4 && theTile != TILE_TYPE.BLUE_PRINT_1_5 &&
                        theTile != TILE_TYPE.BLUE_PRINT_2_1 && theTile != TILE_TYPE.BLUE_PRINT_2_2 && theTile != TILE_TYPE.BLUE_PRINT_2_3 && theTile != TILE_TYPE.BLUE_PRINT_2_4 && theTile != TILE_TYPE.BLUE_PRINT_2_5 && theTile != TILE_TYPE.TELEPORTER)
                    {
                        // Digs 0.016 × 2 of a weak dirt tile's maxDamage per call. Later calls
                        // rescan and extend depth once the tile is cleared.
                        world.dig(getTopX(), newY, 0.016f * Minor.tileData[(int)TILE_TYPE.DIRT_WEAK].maxDamage * 2, true);
                    }
                }
            }
            // Keeps the measured length within the limit even when the scan found open space
            // further down.
            if (depth > maximumDepth)
            {
                depth = maximumDepth;
            }
        }
        /// <summary>
        /// Sets the elevator's speed for this frame and moves it. Only a rider or a call moves it;
        /// otherwise it stays put.
        /// </summary>
        public void update(float deltaTime )
        {
            if (playerOn)
            {
                // Stick up reads as positive Y, so it is negated to move up in screen coordinates,
                // where y grows downward.
                elavator.Speed = -GamePad.GetState(Minor.currentPlayer).ThumbSticks.Right.Y;
                int speed = 0;
                if (Keyboard.GetState().IsKeyDown(Keys.Up))
                {
                    speed = -1;
                }
                if (Keyboard.GetState().IsKeyDown(Keys.Down))
                {
                    // If both keys are held, Down wins because it is assigned last.
                    speed = 1;
                }
                elavator.Speed += speed;
                // Example: stick fully up with no key gives -1 × 8 = -8. Stick up while holding
                // Down gives (-1 + 1) × 8 = 0.
                elavator.Speed *= 8;
                elavator.update(deltaTime);
                elapsedTime += (int)(deltaTime * 1000 * elavator.Speed);
                seekSpeed = 0;
            }
            else if (playerCalling)
            {
                // seekSpeed is ±1, ±0.25 or 0, giving an elevator speed of ±12, ±3 or 0.
                elavator.Speed = seekSpeed*12f;
                
                elavator.update(deltaTime);
                elapsedTime += (int)(deltaTime * 1000 * elavator.Speed);
            }
            // Cleared every frame, so the elevator stops seeking unless playerElevatorCollision
            // sets seekSpeed again.
            seekSpeed = 0f;
        }
        /// <summary>
        /// Draws the rope segments, a frame and spinning sprocket at both ends, the optional top
        /// platform, and finally the elevator over everything else.
        /// </summary>
        public void draw( SpriteBatch spriteBatch, Vector2 camera, Vector2 cameraSize )
        {
            Microsoft.Xna.Framework.Rectangle source;
            source.X = 0;
            source.Y = 0;
            source.Width = texture.Width;
            source.Height = texture.Height;

            Microsoft.Xna.Framework.Rectangle destination;
            destination = new Microsoft.Xna.Framework.Rectangle();
            destination.Width = World.tileSize;
            destination.Height = World.tileSize;

            Microsoft.Xna.Framework.Vector2 drawPoint;
            drawPoint = new Microsoft.Xna.Framework.Vector2();
            // Dividing and multiplying by tileSize snaps x to the left edge of the anchor's tile
            // column.
            drawPoint.X = getTopX() / World.tileSize;
            drawPoint.X = drawPoint.X * World.tileSize;
            drawPoint.X = drawPoint.X - (int)camera.X;

            int y = getTopY();
            // One rope sprite per tile of depth, from the top edge down to getEndY.
            while (y < getEndY())
            {
                drawPoint.Y = y - (int)camera.Y;
                ropeSprite.draw(spriteBatch, drawPoint, SpriteEffects.None);

                y += World.tileSize;
            }
            destination.X = getTopX();
            destination.X = destination.X / World.tileSize;
            destination.X = destination.X * World.tileSize;
            destination.X = destination.X - (int)camera.X;
            // The top frame sits in the tile directly above the rope start, which is the anchor
            // tile.
            destination.Y = getTopY() - World.tileSize;
            destination.Y = destination.Y - (int)camera.Y;
            destination.Width = World.tileSize;
            destination.Height = World.tileSize;
            spriteBatch.Draw(machineTexture, destination, Color.White);
            destination.Y = destination.Y + World.tileSize / 4;
            source = new Microsoft.Xna.Framework.Rectangle(0, 0, sproketTexture.Width, sproketTexture.Height);
            destination.X = destination.X + destination.Width / 2;
            destination.Y = destination.Y + destination.Height / 2;
            // Sprocket rotation in radians is elapsedTime / 320, drawn about the texture centre,
            // so destination is moved to the frame's centre first.
            spriteBatch.Draw(sproketTexture, destination, source, Color.White, elapsedTime / 320f, new Microsoft.Xna.Framework.Vector2(sproketTexture.Width / 2, sproketTexture.Height / 2), SpriteEffects.None, 1f);

            destination.X = destination.X - destination.Width / 2;
            // The bottom frame occupies the last tile of the rope.
            destination.Y = getEndY() - World.tileSize;
            destination.Y = destination.Y - (int)camera.Y;
            source.Width = machineTexture.Width;
            source.Height = machineTexture.Height;
            spriteBatch.Draw(machineTexture, destination, source, Color.White, 0f, new Microsoft.Xna.Framework.Vector2(), SpriteEffects.None, 0f);
            destination.Y = destination.Y - World.tileSize / 4;
            destination.Y = destination.Y + World.tileSize / 2;
            source = new Microsoft.Xna.Framework.Rectangle(0, 0, sproketTexture.Width, sproketTexture.Height);
            destination.X = destination.X + destination.Width / 2;
            destination.Y = destination.Y + destination.Height / 2;
            spriteBatch.Draw(sproketTexture, destination, source, Color.White, elapsedTime / 320f, new Microsoft.Xna.Framework.Vector2(sproketTexture.Width / 2, sproketTexture.Height / 2), SpriteEffects.None, 1f);

            //Draw platform at the top
            if (topPlatform)
            {
                // The platform is half a tile tall and raised an eighth of a tile so it overlaps
                // the top frame.
                destination.X = getTopX();
                destination.X = destination.X / World.tileSize;
                destination.X = destination.X * World.tileSize;
                destination.X = destination.X - (int)camera.X;
                destination.Y = getTopY();
                destination.Y = destination.Y - (int)camera.Y;
                destination.Y = destination.Y - World.tileSize/8;
                destination.Width = World.tileSize;
                destination.Height = World.tileSize/2;
                spriteBatch.Draw(platformTexture, destination, Color.DarkOliveGreen);
            }
            this.elavator.draw(spriteBatch, camera, cameraSize);
        }
        /// <summary>
        /// Covers the whole shaft from the anchor tile down to getEndY, so its height is depth plus
        /// one tile.
        /// </summary>
        public Rectangle getRectangle()
        {
            int rectX = getTopX() / World.tileSize;
            rectX = rectX * World.tileSize;
            return new Rectangle(rectX, getTopY() -World.tileSize, World.tileSize, getEndY() - getTopY() +World.tileSize);
        }
        /// <summary>
        /// Runs each frame for the player against this rope's elevator. Returns true while the
        /// player is standing on the platform, and updates playerOn, the waiting state, seekSpeed
        /// and the player's position and velocity.
        /// </summary>
        public bool playerElevatorCollision(Player player)
        {
            if (playerCalling)
            {
                // Seeks downward when the player's feet are below the platform top, and upward
                // otherwise.
                if (player.position.Y + player.size.Y > elavator.position.Y)
                {
                    seekSpeed = 1f;
                }
                else
                {
                    seekSpeed = -1f;
                }
                int diff = (int)player.position.Y + (int)player.size.Y - (int)elavator.position.Y;
                // Example with a tileSize of 32: a gap of 5 pixels (under 8) stops seeking and
                // ends the call, and a gap of 20 (under 32) quarters the speed so the platform
                // slows near the player.
                if (Math.Abs(diff) < World.tileSize / 4)
                {
                    seekSpeed = 0f;
                    playerCalling = false;
                }
                if (Math.Abs(diff) < World.tileSize)
                {
                    seekSpeed = seekSpeed / 4;
                }
            }
            bool onTop = false;
            // The platform's collision box reaches half a tile above its top so a player standing
            // on it still overlaps.
            Rectangle elementRect = new Rectangle((int)elavator.position.X, (int)elavator.position.Y - World.tileSize / 2, (int)elavator.size.X, (int)elavator.size.Y + World.tileSize / 2);
            // Narrows the player's box by 11 × gameScale on each side for this check only. It is
            // widened back after the checks, and both changes must stay paired.
            player.position.X += 11f * Minor.gameScale;
            player.size.X -= 22f * Minor.gameScale;
            bool killPlayer = false;
            // Landing faster than the player's maximum fall speed is treated as a fatal fall.
            if (player.velocity.Y > Player.maxFallSpeed)
            {
                killPlayer = true;
            }

            // When the cooldown has run out, the elevator starts a 3 second wait when it is within
            // a quarter tile of the end nearer the player: the top if the player is in the upper
            // half of the shaft, otherwise the bottom.
            if (currentCoolDown <= 0 && !waiting)
            {
                if (player.position.Y < (getTopY() + getEndY()) / 2)
                {
                    if (Math.Abs(elavator.position.Y - getTopY()) < World.tileSize / 4)
                    {
                        waiting = true;
                        currentWaitingTime = waitingTime;
                    }
                }
                else if (Math.Abs(elavator.position.Y - getEndY()) < World.tileSize / 4)
                {
                    waiting = true;
                    currentWaitingTime = waitingTime;
                }
            }
            bool down=false;

            // Collision is only tested when the player's feet are within one tile of the platform
            // top.
            int diff2 = (int)player.position.Y + (int)player.size.Y - (int)elavator.position.Y;
            if (Math.Abs(diff2) < World.tileSize)
            {
                int yPos;
                Rectangle playerRect = player.getRectangle();
                if (playerRect.Intersects(elementRect))
                {
                    if (killPlayer)
                    {
                        player.DiedByFall = true;
                        player.kill();
                    }
                    else
                    {
                        // The stop control sets a 1 ms wait.
                        if (player.controls[(int)Controls.StopElevator])
                        {
                            waiting = true;
                            currentWaitingTime = 1;
                        }

                        onTop = true;
                        //if player wants to come down then collision detection will have to be done again for it the player is on the the ledge. 
                        if (player.controls[(int)Controls.StopElevator])
                        {
                            // Repeats the test with a box starting 1 pixel below the platform top,
                            // so a player moving off the platform is held only if still
                            // overlapping; one scrambling up is released.
                            elementRect = new Rectangle((int)elavator.position.X, (int)elavator.position.Y + 1, (int)elavator.size.X, (int)elavator.size.Y + World.tileSize / 3);
                            if (player.ScramblingUp == true)
                            {
                                down = true;
                                onTop = false;
                            }
                            if (player.getRectangle().Intersects(elementRect))
                            {
                                player.position.Y = (int)elavator.position.Y - (int)player.size.Y + World.tileSize /8;
                                if (player.velocity.Y > 0)
                                {
                                    player.velocity.Y = elavator.getSpeed();
                                }
                                if (player.ScramblingUp)
                                {
                                    onTop = true;
                                }
                            }
                        }
                        else
                        {
                            // Without the stop control the player is pinned exactly on top and
                            // moves at the elevator's speed.
                            player.position.Y = (int)elavator.position.Y - (int)player.size.Y;
                            player.velocity.Y = elavator.getSpeed();
                        }
                        player.controls[(int)Controls.StopElevator] = false;
                        // While moving, or on first boarding, the player is centred on the
                        // platform and horizontal motion is cancelled.
                        if (elavator.Speed != 0 || !playerOn)
                        {
                            player.position.X = elavator.position.X + elavator.size.X / 2 - player.size.X / 2;
                            player.velocity.X = 0;
                        }
                        // A stopped elevator with a rider snaps to the nearest tile row, minus an
                        // eighth of a tile. For example, with tileSize 32, y 100 becomes (100 +
                        // 16) / 32 = 3, then 96 - 4 = 92.
                        if (playerOn && elavator.Speed == 0)
                        {
                            yPos = (int)elavator.position.Y + World.tileSize / 2;
                            yPos = yPos / World.tileSize;
                            elavator.position.Y = yPos * World.tileSize - World.tileSize / 8;
                        }
                        // Sinks the player an eighth of a tile into the platform and marks them
                        // grounded, so they stay in contact from frame to frame.
                        player.position.Y = (int)elavator.position.Y - (int)player.size.Y + World.tileSize / 8;
                        player.velocity.Y = elavator.getSpeed();
                        player.touchingFloor = true;
                        // On first boarding any wait is cancelled and the 2 second cooldown
                        // begins, so the elevator does not start waiting again at once.
                        if (!playerOn)
                        {
                            currentWaitingTime = 0;
                            waiting = false;
                            currentCoolDown = coolDown;
                        }
                        playerOn = true;
                    }
                }
            }
            player.position.X -= 11f * Minor.gameScale;
            player.size.X += 22f * Minor.gameScale;
            // Off the platform, or stepping down from it, the player is no longer riding, which
            // hands control back to calling mode in update.
            if (!onTop || down)
            {
                playerOn = false;
            }

            return onTop;
        }
    }
}
