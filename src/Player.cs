/*
 * Models the miner the player controls: its movement, digging, inventory, money, fuel and lantern
 * oil, and the way it is drawn. Each frame, update reads the controls array (filled elsewhere),
 * applies gravity, ladder, running and jumping, digs with the selected pick or drill, uses the
 * selected placeable item, then resolves collision with the World and advances the sprites. Items
 * enter through the public addItem(Items), which drops the previous tier of an upgrade line and
 * then calls the private addItem(Item); that method either applies an instant effect or stores the
 * item and recomputes the fuel and oil maximums. The indices currentItem and currentDigItem point
 * into the items list, and removeItem keeps them aligned as entries disappear. saveData and
 * loadData must write and read the same fields in the same order. The static Content must be
 * assigned before any Player is built, because the constructor loads textures from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace Miner
{
    /// <summary>
    /// Uses position, size, velocity and touchingFloor inherited from Obj, and calls Obj's
    /// saveObjData/loadObjData before its own fields.
    /// </summary>
    public class Player : Obj
    {
        /// <summary>
        /// Milliseconds that dig() waits after playing a dig sound before it may play another one.
        /// </summary>
        const int digSoundCoolDownAmount=200;

        /// <summary>
        /// Set for one frame when update pushes the player up onto a one-tile ledge, and cleared
        /// before that check every frame; while set, the run/still animation logic runs even if the
        /// player is not on the floor.
        /// </summary>
        bool scramblingUp;

        /// <summary>
        /// None of the code here sets this to true; it is read and written through DiedByBoulder,
        /// and only the constructor and loadData reset it.
        /// </summary>
        bool diedByBoulder;
        /// <summary>
        /// Set in update when the player hits the ground while falling faster than maxFallSpeed;
        /// reset by the constructor and loadData.
        /// </summary>
        bool diedByFall;
        /// <summary>
        /// Set by teleport and cleared by kill, so it tells a teleport apart from a real death once
        /// dead is true.
        /// </summary>
        bool diedByTeleporter;

        /// <summary>
        /// Set by both kill and teleport and never cleared in this class; it is read and written
        /// through isDead.
        /// </summary>
        bool dead;
        /// <summary>
        /// Recomputed at the start of each update from overlap with TELEPORTER tiles.
        /// </summary>
        bool touchingTeleporter;
        bool overShop;
        bool overSavePoint;

        public int bestFetch;
        public int currentFetch;

        /// <summary>
        /// Number of consecutive frames in which collision reported ground contact; it is reset to
        /// 0 on any frame without ground contact.
        /// </summary>
        int touchTileFrameCount;
        /// <summary>
        /// Accumulated integer pixel offset that collision applied to the position over those
        /// frames; a positive Y means the player was pushed up.
        /// </summary>
        Vector2 touchTileMovement;

        public bool ScramblingUp
        {
            get { return scramblingUp; }
            set { scramblingUp = value; }
        }

        /// <summary>
        /// Acceleration, top running speed and jump impulse, all in pixels per second (squared for
        /// acceleration) scaled by gameScale; jumpSpeed is negative because Y grows downward.
        /// </summary>
        float moveAccelerate;
        float moveSpeed;
        float jumpSpeed;

        /// <summary>
        /// -1 after moving left and 1 after moving right; it stays 0 until the first horizontal
        /// move. It drives the sprite flip, the pick swing angles and the tile checked for
        /// scrambling up.
        /// </summary>
        int lastXDirection;
        /// <summary>
        /// Last pressed direction. dig() digs this way, and draw uses it to aim the pick and the
        /// drill.
        /// </summary>
        DIRECTIONS_4 lastDirection;
        bool onLadder;
        /// <summary>
        /// Set when a jump starts and cleared only when Jump is released, so holding the button
        /// gives one jump and not repeated ones.
        /// </summary>
        bool isJumping;

        /// <summary>
        /// Indexed by the Controls enum and sized Controls.Count; update only reads it.
        /// </summary>
        public bool[] controls;
        /// <summary>
        /// A value of 0 with Left or Right held adds no acceleration, yet it still skips the 0.88
        /// damping and still counts as running for the animation.
        /// </summary>
        public float horizontalAmount;//The analog stick horizontal amount. if keyboard in use this is 1;

        /// <summary>
        /// Bag limit counted by getItemCount. It starts at the capacity for Items.None and is
        /// replaced, not raised, whenever a Bag item is added.
        /// </summary>
        int maxItems = Item.getBagCapacity(Items.None);

        int money;
        int score;
        /// <summary>
        /// Drops by one per millisecond spent overlapping EMPTY tiles and is kept between 0 and
        /// lanternOilMaximum.
        /// </summary>
        int lanternOil;
        /// <summary>
        /// Capacity of the first held Lantern item, or 0 without one; recomputed only when the
        /// private addItem stores an item.
        /// </summary>
        int lanternOilMaximum;
        /// <summary>
        /// Reduced while drilling and refilled by addFuel and FuelRefill items; it cannot be
        /// refilled above fuelMaximum.
        /// </summary>
        int fuel;
        /// <summary>
        /// Capacity of the first held FuelTank item, or 0 without one; like the oil maximum, it is
        /// recomputed only when an item is stored.
        /// </summary>
        int fuelMaximum;

        Animation pickAxeUpAnim;
        Animation pickAxeDownAnim;
        Animation pickAxeHorizontalAnim;
        /// <summary>
        /// Plays the pick swing animation for the current direction; update plays null on it to
        /// stop it, and it is only updated while something is playing.
        /// </summary>
        Sprite pickAxeSprite;

        /// <summary>
        /// Milliseconds that must pass after a grab hook launch, a death or a teleport before the
        /// hook can be fired again.
        /// </summary>
        int grabHookCoolDownAmount = 500;

        Animation grabhookAnim;
        Animation climbAnim;
        Animation jumpAnim;
        Animation stillAnim;
        Animation pickAnim;
        Animation runAnim;

        Sprite playerSprite;
        public Texture2D drillTexture;

        /// <summary>
        /// Each entry holds a type and a count; currentItem and currentDigItem are indices into
        /// this list, or -1.
        /// </summary>
        List<Item> items;//Inventory
        /// <summary>
        /// Every type given to the private addItem that is not InstantUse is appended here, before
        /// the bag check, so even a pickup that did not fit marks its type as seen. Duplicates are
        /// kept; isItemNew only tests membership.
        /// </summary>
        List<Items> collectedItems;

        /// <summary>
        /// Selected usable item that is not a dig tool, or -1; update clears it if it ever points
        /// at a drill, pick axe or jackhammer.
        /// </summary>
        int currentItem;
        /// <summary>
        /// Selected dig tool, or -1; when it is -1, update picks the held pick axe or, if one is
        /// held, a drill instead.
        /// </summary>
        int currentDigItem;
        /// <summary>
        /// Milliseconds left in the current pick swing. It is set to 500 when a swing starts and
        /// counted down to 0 in update; draw uses it to animate the swing angle.
        /// </summary>
        int usingPick;
        /// <summary>
        /// Length taken from the elevator item that was just placed; it is valid on the frame that
        /// AddRope is true.
        /// </summary>
        int addRopeLength;
        /// <summary>
        /// Set from outside; while true, ladders, elevators and the grab hook cannot be used, and
        /// onLadder is cleared so a jump is allowed.
        /// </summary>
        bool touchRope;
        bool onElevator;
        /// <summary>
        /// True only during the update frame in which an elevator was placed, because update resets
        /// it every frame before the item checks.
        /// </summary>
        bool addRope;
        /// <summary>
        /// Recomputed each frame by the item checks in update; draw colours the build preview green
        /// when true and red when false.
        /// </summary>
        bool currentItemUsable;

        public int Score
        {
            get { return score; }
            set { score = value; }
        }

        public int AddRopeLength
        {
            get { return addRopeLength; }
            set { addRopeLength = value; }
        }

        public bool TouchRope
        {
            get { return touchRope; }
            set { touchRope = value; }
        }

        public bool OnElevator
        {
            get { return onElevator; }
            set { onElevator = value; }
        }

        public bool AddRope
        {
            get { return addRope; }
            set { addRope = value; }
        }

        /// <summary>
        /// Backed by the aboveGround field declared further down; no code in this class reads it.
        /// </summary>
        public bool AboveGround
        {
            get { return aboveGround; }
            set { aboveGround = value; }
        }

        public bool DiedByBoulder
        {
            get { return diedByBoulder; }
            set { diedByBoulder = value; }
        }

        public bool DiedByFall
        {
            get { return diedByFall; }
            set { diedByFall = value; }
        }

        public bool DiedByTeleporter
        {
            get { return diedByTeleporter; }
            set { diedByTeleporter = value; }
        }

        public bool isDead
        {
            get { return dead; }
            set { dead = value; }
        }

        public bool TouchingTeleporter
        {
            get { return touchingTeleporter; }
            set { touchingTeleporter = value; }
        }

        public bool isOverShop
        {
            get { return overShop; }
            set { overShop = value; }
        }

        public bool isOverSavePoint
        {
            get { return overSavePoint; }
            set { overSavePoint = value; }
        }

        /// <summary>
        /// Must be assigned before the first Player is constructed, since the constructor calls
        /// LoadContent and LoadContent loads every texture through this field.
        /// </summary>
        public static ContentManager Content;

        /// <summary>
        /// Each looping or long sound instance is null when idle; they are stopped when their
        /// action ends and are paused and resumed together by pauseAllSounds and resumeAllSounds.
        /// </summary>
        SoundEffectInstance walkSoundInstance;
        SoundEffectInstance jackHammerSoundInstance;
        SoundEffectInstance drillSoundInstance;

        //Drill

        bool usingJackHammer;

        public Texture2D jackHammerTexture;

        /// <summary>
        /// dig() sets this to digSoundCoolDownAmount after a sound plays, and update counts it down
        /// and clamps it at 0.
        /// </summary>
        int digSoundCoolDown;//To prevent too many sounds from being played. After this reaches 0 is plays another sound

        /// <summary>
        /// Built with this player as owner; update assigns it the current world every frame before
        /// calling its update.
        /// </summary>
        Grabhook grabHook;

        /// <summary>
        /// Counted down without a floor, so it can go below 0; shootGrabHook only checks that it is
        /// at or below 0.
        /// </summary>
        int grabHookCoolDown;

        /// <summary>
        /// Landing faster than this kills the player, and a ladder can only be grabbed at or below
        /// this speed. It is static, so loadData overwrites it for every Player.
        /// </summary>
        public static float maxFallSpeed = 1000 * Minor.gameScale;

        /// <summary>
        /// Fuel removed per second of drilling, truncated to a whole number each frame; it is
        /// static and overwritten by loadData.
        /// </summary>
        static float fuelConsuptionRate = 100;

        bool aboveGround;

        /// <summary>
        /// Sets up a fresh player standing one tile row above Minor.earthTop in the middle column
        /// of the world, with 300 money, no items, no fuel and no oil.
        /// </summary>
        public Player()
        {
            walkSoundInstance = null;
            jackHammerSoundInstance = null;
            drillSoundInstance = null;

            grabHook = new Grabhook(this, null);

            digSoundCoolDown = 0;
            touchTileFrameCount = 0;
            bestFetch = 0;
            currentFetch = 0;
            grabHookCoolDown = 0;
            usingJackHammer = false;//Is set to true during update if they are using it (Controls are held and press and player is moving
            collectedItems = new List<Items>();
            controls = new bool[(int)Controls.Count];

            // The body is 8*gameScale pixels smaller than a tile on each axis, so it fits through
            // a one-tile gap.
            size.X = World.tileSize - (int)(8 * Minor.gameScale);
            size.Y = World.tileSize - (int)(8 * Minor.gameScale);

            jumpSpeed = -438 * Minor.gameScale;

            moveSpeed = 180 * Minor.gameScale;
            // gameScale is applied both here and inside moveSpeed; with gameScale 1 this is 720
            // px/s², so reaching the 180 px/s top speed from rest takes 0.25 s.
            moveAccelerate = moveSpeed*4 * Minor.gameScale;

            position.X = World.tileSize * (Minor.worldWidth / 2);
            position.Y = World.tileSize * (Minor.earthTop - 1);

            money = 300;
            lanternOil = 0;
            lanternOilMaximum = 0;
            fuel = 0;
            fuelMaximum = 0;

            isJumping = false;

            items = new List<Item>();
            // -1 marks that nothing is selected, for both indices.
            currentItem = -1;
            currentDigItem = -1;
            usingPick = 0;
            addRopeLength = 0;
            addRope = false;

            diedByBoulder = false;
            diedByFall = false;

            // Needs Player.Content to be set already; see the Content field.
            LoadContent();
        }

        /// <summary>
        /// Writes Obj data first, then this player's fields in a fixed order (floats widened to
        /// double), the item list, the collected types, and last the grab hook data; loadData must
        /// read exactly this sequence.
        /// </summary>
        public void saveData(ref System.IO.FileStream fs)
        {
            saveObjData(ref fs);

            System.IO.BinaryWriter wr = new System.IO.BinaryWriter(fs);
            wr.Write((double)moveAccelerate);
            wr.Write((double)moveSpeed);
            wr.Write((double)jumpSpeed);

            wr.Write(lastXDirection);
            wr.Write((int)lastDirection);

            wr.Write(onLadder);
            wr.Write(isJumping);

            wr.Write(money);
            wr.Write(score);
            wr.Write(lanternOil);
            wr.Write(lanternOilMaximum);
            wr.Write(fuel);
            wr.Write(fuelMaximum);
            wr.Write(maxItems);

            wr.Write(currentItem);
            wr.Write(currentDigItem);

            wr.Write(touchRope);

            // Two zero doubles are written so the layout keeps these two slots; loadData reads
            // them and discards them.
            float x = 0;
            float y = 0;
            wr.Write((double)x);
            wr.Write((double)y);

            wr.Write(onElevator);
            wr.Write(addRope);
            wr.Write(currentItemUsable);

            wr.Write((double)maxFallSpeed);
            wr.Write((double)fuelConsuptionRate);

            // The count comes first so the loader knows how many (type, count) pairs follow.
            wr.Write(items.Count);
            
            for (int i = 0; i < items.Count; i++)
            {
                wr.Write((int)items[i].type);
                wr.Write(items[i].count);
            }

            wr.Write(collectedItems.Count);
            for (int i = 0; i < collectedItems.Count; i++)
            {
                wr.Write((int)collectedItems[i]);
            }

            grabHook.saveData(ref fs);
        }

        /// <summary>
        /// Reads the stream in the same order that saveData wrote it. Items and collected types are
        /// appended to the existing lists, which are not cleared here, so the lists must be empty
        /// beforehand for the inventory to match the save. Fields that are not saved, such as dead,
        /// usingPick and the cooldowns, keep their current values.
        /// </summary>
        public void loadData(ref System.IO.FileStream fs)
        {
            loadObjData(ref fs);

            System.IO.BinaryReader br = new System.IO.BinaryReader(fs);
            diedByBoulder = false;
            diedByFall = false;
            
            moveAccelerate = (float)br.ReadDouble();
            moveSpeed = (float)br.ReadDouble();
            jumpSpeed = (float)br.ReadDouble();

            lastXDirection = br.ReadInt32();
            lastDirection = (DIRECTIONS_4)br.ReadInt32();

            onLadder = br.ReadBoolean();
            isJumping = br.ReadBoolean();

            money = br.ReadInt32();
            score = br.ReadInt32();
            lanternOil = br.ReadInt32();
            lanternOilMaximum = br.ReadInt32();
            fuel = br.ReadInt32();
            fuelMaximum = br.ReadInt32();
            maxItems = br.ReadInt32();

            currentItem = br.ReadInt32();
            currentDigItem = br.ReadInt32();
            
            touchRope = br.ReadBoolean();

            // Reads and discards the two placeholder doubles so the following fields stay aligned.
            double dummy1 = br.ReadDouble();
            double dummy2 = br.ReadDouble();

            onElevator = br.ReadBoolean();
            addRope = br.ReadBoolean();
            currentItemUsable = br.ReadBoolean();
            
            // Both values are static, so loading one player changes them for every Player
            // instance.
            maxFallSpeed = (float)br.ReadDouble();
            fuelConsuptionRate = (float)br.ReadDouble();
            
            int itemTotal = br.ReadInt32();
            for (int i = 0; i < itemTotal; i++)
            {
                // The Item is built from its saved type, then its count is replaced by the saved
                // count.
                Item newItem = new Item((Items)br.ReadInt32());
                newItem.count = br.ReadInt32();
                items.Add(newItem);
            }

            int collectedItemsTotal = br.ReadInt32();
            for (int i = 0; i < collectedItemsTotal; i++)
            {
                collectedItems.Add((Items)br.ReadInt32());
            }

            grabHook.loadData(ref fs);
        }

        /// <summary>
        /// Loads every player animation, the dig tool textures and the grab hook content from the
        /// static Content. jumpAnim and stillAnim use the same texture but are separate Animation
        /// objects, so the code can play and test them separately.
        /// </summary>
        private void LoadContent()
        {
            grabhookAnim = new Animation(Content.Load<Texture2D>("player/player_grabhook_animation"), 100, false, 36);
            climbAnim = new Animation(Content.Load<Texture2D>("player/player_climb_animation"), 130, true, 36);
            jumpAnim = new Animation(Content.Load<Texture2D>("player/player_still_animation"), 50, false, 36);
            stillAnim = new Animation(Content.Load<Texture2D>("player/player_still_animation"), 350, true, 36);
            pickAnim = new Animation(Content.Load<Texture2D>("player/player_pick_animation"), 166, false, 36);
            runAnim = new Animation(Content.Load<Texture2D>("player/player_run_animation"), 150, true, 36);

            playerSprite = new Sprite();
            playerSprite.play(stillAnim);

            drillTexture = Content.Load<Texture2D>("items/Drill_Green");
            jackHammerTexture = Content.Load<Texture2D>("items/jackhammer");

            // Single image that draw rotates to show the pick swing; it is separate from the pick
            // axe animations below.
            pickImage = Content.Load<Texture2D>("items/pick_swing");

            pickAxeUpAnim = new Animation(Content.Load<Texture2D>("items/pick_up"), 100, false, 108);
            pickAxeDownAnim = new Animation(Content.Load<Texture2D>("items/pick_down"), 100, false, 108);
            pickAxeHorizontalAnim = new Animation(Content.Load<Texture2D>("items/pick_horizontal"), 100, false, 108);

            pickAxeSprite = new Sprite();

            Grabhook.LoadContent(Content);
        }

        /// <summary>
        /// Uses the first inventory entry whose category is FuelTank; without one the capacity is
        /// 0, which then caps fuel at 0.
        /// </summary>
        public int getFuelCapacity()
        {
            int fuelTank = getItem(ItemType.FuelTank);
            if (fuelTank > -1)
                return Item.getFuelCapacity(items[fuelTank].type);
            return 0;
        }

        public int getLanternCapacity()
        {
            int lantern = getItem(ItemType.Lantern);
            if (lantern > -1)
                return Item.getLanternCapacity(items[lantern].type);
            return 0;
        }

        /// <summary>
        /// Accepts -1 (no tool) up to items.Count - 1 and throws for anything else; it never
        /// returns false, so callers that pass its result on get true whenever it does not throw.
        /// </summary>
        public bool setCurrentDigItem(int currentDigItem)
        {
            if (currentDigItem < -1 || currentDigItem + 1 > items.Count)
            {
                throw new Exception("Attempt to use an invalid item to dig with.");
            }
            this.currentDigItem = currentDigItem;
            return true;
        }

        /// <summary>
        /// Throws if the stored index no longer fits the list, and returns null when no tool is
        /// selected.
        /// </summary>
        public Item getCurrentDigItem()
        {
            if (currentDigItem != -1)
            {
                if(currentDigItem >= items.Count)
                {
                    throw new Exception("item removed error");
                }
                return items[currentDigItem];
            }
            return null;
        }

        public float getLanternDistance()
        {
            int lantern = getItem(ItemType.Lantern);
            if (lantern > -1)
                return Item.getLanternDistance(items[lantern].type);
            return 0;
        }

        /// <summary>
        /// Leaves money unchanged and returns false when the balance is too low; for example, with
        /// 300 money a request for 500 fails and a request for 300 leaves 0.
        /// </summary>
        public bool reduceMoney(int amount)
        {
            if (money >= amount)
            {
                money -= amount;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clamps at 2,000,000,000 after the addition, which stays below int.MaxValue
        /// (2,147,483,647).
        /// </summary>
        public void increaseMoney(int amount)
        {
            money += amount;

            if (money > 2000000000)
            {
                money = 2000000000;
            }
        }

        public Item getCurrentItem()
        {
            if (currentItem > -1 && currentItem < items.Count)
                return items[currentItem];
            else
                return null;
        }

        /// <summary>
        /// Matches the exact item type and returns the first index found, or -1.
        /// </summary>
        public int getItem(Items itemType)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].type == itemType)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Matches the broader category (drill, lantern and so on) and returns the first index
        /// found, or -1.
        /// </summary>
        public int getItem(ItemType itemType)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].itemType == itemType)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Takes one unit off the entry and removes the entry only when its count reaches 0; it
        /// returns true only in that case. An index of -1, as returned by getItem when nothing
        /// matches, simply returns false.
        /// </summary>
        public bool removeItem(int index)
        {
            if (index <= -1 || index >= items.Count)
                return false;

            items[index].count--;
            //check for removal...
            if (items[index].count <= 0)
            {
                //adjust selection
                if (index == currentItem)
                    currentItem = -1;
                if (index == currentDigItem)
                    currentDigItem = -1;

                // Indices after the removed entry move down by one, so selections past it are
                // shifted to keep pointing at the same item. Example: with entries A, B, C and
                // currentItem 2 (C), removing the last unit of A leaves B, C and currentItem 1,
                // still C.
                items.RemoveAt(index);//remove

                if (currentItem > index)
                    currentItem--;
                if (currentDigItem > index)
                    currentDigItem--;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A type that is already held only gains one count, and this is refused when the bag is
        /// full even if the type does not use bag space. A new type first loses one unit of the
        /// immediately lower tier of its upgrade line, if held, and is then passed to the private
        /// addItem. Instant items are never stored, so getItem finds nothing for them and they
        /// always take the second path.
        /// </summary>
        public bool addItem(Items itemType)
        {
            Item newItem = new Item(itemType);
            int foundItem = getItem(itemType);
            if (foundItem >= 0 && foundItem < items.Count)
            {
                if (isItemMaxReached())
                {
                    return false;
                }
                items[foundItem].count++;
                return true;
            }
            else
            {
                //Remove inferior upgraded instruments
                if (newItem.type == Items.LanternMedium)
                    removeItem(getItem(Items.LanternSmall));
                else if (newItem.type == Items.LanternLarge)
                    removeItem(getItem(Items.LanternMedium));
                else if (newItem.type == Items.LanternHuge)
                    removeItem(getItem(Items.LanternLarge));
                else if (newItem.type == Items.LanternGigantic)
                    removeItem(getItem(Items.LanternHuge));
                else if (newItem.type == Items.LanternColossal)
                    removeItem(getItem(Items.LanternGigantic));

                // Each upgrade line is checked on its own; a given type matches at most one branch
                // across all these chains.
                if (newItem.type == Items.DrillMedium)
                    removeItem(getItem(Items.DrillSlow));
                else if (newItem.type == Items.DrillFast)
                    removeItem(getItem(Items.DrillMedium));
                else if (newItem.type == Items.DrillLaser)
                    removeItem(getItem(Items.DrillFast));
                else if (newItem.type == Items.DrillGigantic)
                    removeItem(getItem(Items.DrillLaser));
                else if (newItem.type == Items.DrillColossal)
                    removeItem(getItem(Items.DrillGigantic));

                if (newItem.type == Items.FuelTankMedium)
                    removeItem(getItem(Items.FuelTankSmall));
                else if (newItem.type == Items.FuelTankLarge)
                    removeItem(getItem(Items.FuelTankMedium));
                else if (newItem.type == Items.FuelTankHuge)
                    removeItem(getItem(Items.FuelTankLarge));
                else if (newItem.type == Items.FuelTankGigantic)
                    removeItem(getItem(Items.FuelTankHuge));
                else if (newItem.type == Items.FuelTankColossal)
                    removeItem(getItem(Items.FuelTankGigantic));

                if (newItem.type == Items.GrabHookMedium)
                    removeItem(getItem(Items.GrabHookShort));
                else if (newItem.type == Items.GrabHookLarge)
                    removeItem(getItem(Items.GrabHookMedium));
                else if (newItem.type == Items.GrabHookHuge)
                    removeItem(getItem(Items.GrabHookLarge));
                else if (newItem.type == Items.GrabHookGigantic)
                    removeItem(getItem(Items.GrabHookHuge));
                else if (newItem.type == Items.GrabHookColossal)
                    removeItem(getItem(Items.GrabHookGigantic));

                if (newItem.type == Items.JackHammerMedium)
                    removeItem(getItem(Items.JackHammerSlow));
                else if (newItem.type == Items.JackHammerFast)
                    removeItem(getItem(Items.JackHammerMedium));

                if (newItem.type == Items.PickAxeMedium)
                    removeItem(getItem(Items.PickAxeSmall));
                else if (newItem.type == Items.PickAxeLarge)
                    removeItem(getItem(Items.PickAxeMedium));
                else if (newItem.type == Items.PickAxeHuge)
                    removeItem(getItem(Items.PickAxeLarge));
                else if (newItem.type == Items.PickAxeGigantic)
                    removeItem(getItem(Items.PickAxeHuge));
                else if (newItem.type == Items.PickAxeColossal)
                    removeItem(getItem(Items.PickAxeGigantic));

                return addItem(newItem);
            }
        }

        /// <summary>
        /// Returns true when the item was applied or stored, and false only when a bag-limited item
        /// does not fit.
        /// </summary>
        private bool addItem(Item item)
        {
            // InstantUse items take effect at once and are never added to the inventory or to
            // collectedItems.
            if ((item.usage & ItemUse.InstantUse) > 0)
            {//oil, fuel, upgrades use InstantUse

                // The refill is capped at fuelMaximum; with no fuel tank the maximum is 0, so a
                // refill leaves fuel at 0.
                if (item.type == Items.FuelRefill)
                {
                    fuel += Item.fuelRefillAmount;
                    if (fuel > fuelMaximum)
                        fuel = fuelMaximum;
                }
                else if (item.type == Items.OilRefill)
                {
                    lanternOil += Item.oilRefillAmount;
                    if (lanternOil > lanternOilMaximum)
                        lanternOil = lanternOilMaximum;
                }
                else if (item.type == Items.BluePrint_1)
                {
                    if (getItem(Items.BluePrint_1_1) != -1)
                    {
                        removeItem(getItem(Items.BluePrint_1_1));
                        addItem(Items.BluePrint_1_2);
                    }
                    else if (getItem(Items.BluePrint_1_2) != -1)
                    {
                        removeItem(getItem(Items.BluePrint_1_2));
                        addItem(Items.BluePrint_1_3);
                    }
                    else if (getItem(Items.BluePrint_1_3) != -1)
                    {
                        removeItem(getItem(Items.BluePrint_1_3));
                        addItem(Items.BluePrint_1_4);
                    }
                    else if (getItem(Items.BluePrint_1_4) != -1)
                    {
                        removeItem(getItem(Items.BluePrint_1_4));
                        addItem(Items.BluePrint_1_5);
                    }
                    else if (getItem(Items.BluePrint_1_5) == -1)
                    {
                        addItem(Items.BluePrint_1_1);
                    }
                }
                else if (item.type == Items.BluePrint_2)
                {
                    if (getItem(Items.BluePrint_2_1) != -1)
                    {
                        removeItem(getItem(Items.BluePrint_2_1));
                        addItem(Items.BluePrint_2_2);
                    }
                    else if (getItem(Items.BluePrint_2_2) != -1)
                    {
                        removeItem(getItem(Items.BluePrint_2_2));
                        addItem(Items.BluePrint_2_3);
                    }
                    else if (getItem(Items.BluePrint_2_3) != -1)
                    {
                        removeItem(getItem(Items.BluePrint_2_3));
                        addItem(Items.BluePrint_2_4);
                    }
                    else if (getItem(Items.BluePrint_2_4) != -1)
                    {
                        removeItem(getItem(Items.BluePrint_2_4));
                        addItem(Items.BluePrint_2_5);
                    }
                    else if (getItem(Items.BluePrint_2_5) == -1)
                    {
                        addItem(Items.BluePrint_2_1);
                    }
                }
                else if (item.itemType == ItemType.Bag)
                {
                    maxItems = Item.getBagCapacity(item.type);
                }

                return true;
            }

            // Recorded before the capacity check, so a pickup that is refused still counts as seen
            // by isItemNew.
            collectedItems.Add(item.type);

            if ((item.usage & ItemUse.CapacityAdd) > 0)
            {
                if (isItemMaxReached())
                    return false;//Cannot carry anymore
            }

            // A new entry is appended, with whatever count the Item constructor gave it.
            items.Add(item);

            // Both maximums are recomputed from the held tank and lantern; the current fuel and
            // oil amounts are not changed here.
            fuelMaximum=getFuelCapacity();
            lanternOilMaximum=getLanternCapacity();


            return true;
        }

        /// <summary>
        /// Sums the counts, not the entries, of CapacityAdd items; for example, 3 ore plus 2 gems
        /// count as 5 whatever other items are held.
        /// </summary>
        public int getItemCount()
        {
            int ItemCount = 0;
            for (int i = 0; i < items.Count; i++)
            {
                if ((items[i].usage & ItemUse.CapacityAdd) > 0)//Only count InventoryItems towards bag limit
                {
                    ItemCount += items[i].count;
                }
            }
            return ItemCount;
        }

        public int getItemMaximum()
        {
            return maxItems;
        }

        /// <summary>
        /// The bag is full once the count reaches the limit, so with a limit of 10 the tenth item
        /// fits and the eleventh does not.
        /// </summary>
        public bool isItemMaxReached()
        {
            if (getItemCount() >= maxItems)
                return true;
            return false;
        }

        /// <summary>
        /// Linear scan of collectedItems; it is true only if the type was never stored through the
        /// private addItem.
        /// </summary>
        public bool isItemNew(Items item)
        {
            bool newItem = true;
            for (int i = 0; i < collectedItems.Count; i++)
            {
                if (collectedItems[i] == item)
                    newItem = false;
            }
            return newItem;
        }

        /// <summary>
        /// -1 clears the selection. An item that is not Usable is refused with no change. Dig tools
        /// are routed to setCurrentDigItem and leave currentItem as it was. The equip sound plays
        /// for any accepted item other than -1.
        /// </summary>
        public bool setCurrentItem(int currentItem)//if this returns false the item places on the map could not be placed
        {
            if (currentItem < -1 || currentItem >= items.Count)
                return false;

            if (currentItem != -1)
            {
                if ((items[currentItem].usage & ItemUse.Usable) <= 0)
                    return false;

                try
                {
                    Minor.equipItemSound.Play();
                }
                catch
                {
                }

                if ((items[currentItem].itemType == ItemType.Drill) || (items[currentItem].itemType == ItemType.PickAxe) ||
                    (items[currentItem].itemType == ItemType.JackHammer))
                {
                    return setCurrentDigItem(currentItem);//Set Current Digging Item
                }
            }
            // While the grab hook animation plays, the call reports success but keeps the current
            // selection.
            if (playerSprite.isAnimPlaying(grabhookAnim))//Don't want them to change anim while play hook Anim happening
                return true;

            this.currentItem = currentItem;//Set Current non Digging Item
            return true;
        }

        public List<Item> getItems()
        {
            return items;
        }

        /// <summary>
        /// Negative amounts are allowed and stop at 0; positive amounts stop at the lantern
        /// capacity.
        /// </summary>
        public void addOil(int amount)
        {
            lanternOil += amount;
            if (lanternOil > lanternOilMaximum)
            {
                lanternOil = lanternOilMaximum;
            }
            else if (lanternOil < 0)
                lanternOil = 0;
        }

        /// <summary>
        /// Float division; with no lantern both values are 0 and the result is NaN.
        /// </summary>
        public float getLanternOilPercent()
        {
            return (float)lanternOil / (float)lanternOilMaximum;
        }

        public int getLanternOilAmount()
        {
            return lanternOil;
        }

        public int getLanternOilMaximum()
        {
            return lanternOilMaximum;
        }

        /// <summary>
        /// Same clamping as addOil, applied to the fuel tank.
        /// </summary>
        public void addFuel(int amount)
        {
            fuel += amount;
            if (fuel > fuelMaximum)
            {
                fuel = fuelMaximum;
            }
            else if (fuel < 0)
                fuel = 0;
        }

        /// <summary>
        /// Float division; with no fuel tank both values are 0 and the result is NaN.
        /// </summary>
        public float getFuelPercent()
        {
            return (float)fuel / (float)fuelMaximum;
        }

        public int getFuelAmount()
        {
            return fuel;
        }

        public int getFuelMaximum()
        {
            return fuelMaximum;
        }

        public int getMoney()
        {
            return money;
        }

        /// <summary>
        /// Runs one frame: deltaTime is in seconds and deltaMS in milliseconds. The order matters:
        /// selections are made valid first, then velocity is built from gravity, ladders and input,
        /// digging and item use act on that state, collision moves the player, and sprites are
        /// advanced last.
        /// </summary>
        public void update(float deltaTime, int deltaMS, World world)
        {
            // Damps controller rumble by 20% per frame, so the decay depends on the frame rate.
            Minor.rumbleAmount *= 0.8f;

            // Any sound paused by pauseAllSounds resumes as soon as update runs again.
            resumeAllSounds();

            if (usingPick > 0)
                usingPick -= deltaMS;
            if (usingPick < 0)
                usingPick = 0;

            // No clamp here; see grabHookCoolDown.
            if (grabHookCoolDown > 0)
                grabHookCoolDown -= deltaMS;

            if (digSoundCoolDown > 0)
            {
                digSoundCoolDown -= deltaMS;
                if (digSoundCoolDown < 0)
                    digSoundCoolDown = 0;
            }

            // currentItem must never point at a dig tool, so one that does is dropped.
            if (currentItem > -1 && currentItem < items.Count)
            {
                if ((items[currentItem].itemType == ItemType.Drill) || (items[currentItem].itemType == ItemType.JackHammer) ||
                    (items[currentItem].itemType == ItemType.PickAxe))
                {
                    currentItem = -1;
                }
            }
            // currentDigItem must point at a dig tool, so anything else is dropped.
            if (currentDigItem > -1 && currentDigItem < items.Count)
            {
                if ((items[currentDigItem].itemType != ItemType.Drill) && (items[currentDigItem].itemType != ItemType.JackHammer) &&
                    (items[currentDigItem].itemType != ItemType.PickAxe))
                {
                    currentDigItem = -1;
                }
            }
            // With no dig tool selected, a drill is preferred over a pick axe; if neither is held,
            // the index stays -1.
            if (currentDigItem == -1)
            {
                currentDigItem = getItem(ItemType.PickAxe);
                int drillSearch = getItem(ItemType.Drill);
                if (drillSearch > -1)
                {
                    currentDigItem = drillSearch;
                }
            }

            touchingTeleporter = false;
            if(world.objectMapOverlap(this, (int)TILE_TYPE.TELEPORTER))
            {
                touchingTeleporter = true;
            }

            // The hook needs the current world before grabHook.update runs at the end of this
            // method.
            grabHook.world = world;
            
            //Lantern Oil
            if (world.objectMapOverlap(this, (int)TILE_TYPE.EMPTY))
                lanternOil -= deltaMS;
            // Oil drains one unit per millisecond while the player overlaps EMPTY tiles, so 5000
            // oil lasts 5 seconds; the result is then kept within 0 and the lantern capacity.
            if (lanternOil < 0)
                lanternOil = 0;
            if (lanternOil > lanternOilMaximum)
                lanternOil = lanternOilMaximum;

            // Gravity of 80 tiles per second squared; at deltaTime 1/60 that adds about 1.33 tiles
            // per second each frame.
            velocity.Y += World.tileSize * 80 * deltaTime;//0+80+80+80...

            // Limits one frame's vertical step to a single tile; at deltaTime 1/60 that caps the
            // speed at 60 tiles per second.
            if (velocity.Y * deltaTime > World.tileSize)
                velocity.Y = World.tileSize / deltaTime;

            // The ladder is only grabbed at or below maxFallSpeed; a faster fall passes through so
            // the landing check can still kill.
            if (world.mapCollision((int)position.X + World.tileSize/2, (int)position.Y, (int)size.X-World.tileSize, (int)size.Y, (int)TILE_TYPE.LADDER) && velocity.Y <= maxFallSpeed)
            {
                onLadder = true;
                // Counting the ladder as floor lets floor-gated actions such as drilling and the
                // grab hook work while climbing.
                touchingFloor = true;

                bool movingLadder = false;

                // Horizontal speed is damped by 20% per frame and any downward speed is cancelled,
                // so the player hangs on the ladder.
                velocity.X *= 0.8f;
                if (velocity.Y > 0)
                    velocity.Y = 0;

                if (controls[(int)Controls.Up])
                {
                    velocity.Y = -100 * Minor.gameScale;
                    lastDirection = DIRECTIONS_4.UP;
                    movingLadder = true;
                }
                // When Up and Down are both held, Down wins because it is assigned last.
                if (controls[(int)Controls.Down])
                {
                    velocity.Y = 150 * Minor.gameScale;
                    lastDirection = DIRECTIONS_4.DOWN;
                    movingLadder = true;
                }
                // Climb and still animations never cut a pick swing short.
                if (!playerSprite.isAnimPlaying(pickAnim))
                {
                    if (movingLadder)
                        playerSprite.play(climbAnim);
                    else
                        playerSprite.play(stillAnim);
                }
            }
            else
            {
                // Up and Down still set the facing off a ladder, so the player can dig up or down
                // while standing.
                if (controls[(int)Controls.Up])
                {
                    lastDirection = DIRECTIONS_4.UP;
                }
                if (controls[(int)Controls.Down])
                {
                    lastDirection = DIRECTIONS_4.DOWN;
                }
                onLadder = false;
            }

            //if neither right or left button is pressed decrease horizontal velocity
            if (!controls[(int)Controls.Left] && !controls[(int)Controls.Right])
                velocity.X *= 0.88f;

            // With both Left and Right held, neither branch runs and, since the damping above also
            // needs both released, horizontal speed is kept as it is.
            bool movingRunning = false;
            {
                if (!controls[(int)Controls.Left] || !controls[(int)Controls.Right])
                {
                    if (controls[(int)Controls.Left])
                    {
                        // Example at gameScale 1, deltaTime 1/60 and horizontalAmount 1: each
                        // frame adds 12 px/s, reaching the 180 px/s limit after 15 frames.
                        velocity.X -= moveAccelerate * deltaTime * horizontalAmount;
                        movingRunning = true;
                        if (velocity.X < -moveSpeed)
                            velocity.X = -moveSpeed;
                        lastXDirection = -1;
                        lastDirection = DIRECTIONS_4.LEFT;
                    }
                    if (controls[(int)Controls.Right])
                    {
                        velocity.X += moveAccelerate * deltaTime * horizontalAmount;
                        movingRunning = true;
                        if (velocity.X > moveSpeed)
                            velocity.X = moveSpeed;
                        lastXDirection = 1;
                        lastDirection = DIRECTIONS_4.RIGHT;
                    }
                }
            }

            //Clean up single frame animations
            if (!grabHook.isInUse())
            {
                // When the hook is no longer in use, the hook animation falls back to standing.
                if (playerSprite.isAnimPlaying(grabhookAnim))
                    playerSprite.play(stillAnim);
            }

            // Footsteps stop in mid-air.
            if (!touchingFloor)
            {
                if (walkSoundInstance != null)
                {
                    walkSoundInstance.Stop();
                    walkSoundInstance = null;
                }
            }

            // Run or still is only chosen while one of the four movement animations is playing, so
            // pick and hook animations are not overridden.
            if ((touchingFloor && !onLadder) || scramblingUp)
            {
                if ((playerSprite.isAnimPlaying(runAnim) || playerSprite.isAnimPlaying(stillAnim) ||
                    playerSprite.isAnimPlaying(jumpAnim) || playerSprite.isAnimPlaying(climbAnim)))
                {

                    if (movingRunning)
                    {
                        playerSprite.play(runAnim);

                        if (walkSoundInstance == null)
                        {
                            try
                            {
                                float relativeY = position.Y+size.Y/2;
                                float earthStartY = (Minor.earthTop + 1) * World.tileSize;
                            }
                            catch
                            {
                            }
                        }
                    }
                    else
                    {
                        // Standing still stops and frees the walk sound before switching to the
                        // still animation.
                        if (walkSoundInstance != null)
                        {
                            walkSoundInstance.Stop();
                            walkSoundInstance.Dispose();
                            walkSoundInstance = null;
                        }

                        playerSprite.play(stillAnim);
                    }
                }
            }

            // Being on a rope cancels ladder state, which lets the jump check below pass.
            if (touchRope)
                onLadder = false;

            // A jump needs the button held, floor contact, no ladder, a released latch and no hook
            // animation; it is also refused when velocity.Y is exactly -120 or 300 times
            // gameScale.
            if (controls[(int)Controls.Jump] && touchingFloor && !onLadder && !isJumping && velocity.Y != -120 * Minor.gameScale && velocity.Y != 300 * Minor.gameScale
                && !playerSprite.isAnimPlaying(grabhookAnim))
            {
                playerSprite.play(jumpAnim);
                velocity.Y = jumpSpeed;
                isJumping = true;
                // On an elevator the player is also lifted by half a tile plus an eighth; with
                // integer division and a 32 px tile that is 16 + 4 = 20 px.
                if (onElevator)
                {
                    position.Y -= World.tileSize / 2 + World.tileSize / 8;
                }
                try
                {
                    // Pitch is random in the range -0.05 to 0.05, so repeated jumps do not sound
                    // identical.
                    float pitch = (float)Minor.rnd.NextDouble() * 0.1f;
                    pitch -= 0.05f;
                    Minor.jumpSound.Play(0.9f, pitch, 0, false);
                }
                catch
                {
                }
            }
            if (!controls[(int)Controls.Jump])
                isJumping = false;

            // A pick swing digs once, at the end: its animation must have finished, the 500 ms
            // timer must have run out, and the selected tool must still be a pick axe. The dig
            // amount is the pick's rate times this frame's deltaTime.
            if (playerSprite.isAnimOver() && playerSprite.isAnimPlaying(pickAnim) && usingPick <= 0 && 
                currentDigItem > -1 && currentDigItem < items.Count && items[currentDigItem].itemType == ItemType.PickAxe)
            {
                float digRate = 0;
                digRate = Item.getPickDigRate(items[currentDigItem].type);
                dig(digRate, deltaTime, world);

                playerSprite.play(runAnim);
                pickAxeSprite.play(null);
            }
            // Releasing Drill stops the jackhammer at once, while the drill's pitch winds down by
            // 0.06 per frame and stops once it reaches -1, after 17 frames from pitch 0.
            if (!controls[(int)Controls.Drill])
            {
                if (jackHammerSoundInstance != null)
                {
                    jackHammerSoundInstance.Stop();
                    jackHammerSoundInstance = null;
                }
                if (drillSoundInstance != null)
                {
                    drillSoundInstance.Pitch -= 0.06f;
                    if (drillSoundInstance.Pitch <= -1)
                    {
                        drillSoundInstance.Stop();
                        drillSoundInstance = null;
                    }
                }
            }
            else
            {
                if (jackHammerSoundInstance != null)
                    jackHammerSoundInstance.Pitch = 0;
                if (drillSoundInstance != null)
                    drillSoundInstance.Pitch = 0;
            }
            // Cleared every frame; the check after the digging code stops the jackhammer sound
            // whenever this is false.
            usingJackHammer = false;

            if (currentDigItem > -1 && currentDigItem < items.Count)
            {
                // A swing can only start once the previous one has finished; the pick sprite gets
                // the animation for the current facing, with the horizontal one used for left and
                // right.
                if (controls[(int)Controls.Drill] && usingPick <= 0 && !playerSprite.isAnimPlaying(pickAnim) &&
                    items[currentDigItem].itemType == ItemType.PickAxe)
                {
                    {
                        try
                        {
                            Minor.pickSwingSound.Play();
                        }
                        catch
                        {
                        }
                        usingPick = 500;
                        pickAxeSprite.play(pickAnim);

                        if (lastDirection == DIRECTIONS_4.DOWN)
                            pickAxeSprite.play(pickAxeDownAnim);
                        else if (lastDirection == DIRECTIONS_4.UP)
                            pickAxeSprite.play(pickAxeUpAnim);
                        else
                            pickAxeSprite.play(pickAxeHorizontalAnim);


                        playerSprite.play(pickAnim);
                    }
                }

                // The drill works only with footing (floor, ladder or hook animation) and fuel
                // above 0. Each frame it slows horizontal movement by 10%.
                if (items[currentDigItem].itemType == ItemType.Drill)
                {
                    if (fuel < 0)
                        fuel = 0;
                    if (controls[(int)Controls.Drill])
                    {
                        if (touchingFloor || onLadder || playerSprite.isAnimPlaying(grabhookAnim))
                        {
                            //Fuel
                            if (fuel > 0)
                            {
                                float digRate = 0;
                                digRate = Item.getDrillDigRate(items[currentDigItem].type);
                                velocity.X *= 0.9f;

                                // The cost is truncated to an int each frame: at rate 100 and
                                // deltaTime 1/60 that is (int)1.67 = 1, so about 60 fuel per
                                // second at 60 frames per second.
                                fuel -= (int)(deltaTime * fuelConsuptionRate);
                                if (drillSoundInstance == null)
                                {
                                    try
                                    {
                                        // Starts a looping drill sound at volume 0.57, only when
                                        // none is held already.
                                        drillSoundInstance = Minor.drillSound.Play(0.57f, 0, 0, true);
                                    }
                                    catch
                                    {
                                    }
                                }
                                int digState = dig(digRate, deltaTime, world);
                                // When dig reports -2 the same fuel cost is taken again, doubling
                                // the cost of that frame.
                                if (digState == -2)//Extra cost to dig into a boulder
                                    fuel -= (int)(deltaTime * fuelConsuptionRate);
                            }
                        }
                    }//Don't show the drill as inuse if no fuel.
                }
            }


            if (!usingJackHammer && jackHammerSoundInstance != null)
            {
                jackHammerSoundInstance.Stop();
                jackHammerSoundInstance = null;
            }

            // Both flags are per-frame; the item checks below set them again when they apply.
            addRope = false;
            currentItemUsable = false;

            if (currentItem > -1 && currentItem < items.Count)
            {
                if (items[currentItem].itemType == ItemType.Ladder)
                {
                    // A ladder can be built from the floor or from a ladder, but not from a rope
                    // and not above tile row earthTop + 1.
                    if ((touchingFloor || onLadder) && (!touchRope && (int)position.Y > World.tileSize * (Minor.earthTop + 1)))
                    {
                        currentItemUsable = true;
                        if (controls[(int)Controls.Use])
                        {
                            // One ladder unit is used up only when world.ladder reports that a
                            // ladder was placed at the player's centre.
                            if (world.ladder((int)position.X + (int)size.X / 2, (int)position.Y + (int)size.Y / 2, deltaTime))
                            {
                                removeItem(currentItem);
                                try
                                {
                                    Minor.buildSound.Play();
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
                else if (items[currentItem].itemType == ItemType.Elevator)
                {
                    // An elevator needs solid footing away from ladders and ropes, and a depth
                    // between tile row earthTop + 1 and 400 rows above the bottom of the world.
                    if (touchingFloor && !onLadder && !touchRope && (int)position.Y > World.tileSize * (Minor.earthTop + 1)
                        && position.Y < (Minor.worldHeight - 400) * World.tileSize)
                    {
                        currentItemUsable = true;
                        if (controls[(int)Controls.Use])
                        {
                            // The 2x2 point at the player's centre must be EMPTY or SKY; then
                            // AddRope and AddRopeLength are set for this frame only, and one
                            // elevator is used up.
                            if (world.mapCollision((int)position.X + (int)size.X / 2, (int)position.Y + (int)size.Y / 2,2,2,(int)TILE_TYPE.EMPTY) ||
                                world.mapCollision((int)position.X + (int)size.X / 2, (int)position.Y + (int)size.Y / 2,2,2,(int)TILE_TYPE.SKY))
                            {
                                addRope = true;
                                addRopeLength = Item.getElevatorLength(items[currentItem].type);
                                removeItem(currentItem);
                                try
                                {
                                    Minor.buildSound.Play();
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
                else if (items[currentItem].itemType == ItemType.GrabHook)
                {
                    if (touchingFloor && !touchRope && (int)position.Y > World.tileSize * (Minor.earthTop + 1))
                    {
                        currentItemUsable = true;
                        if (controls[(int)Controls.Use])
                        {
                            // The hook is not used up; its length is set from the held hook type
                            // every time before shootGrabHook checks the cooldown.
                            int length = Item.getGrabHookLength(items[currentItem].type);
                            grabHook.setMaxLength(length);
                            shootGrabHook();
                        }//The player may choose to not use the grabhook even if its available
                    }
                }
                else if (items[currentItem].itemType == ItemType.Teleporter)
                {
                    // The teleporter only needs the player below tile row earthTop + 1; teleport
                    // does not use up the item.
                    if ((int)position.Y > World.tileSize * (Minor.earthTop + 1))
                    {
                        currentItemUsable = true;
                        if (controls[(int)Controls.Use])
                        {
                            teleport();
                        }
                    }
                }
            }

            //Set before collisions changed state
            bool wasFallingTooFast = false;
            // Example: landing at a speed above maxFallSpeed sets diedByFall and calls kill, even
            // though collision stops the fall on this same frame.
            if (velocity.Y > maxFallSpeed)
                wasFallingTooFast = true;

            // Kept so the push that collision applies can be measured below.
            Vector2 positionBeforeCollision = position;

            bool hitGround = false;
            // Returns whether any solid tile was hit and reports ground contact through hitGround.
            if (world.objectMapSolidCollision(this, ref hitGround, deltaTime))
            {
                if (hitGround)
                {
                    if (wasFallingTooFast)
                    {
                        diedByFall = true;
                        kill();
                    }
                }
                if (hitGround)
                    touchTileFrameCount++;
                else
                {
                    touchTileFrameCount = 0;
                    touchTileMovement.X = 0;
                    touchTileMovement.Y = 0;
                }
            }
            else
            {
                touchTileFrameCount = 0;
                touchTileMovement.X = 0;
                touchTileMovement.Y = 0;
            }
            // Adds the integer-truncated correction from this frame; it is reset whenever the
            // ground streak breaks.
            if (touchTileFrameCount > 0)
            {
                touchTileMovement.X += ((int)positionBeforeCollision.X - (int)position.X);
                touchTileMovement.Y += ((int)positionBeforeCollision.Y - (int)position.Y);
            }
            else
            {
                touchTileMovement.X = 0;
                touchTileMovement.Y = 0;
            }

            // Scrambling up: when moving sideways (not holding Down or Drill, not falling fast,
            // not swinging), the tile ahead at foot height is solid, the tile above it is free and
            // the tile above the player's centre is free, the player is launched up at 6 tiles per
            // second.
            scramblingUp = false;
            if (controls[(int)Controls.Left] || controls[(int)Controls.Right])//If not moving don't want this happening
            {
                if (!controls[(int)Controls.Down] && !wasFallingTooFast && !controls[(int)Controls.Drill] 
                    && !playerSprite.isAnimPlaying(pickAnim))
                {
                    // Example with a 32 px tile, size 24 and position (100, 200): facing right
                    // gives (100+8)/32 = 3, then column 4, x 128; facing left gives (100+16)/32 =
                    // 3, then column 2, x 64. With lastXDirection 0 it checks column 0.
                    int checkTileX = 0;
                    if (lastXDirection > 0)
                    {
                        checkTileX = ((int)position.X + (int)(size.X / 3)) / World.tileSize;
                        checkTileX++;
                    }
                    else if (lastXDirection < 0)
                    {
                        checkTileX = ((int)position.X + (int)(size.X / 1.5f)) / World.tileSize;
                        checkTileX--;
                    }
                    checkTileX *= World.tileSize;

                    // The foot row uses (int)(24/1.1) = 21, so (200+21)/32 = 6, giving y 192.
                    int checkTileY = ((int)position.Y + (int)(size.Y / 1.1f)) / World.tileSize;
                    checkTileY *= World.tileSize;

                    //No tiles collide with -width to width*2 widths two make sure the player is not standing there
                    if (!controls[(int)Controls.Drill] && !world.mapSolidCollision(checkTileX, checkTileY - World.tileSize, World.tileSize, World.tileSize)
                        && world.mapSolidCollision(checkTileX, checkTileY, World.tileSize, World.tileSize))
                    {
                        checkTileX = ((int)position.X + (int)(size.X / 2)) / World.tileSize;
                        checkTileX *= World.tileSize;

                        if (!world.mapSolidCollision(checkTileX, checkTileY - World.tileSize, World.tileSize, World.tileSize))
                        {
                            velocity.Y = -World.tileSize * 6;
                            scramblingUp = true;
                        }
                    }
                }
            }

            // The pick sprite only advances while an animation is set on it.
            if (!pickAxeSprite.isAnimPlaying(null))
                pickAxeSprite.update(deltaMS);

            // The hook and the player sprite advance after movement and collision, so they use
            // this frame's final position.
            grabHook.update(deltaTime);

            playerSprite.update(deltaMS);
        }

        /// <summary>
        /// Digs at a single point chosen by lastDirection and returns world.dig's result: -1 when
        /// nothing happened, -2 for a boulder, or a tile index into Minor.tileData. A tile that
        /// yields an item adds it, shows floating text, plays a find sound and adds to the score; a
        /// dig sound plays at most once per cooldown.
        /// </summary>
        private int dig(float digRate, float deltaTime, World world)
        {
            int[] digBlocks=new int[2];
            digBlocks[0] = -1;//-1: Did Nothing: -2: Hit Boulder
            digBlocks[1] = -1;
            if (lastDirection == DIRECTIONS_4.LEFT)
            {
                // Left digs 6*gameScale px beyond the left edge at two thirds of the height; right
                // digs past the right edge at one third; up digs 12*gameScale px above the centre;
                // down digs 4*gameScale px below the feet.
                digBlocks[0] = world.dig((int)position.X - (int)(6 * Minor.gameScale), (int)position.Y + (int)(size.Y / 1.5f),
                    deltaTime * digRate, true);
            }
            if (lastDirection == DIRECTIONS_4.RIGHT)
            {
                digBlocks[0] = world.dig((int)position.X + (int)size.X + (int)(6 * Minor.gameScale),
                    (int)position.Y + (int)size.Y / 3, deltaTime * digRate, true);
            }
            if (lastDirection == DIRECTIONS_4.UP)
            {
                digBlocks[0] = world.dig((int)position.X + (int)size.X / 2, (int)position.Y - (int)(12 * Minor.gameScale),
                    deltaTime * digRate, true);
            }
            if (lastDirection == DIRECTIONS_4.DOWN)
            {
                digBlocks[0] = world.dig((int)position.X + (int)size.X/2,
                                         (int)position.Y + (int)size.Y + (int)(4*Minor.gameScale), deltaTime * digRate, true);
            }

            int index = 0;
            if (digBlocks[index] > -1 && Minor.tileData[digBlocks[index]].itemGiven != Items.None)
            {

                Item foundItem = new Item(Minor.tileData[digBlocks[index]].itemGiven);
                // isItemNew is checked before addItem, because addItem records the type as
                // collected.
                if ((foundItem.usage & ItemUse.Resource) > 0)//Play a sound if its worth money. (Items are value, gas, oil)
                {
                    if (isItemNew(Minor.tileData[digBlocks[index]].itemGiven))
                    {
                        // position is shifted only to offset the particle and is put back straight
                        // after; Vector2 is a struct, so the particle keeps the shifted copy.
                        position.X -= (int)(40 * Minor.gameScale);
                        Particle part = new Particle(position, new Vector2(0, -100), new Vector2(0, 0), new Vector2(0, 0), 1500, 1500,
                        PARTICLE_REACTION.NONE, "New resource found", new Color(255, 255, 255, 190));
                        position.X += (int)(40 * Minor.gameScale);
                        Minor.partSys.addParticle(part);
                        try
                        {
                            Minor.newResourceFoundSound.Play();
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        try
                        {
                            Minor.resourceFoundSound.Play();
                        }
                        catch
                        {
                        }
                    }
                }
                // A false result means the item did not fit, which shows "Inventory full" in place
                // of the item name.
                if (addItem(Minor.tileData[digBlocks[index]].itemGiven))
                {
                    position.X -= (int)(32 * Minor.gameScale);
                    Particle part = new Particle(position, new Vector2(-100*Minor.gameScale, -300*Minor.gameScale), 
                        new Vector2(100 * Minor.gameScale, 0), new Vector2(0, World.tileSize*10), 1000, 1000,
                        PARTICLE_REACTION.NONE, new Item(Minor.tileData[digBlocks[index]].itemGiven).name, 
                        new Color(255,255,255,160));
                    Minor.partSys.addParticle(part);
                    position.X += (int)(32*Minor.gameScale);

                    // The full-bag warning only appears when the count lands exactly on the limit.
                    if (getItemCount() == getItemMaximum())
                    {
                        position.X -= 80 * Minor.gameScale;
                        part = new Particle(position, new Vector2(0, -10 * Minor.gameScale), new Vector2(0, 0), new Vector2(0, 0), 3000, 3000,
                        PARTICLE_REACTION.NONE, "Warning: Your inventory is now full", new Color(255, 255, 255, 190));
                        Minor.partSys.addParticle(part);
                        position.X += 80 * Minor.gameScale;
                    }
                }
                else
                {
                    position.X -= 40 * Minor.gameScale;
                    Particle part = new Particle(position, new Vector2(0, -100 * Minor.gameScale), new Vector2(0, 0), new Vector2(0, 0), 1500, 1500,
                                            PARTICLE_REACTION.NONE, "Inventory full", new Color(255,255,255,190));
                    Minor.partSys.addParticle(part);
                    position.X += 40 * Minor.gameScale;
                }

                // The item's value is added to the score even when the item did not fit in the
                // bag.
                score += new Item(Minor.tileData[digBlocks[index]].itemGiven).value;
            }


            // Sound and rumble happen only when a block or boulder was hit and the cooldown has
            // run out; the cooldown is restarted only if the sound played without throwing. A
            // boulder rumbles at 0.6 and other tiles at 1.
            if (digSoundCoolDown <= 0)
            {
                if (digBlocks[index] == -2 || digBlocks[index] >= 0)
                {
                    double percent = Minor.rnd.NextDouble();
                    // Pitch is random in the range -0.1 to 0.1.
                    float pitch = (float)(Minor.rnd.NextDouble() * 0.2);

                    pitch -= 0.1f;

                    if (digBlocks[index] == -2)
                    {
                        try
                        {
                            Minor.digDirtSound[4].Play(1, pitch, 0, false);
                            digSoundCoolDown = digSoundCoolDownAmount;
                        }
                        catch
                        {
                        }
                        Minor.rumbleAmount = 0.6f;
                    }
                    else
                    {
                        try
                        {
                            Minor.digDirtSound[4].Play(1, pitch, 0, false);
                            digSoundCoolDown = digSoundCoolDownAmount;
                        }
                        catch
                        {
                        }
                        Minor.rumbleAmount = 1;
                    }
                }
            }

            return digBlocks[index];
        }

        /// <summary>
        /// Fires only when the cooldown has expired and no hook animation is playing, then restarts
        /// the cooldown.
        /// </summary>
        private void shootGrabHook()
        {
            if (grabHookCoolDown <= 0 && !playerSprite.isAnimPlaying(grabhookAnim))
            {
                playerSprite.play(grabhookAnim);
                try
                {
                    Minor.launchGrabHookSound.Play();
                }
                catch
                {
                }   
                grabHookCoolDown = grabHookCoolDownAmount;
                grabHook.launch();
            }
        }

        /// <summary>
        /// Sends the player back to the middle column at tile row earthTop with no velocity, marks
        /// it dead by teleporter and stops the hook. Unlike kill, the inventory is kept.
        /// </summary>
        public void teleport()
        {
            Minor.callElevators = true;
            dead = true;
            position.Y = World.tileSize*Minor.earthTop;
            position.X = World.tileSize * (Minor.worldWidth / 2);
            velocity.X = 0;
            velocity.Y = 0;
            playerSprite.play(stillAnim);
            grabHookCoolDown = grabHookCoolDownAmount;
            grabHook.stop();

            diedByTeleporter = true;

            try
            {
                Minor.teleporterSound.Play(1.0f, 0.0f, 0.0f, false);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Marks the player dead, returns it to the middle column at tile row earthTop, stops the
        /// hook and held sounds, and removes every item flagged DeathLost.
        /// </summary>
        public void kill()
        {
            Minor.callElevators = true;
            try
            {
            Minor.deathSound.Play();
            }
            catch
            {
            }
            dead = true;
            diedByTeleporter = false;
            playerSprite.play(stillAnim);
            grabHookCoolDown = grabHookCoolDownAmount;
            grabHook.stop();
            position.Y = World.tileSize*Minor.earthTop;
            position.X = World.tileSize * (Minor.worldWidth / 2);
            velocity.X = 0;
            velocity.Y = 0;

            // removeItem takes one unit at a time, and i-- makes the loop revisit the same index.
            // An entry with count 3 is therefore decremented three times until it is removed, and
            // then the next entry, which has shifted into that index, is checked.
            for (int i = 0; i < items.Count; i++)
            {
                if ((items[i].usage & ItemUse.DeathLost) > 0)
                {
                    removeItem(i);
                    i--;
                }
            }

            // Held sounds are stopped but their instances are kept, not set to null.
            if (walkSoundInstance != null && walkSoundInstance.State == SoundState.Playing)
                walkSoundInstance.Stop();
            if (jackHammerSoundInstance != null && jackHammerSoundInstance.State == SoundState.Playing)
                jackHammerSoundInstance.Stop();
            if (drillSoundInstance != null && drillSoundInstance.State == SoundState.Playing)
                drillSoundInstance.Stop();
        }

        /// <summary>
        /// Only playing sounds are paused; the next update call resumes them.
        /// </summary>
        public void pauseAllSounds()
        {
            if (walkSoundInstance != null && walkSoundInstance.State == SoundState.Playing)
                walkSoundInstance.Pause();
            if (jackHammerSoundInstance != null && jackHammerSoundInstance.State == SoundState.Playing)
                jackHammerSoundInstance.Pause();
            if (drillSoundInstance != null && drillSoundInstance.State == SoundState.Playing)
                drillSoundInstance.Pause();

            grabHook.pauseSounds();
        }

        public void resumeAllSounds()
        {
            if(walkSoundInstance!=null && walkSoundInstance.State==SoundState.Paused)
                walkSoundInstance.Resume();
            if (jackHammerSoundInstance != null && jackHammerSoundInstance.State == SoundState.Paused)
                jackHammerSoundInstance.Resume();
            if (drillSoundInstance != null && drillSoundInstance.State == SoundState.Paused)
                drillSoundInstance.Resume();

            grabHook.resumeSounds();
        }

        /// <summary>
        /// Loaded in LoadContent and drawn rotated during a pick swing.
        /// </summary>
        Texture2D pickImage;
        /// <summary>
        /// Draws in this order: the build preview on the tile under the player's centre (green when
        /// the item can be used, red when not), the grab hook, the player at sprite scale 1, then
        /// the swinging pick or the held drill or jackhammer.
        /// </summary>
        public override void draw(SpriteBatch spriteBatch, Vector2 camera, Vector2 cameraSize)
        {
            Rectangle Rect;
            Rect.X = (int)position.X - (int)camera.X;
            Rect.Y = (int)position.Y - (int)camera.Y;
            Rect.Width = (int)size.X;
            Rect.Height = (int)size.Y;

            if (currentItem > -1 && currentItem < items.Count && (items[currentItem].usage & ItemUse.Buildable) > 0)
            {
                // Snaps the preview to the tile containing the player's centre: for example, with
                // a 32 px tile and centre x 140, 140/32 = 4, giving x 128, then the camera is
                // subtracted.
                Rect.X = ((int)position.X + (int)size.X / 2) / World.tileSize;
                Rect.X *= World.tileSize;
                Rect.X -= (int)camera.X;

                Rect.Y = ((int)position.Y + (int)size.Y / 2) / World.tileSize;
                Rect.Y *= World.tileSize;
                Rect.Y -= (int)camera.Y;

                Rect.Width = World.tileSize;
                Rect.Height = World.tileSize;

                Color colorOverlay = new Color(255, 0, 0, 240);

                if (currentItemUsable)
                    colorOverlay = new Color(0, 200, 0, 240);
                spriteBatch.Draw(items[currentItem].image, Rect, new Color(255, 255, 255, 255));
                spriteBatch.Draw(Minor.whiteTexture, Rect, colorOverlay);
            }

            // Positions are truncated to whole pixels before the camera offset is subtracted.
            Vector2 renderPoint = new Vector2((float)((int)position.X - (int)camera.X), (float)((int)position.Y - (int)camera.Y));
            
            Rect.X = (int)(renderPoint.X);
            Rect.Y = (int)(renderPoint.Y);
            
            SpriteEffects sprite_effect = SpriteEffects.None;
            // The sprite faces right by default and is mirrored after moving left.
            if (lastXDirection < 0)
                sprite_effect = SpriteEffects.FlipHorizontally;
            

            grabHook.draw(spriteBatch, camera, cameraSize);

            // The global sprite scale is forced to 1 for the player and restored afterwards, so
            // other sprites keep their scale.
            float prvScale = Sprite.scale;
            Sprite.scale = 1;
            playerSprite.draw(spriteBatch, renderPoint, sprite_effect);
            Sprite.scale = prvScale;

            if (currentDigItem > -1 && currentDigItem < items.Count)
            {
                // The pick is drawn only during a swing, rotated about a point 66 texture pixels
                // down its image.
                if (!pickAxeSprite.isAnimPlaying(null) && usingPick > 0)
                {
                    Rectangle pickPosition = new Rectangle((int)(renderPoint.X + size.X / 2), (int)(renderPoint.Y + size.Y / 2), (int)(72 * Minor.gameScale), (int)(72 * Minor.gameScale));
                    Rectangle pickSourceRect = new Rectangle(0, 0, pickImage.Width, pickImage.Height);
                    float rotateStart = 0, rotateEnd = 0;
                    float pickRotation = 0;
                    Vector2 origin = new Vector2();
                    if (lastDirection == DIRECTIONS_4.LEFT)
                    {
                        rotateStart = 90;
                        rotateEnd = -45;
                    }
                    else if (lastDirection == DIRECTIONS_4.RIGHT)
                    {
                        rotateStart = -90;
                        rotateEnd = 45;
                    }
                    else if (lastDirection == DIRECTIONS_4.UP)
                    {
                        sprite_effect = SpriteEffects.None;
                        rotateStart = -90 - 45;
                        rotateEnd = -45;
                        if (lastXDirection > 0)
                        {
                            sprite_effect = SpriteEffects.FlipHorizontally;
                            rotateStart = 90 + 45;
                            rotateEnd = 45;
                        }
                    }
                    else if (lastDirection == DIRECTIONS_4.DOWN)
                    {
                        sprite_effect = SpriteEffects.FlipHorizontally;
                        rotateStart = 0;
                        rotateEnd = -90 - 45;
                        if (lastXDirection > 0)
                        {
                            sprite_effect = SpriteEffects.None;
                            rotateStart = 0;
                            rotateEnd = 90 + 45;
                        }
                    }

                    rotateStart = rotateStart / 180 * 3.14159f;
                    rotateEnd = rotateEnd / 180 * 3.14159f;
                    // The angle moves from start to end over the first 400 ms of the 500 ms swing
                    // and then holds. Example facing right with usingPick 300: (500-300)/400 =
                    // 0.5, so halfway from -90° to 45°, which is -22.5°.
                    pickRotation = (Math.Min((500 - usingPick) / 400.0f, 1.0f) * (rotateEnd - rotateStart) + rotateStart);

                    origin = new Vector2(pickImage.Width / 2, 66);

                    spriteBatch.Draw(pickImage, pickPosition, pickSourceRect, Color.White, pickRotation, origin, sprite_effect, 0);
                }

                // While Drill is held, the tool is drawn from the player's centre, pushed half a
                // body size in the facing direction and rotated to face it; it shakes by up to
                // half of 4*gameScale px either way, but only while fuel is left.
                if (controls[(int)Controls.Drill])
                {
                    Rect.X += (int)(size.X / 2);
                    Rect.Y += (int)(size.Y / 2);

                    float quake = 4 * Minor.gameScale;
                    Vector2 drillShake = new Vector2((float)Minor.rnd.NextDouble() * quake, (float)Minor.rnd.NextDouble() * quake);

                    if (fuel > 0)
                    {
                        Rect.X += (int)(drillShake.X - quake / 2);
                        Rect.Y += (int)(drillShake.Y - quake / 2);
                    }
                    sprite_effect = SpriteEffects.None;
                    float rotation = 0;
                    if (lastDirection == DIRECTIONS_4.LEFT)
                    {
                        rotation = 0;
                        Rect.X -= (int)(size.X / 2);
                    }
                    else if (lastDirection == DIRECTIONS_4.RIGHT)
                    {
                        rotation = (float)Math.PI;
                        Rect.X += (int)(size.X / 2);
                    }
                    else if (lastDirection == DIRECTIONS_4.UP)
                    {
                        rotation = (float)Math.PI / 2;
                        Rect.Y -= (int)(size.Y / 2);
                    }
                    else if (lastDirection == DIRECTIONS_4.DOWN)
                    {
                        rotation = (float)Math.PI * 3 / 2;
                        Rect.Y += (int)(size.Y / 2);
                    }

                    // A drill is drawn with its own item image, using the drill texture's size for
                    // the source rectangle; any other dig tool shows the jackhammer image only
                    // while usingJackHammer is set.
                    if (items[currentDigItem].itemType == ItemType.Drill)
                    {
                        Rectangle sourceRectangle = new Rectangle(0, 0, drillTexture.Width, drillTexture.Height);

                        spriteBatch.Draw(items[currentDigItem].image, Rect, sourceRectangle,
                            Color.White, rotation,
                            new Vector2(sourceRectangle.Width / 2, sourceRectangle.Height / 2), sprite_effect, 0);
                    }
                    else
                    {
                        if (usingJackHammer)
                        {
                            Rectangle sourceRectangle = new Rectangle(0, 0, jackHammerTexture.Width, jackHammerTexture.Height);

                            spriteBatch.Draw(jackHammerTexture, Rect, sourceRectangle,
                                Color.White, rotation,
                                new Vector2(sourceRectangle.Width / 2, sourceRectangle.Height / 2), sprite_effect, 0);
                        }
                    }
                }
            }
        }
    }
}
