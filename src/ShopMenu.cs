/*
 * Runs the in-game shop screen, which draws over the running game and lets the player sell items
 * from their inventory or buy refills, tools and upgrades. update reads keyboard and gamepad input
 * and switches between the sell section (menuChoice 0) and the buy section (menuChoice 1). It
 * refills shopItems for the active section every frame and applies sales, purchases and refills to
 * game.player. draw then renders that same shopItems list, the selection and the flags that update
 * left behind. A message box shown after selling all resources blocks other input until Enter is
 * pressed, and Back, B or Escape returns the game to GameState.GameLoop.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Miner
{
    /// <summary>
    /// The shop menu screen.
    /// </summary>
    class ShopMenu : MenuBase
    {
        /// <summary>
        /// Index of the highlighted entry in shopItems for the current section. It can briefly fall
        /// outside the list, for example -1 after a left press while shopItems is null, and is
        /// pulled back into range by the section code in update and again in draw.
        /// </summary>
        int menuSubChoice;

        /// <summary>
        /// Entries for the current section. In the sell section this is the list returned by
        /// player.getItems(); in the buy section it is a new list built every update. It is set to
        /// null on exit, which makes draw skip the item area and stops left/right moves from
        /// wrapping.
        /// </summary>
        List<Item> shopItems;

        /// <summary>
        /// Dollars the X-button refill would spend on the selected oil or fuel refill. It is
        /// recomputed on every buy-section update, shown by draw as the Auto Refill price, and left
        /// at 0 for any other entry.
        /// </summary>
        float refillAmount;

        /// <summary>
        /// Whether the selected buy entry may be bought at all, apart from money and space. It is
        /// false only for an oil or fuel refill when there is no container to fill or the container
        /// is already full; draw reads it to colour the selection box.
        /// </summary>
        bool buyingAllowed;

        /// <summary>
        /// While true, update ignores all input except Enter, which clears the message, and draw
        /// shows message in a box over the shop.
        /// </summary>
        bool showingMessage;
        string message;

        /// <summary>
        /// True when a purchase must be refused because the inventory is full; update restricts
        /// this to level-0 items that carry the CapacityAdd flag.
        /// </summary>
        bool maxItemsReached;

        /// <summary>
        /// Either +1 or -1: the direction of this frame's left/right move. The sell section uses it
        /// to keep searching for a sellable entry in the direction the player moved.
        /// </summary>
        int lastDirection;
        /// <summary>
        /// Registers the screen as GameState.ShopMenu and passes previousState through to MenuBase.
        /// </summary>
        public ShopMenu(Minor game, GameState previousState)
            :base(game,GameState.ShopMenu,previousState)
        {
            lastDirection = 1;

            showingMessage = false;
            menuSubChoice = 0;
            // Opens in the buy section (1); 0 is the sell section. menuChoice is inherited from
            // MenuBase.
            menuChoice = 1;

            buyingAllowed = false;

            // Clearing the Back, B and X hit flags means the first update does not see those
            // presses, so it will not leave the shop or start a refill unless the flags are set
            // again before it runs.
            game.keyBackHit = false;
            game.keyBHit = false;
            game.keyXHit = false;
        }

        /// <summary>
        /// Handles one frame of shop input. When the message box is showing, it takes all input.
        /// Otherwise the steps run in this order: quit check, thumbstick accumulation, left/right
        /// moves, section toggle, the sell or buy logic for the now-active section, and finally the
        /// Back/B/Escape exit. Because the section logic runs after the moves, it clamps or skips
        /// the index that was changed this same frame.
        /// </summary>
        public override void update(float deltaTime)
        {
            base.update(deltaTime);

            // Show info box.
            if (showingMessage)
            {
                // Only Enter dismisses the box; nothing else in the shop responds while it is
                // showing.
                if (game.keyEnterHit)
                {
                    message = "";
                    showingMessage = false;
                }
            }
            else
            {
                // Back on the gamepad of Minor.currentPlayer, or Escape, switches straight to the
                // game loop. This path leaves shopItems as it is, unlike the Back/B/Escape check
                // at the end of update.
                GamePadState padState = GamePad.GetState(Minor.currentPlayer);

                // Quit menu
                if (padState.Buttons.Back == ButtonState.Pressed || this.game.keyEscapeHit)
                {
                    this.game.setGameState(GameState.GameLoop);
                }

                GamePadState state = GamePad.GetState(Minor.currentPlayer);

                if (state.IsConnected == true)
                {
                    // Tilting the left stick beyond a 0.005 dead zone adds to menuChange at 9
                    // units per second at full tilt, and a step fires once it reaches ±1. At full
                    // tilt that is one item about every 0.111 seconds (9 × 0.111 ≈ 1). Inside the
                    // dead zone the accumulator resets, and with no pad connected it is left
                    // untouched.
                    if (state.ThumbSticks.Left.X > 0.005f || state.ThumbSticks.Left.X < -0.005f)
                    {
                        menuChange += deltaTime * 9f * state.ThumbSticks.Left.X;
                    }
                    else
                    {
                        menuChange = 0;
                    }
                }

                // LEFT
                lastDirection = 1;
                // The left key, or a stick sweep down to -1, moves one entry left. lastDirection
                // has just been reset to +1, so only a left move made in this frame makes the
                // sell-section scan run leftwards.
                if (this.game.keyLeftHit || menuChange <= -1f)
                {
                    lastDirection = -1;

                    menuSubChoice--;
                    // Wraps to the last entry. While shopItems is null, such as on the first
                    // frame, no wrap happens and the index can reach -1; the section code below
                    // clamps it once the list exists.
                    if (shopItems != null && menuSubChoice < 0)
                    {
                        menuSubChoice = shopItems.Count - 1;
                    }

                    // Any exception from Play is caught and discarded. Every sound in this class
                    // is wrapped the same way, so a sound that fails to play never interrupts the
                    // menu logic.
                    try
                    {
                        Minor.clickSound.Play();
                    }
                    catch
                    {
                    }
                }

                // RIGHT
                if (this.game.keyRightHit || menuChange >= 1f)
                {
                    lastDirection = 1;

                    menuSubChoice++;
                    // Wraps past the last entry back to index 0. As with left moves, no wrap is
                    // possible while shopItems is null.
                    if (shopItems != null && menuSubChoice >= shopItems.Count)
                    {
                        menuSubChoice = 0;
                    }

                    try
                    {
                        Minor.clickSound.Play();
                    }
                    catch
                    {
                    }
                }

                // Any sweep past ±1 has just fired its step, so the accumulator restarts from 0
                // for the next one.
                if (menuChange < -1)
                {
                    menuChange = 0;
                }
                if (menuChange > 1)
                {
                    menuChange = 0;
                }


                // DOWN
                if (this.game.keyTLHit || (this.game.preferKeyboard && this.game.keyDownHit))
                {
                    // TL, or Down when the keyboard is preferred, steps menuChoice down. With only
                    // sections 0 and 1, both this and the TR step simply toggle between sell and
                    // buy.
                    menuChoice--;
                    try
                    {
                        Minor.clickSound.Play();
                    }
                    catch
                    {
                    }

                    // Going below 0 wraps to the buy section (1).
                    if (menuChoice < 0)
                    {
                        menuChoice = 1;
                    }
                }

                // UP
                if (this.game.keyTRHit || (this.game.preferKeyboard && this.game.keyUpHit))
                {
                    menuChoice++;
                    try
                    {
                        Minor.clickSound.Play();
                    }
                    catch
                    {
                    }

                    // Going above 1 wraps to the sell section (0).
                    if (menuChoice > 1)
                    {
                        menuChoice = 0;
                    }
                }


                // Selling section.
                if (menuChoice == 0)
                {
                    // The sell section works on the player's inventory list, fetched again every
                    // frame so sales and new items show up on the next frame.
                    shopItems = this.game.player.getItems();

                    // found is true if any entry carries the Sellable flag; the search for a
                    // selection, selling and selling everything all run only when it is true.
                    bool found = false;
                    for (int i = 0; i < shopItems.Count; i++)
                    {
                        if ((shopItems[i].usage & ItemUse.Sellable) > 0)
                        {
                            found = true;
                        }
                    }
                    // Wraps an index that the moves left out of range. For an empty inventory this
                    // gives -1, but found is then false and nothing is indexed.
                    if (menuSubChoice < 0)
                    {
                        menuSubChoice = shopItems.Count - 1;
                    }
                    else if (menuSubChoice >= shopItems.Count)
                    {
                        menuSubChoice = 0;
                    }

                    if (found == true)
                    {
                        // Walks from the current index in lastDirection, wrapping at both ends,
                        // until it reaches a Sellable entry. Example with flags [no, yes, no]: at
                        // index 2 after a right move, 2 fails, the walk wraps to 0, which fails,
                        // and stops at 1. After a left move from 1 to 0, 0 fails, the walk wraps
                        // to 2, which fails, and stops at 1. startPos ends the walk after one full
                        // lap.
                        int startPos = menuSubChoice;
                        while ((shopItems[menuSubChoice].usage & ItemUse.Sellable) == 0)
                        {
                            menuSubChoice += lastDirection;

                            if (menuSubChoice < 0)
                            {
                                menuSubChoice = shopItems.Count - 1;
                            }
                            else if (menuSubChoice >= shopItems.Count)
                            {
                                menuSubChoice = 0;
                            }

                            if (startPos == menuSubChoice)
                            {
                                break;
                            }
                        }
                            
                                    

                        // Keeps menuSubChoice inside the list for the indexing that follows.
                        if (menuSubChoice < 0)
                        {
                            menuSubChoice = shopItems.Count - 1;
                        }
                        else if (menuSubChoice >= shopItems.Count)
                        {
                            menuSubChoice = 0;
                        }


                        // Enter sells the selected entry for half its value using integer
                        // division, so a value of 25 pays 12, then removes it from the player by
                        // index.
                        if ((shopItems[menuSubChoice].usage & ItemUse.Sellable) > 0 && this.game.keyEnterHit == true)
                        {
                            this.game.player.increaseMoney(shopItems[menuSubChoice].value / 2);
                            this.game.player.removeItem(menuSubChoice);

                            try
                            {
                                Minor.sellSound.Play();
                            }
                            catch
                            {
                            }
                        }

                        // Selling everything is triggered by the player's Drill control or while
                        // the gamepad X button is held down (a held state, not a single hit). Only
                        // entries flagged both Sellable and Usable qualify.
                        if (this.game.player.controls[(int)Controls.Drill] == true || state.Buttons.X == ButtonState.Pressed)
                        {
                            bool soldAny = false;

                            bool success = false;

                            int moneyAdd = 0;

                            // Each pass sells every qualifying entry it meets and adds half its
                            // value both to the player's money and to the moneyAdd total. Passes
                            // repeat until one sells nothing. If removing an entry shifts later
                            // ones down in shopItems, the entry moved into index i is skipped in
                            // that pass and sold in the next: with [A, B] both qualifying, pass
                            // one sells A, pass two sells B, and pass three ends the loop.
                            do
                            {
                                soldAny = false;
                                for (int i = 0; i < shopItems.Count; i++)
                                {
                                    if ((shopItems[i].usage & ItemUse.Sellable) > 0 &&
                                        (shopItems[i].usage & ItemUse.Usable) > 0)
                                    {
                                        moneyAdd += shopItems[i].value / 2;
                                        this.game.player.increaseMoney(shopItems[i].value / 2);
                                        this.game.player.removeItem(i);
                                        soldAny = true;

                                        success = true;
                                    }
                                }
                            } while (soldAny == true);

                            // The sound and the total message appear only if at least one item was
                            // sold.
                            if (success == true)
                            {
                                try
                                {
                                    Minor.sellAllSound.Play();
                                }
                                catch
                                {
                                }


                                showingMessage = true;

                                // The total is formatted with the invariant culture so it reads
                                // the same on every locale. The blank lines push the {a} Continue
                                // prompt further down the box.
                                message = "Total resources sold: $ " + moneyAdd.ToString(CultureInfo.InvariantCulture);


                                message += "\n\n\n\n\n\n{a} Continue";
                            }
                        }
                    }
                }
                // Buying section.
                else
                {
                    // Create shop item list.
                    shopItems = new List<Item>();

                    // The buy list is rebuilt every frame from what the player owns, so a purchase
                    // changes the offers on the next frame. Oil refill, ladder and both elevator
                    // machines always come first, so the list has at least four entries and index
                    // 0 is OilRefill.
                    shopItems.Add(new Item(Items.OilRefill));

                    bool foundFuelTank = false;
                    shopItems.Add(new Item(Items.Ladder));

                    shopItems.Add(new Item(Items.ElevatorMachineShort));

                    shopItems.Add(new Item(Items.ElevatorMachineLong));

                    // Fuel tanks are checked from smallest up, and the first tier the player owns
                    // decides the offer, which is the next tier. FuelTankSmall itself is never
                    // listed; buying DrillSlow gives one. Owning the Colossal tank offers no tank
                    // but still counts as having one.
                    if (this.game.player.getItem(Items.FuelTankSmall) != -1)
                    {
                        shopItems.Add(new Item(Items.FuelTankMedium));
                        foundFuelTank = true;
                    }
                    else if (this.game.player.getItem(Items.FuelTankMedium) != -1)
                    {
                        shopItems.Add(new Item(Items.FuelTankLarge));
                        foundFuelTank = true;

                    }
                    else if (this.game.player.getItem(Items.FuelTankLarge) != -1)
                    {
                        shopItems.Add(new Item(Items.FuelTankHuge));
                        foundFuelTank = true;
                    }
                    else if (this.game.player.getItem(Items.FuelTankHuge) != -1)
                    {
                        shopItems.Add(new Item(Items.FuelTankGigantic));
                        foundFuelTank = true;
                    }
                    else if (this.game.player.getItem(Items.FuelTankGigantic) != -1)
                    {
                        shopItems.Add(new Item(Items.FuelTankColossal));
                        foundFuelTank = true;
                    }

                    if (this.game.player.getItem(Items.FuelTankColossal) != -1)
                    {
                        foundFuelTank = true;
                    }

                    // The fuel refill is listed only when some fuel tank is owned.
                    if (foundFuelTank)
                        shopItems.Add(new Item(Items.FuelRefill));


                    // Drill machines...

                    if (this.game.player.getItem(ItemType.PickAxe) != -1 &&
                        this.game.player.getItems()[this.game.player.getItem(ItemType.PickAxe)].level >= 2)
                    {

                        // Drill offers need a PickAxe-type item at level 2 or higher. Each owned
                        // drill tier offers the next one, but DrillMedium leads to DrillFast only
                        // while BluePrint_2_5 is held. With no drill at all DrillSlow is offered,
                        // and with DrillColossal as the only drill nothing is offered.
                        if (this.game.player.getItem(Items.DrillSlow) != -1)
                        {
                            shopItems.Add(new Item(Items.DrillMedium));
                        }
                        else if (this.game.player.getItem(Items.DrillMedium) != -1)
                        {
                            if (this.game.player.getItem(Items.BluePrint_2_5) != -1)
                            {
                                shopItems.Add(new Item(Items.DrillFast));
                            }
                        }
                        else if (this.game.player.getItem(Items.DrillFast) != -1)
                        {
                            shopItems.Add(new Item(Items.DrillLaser));
                        }
                        else if (this.game.player.getItem(Items.DrillLaser) != -1)
                        {
                            shopItems.Add(new Item(Items.DrillGigantic));
                        }
                        else if (this.game.player.getItem(Items.DrillGigantic) != -1)
                        {
                            shopItems.Add(new Item(Items.DrillColossal));
                        }
                        else if (this.game.player.getItem(Items.DrillColossal) == -1)
                        {
                            shopItems.Add(new Item(Items.DrillSlow));
                        }
                    }


                    // Bags
                    if (this.game.player.getItemMaximum() < Item.getBagCapacity(Items.BagSmall))
                    {
                        // Bags are chosen by capacity, not ownership: the smallest bag whose
                        // capacity is above the player's current item maximum is offered. If the
                        // maximum equals BagSmall's capacity, the first test fails and the next
                        // larger bag is considered. Once the maximum reaches BagColossal's
                        // capacity, no bag is listed.
                        shopItems.Add(new Item(Items.BagSmall));
                    }
                    else if (this.game.player.getItemMaximum() < Item.getBagCapacity(Items.BagMedium))
                    {
                        shopItems.Add(new Item(Items.BagMedium));
                    }
                    else if (this.game.player.getItemMaximum() < Item.getBagCapacity(Items.BagLarge))
                    {
                        shopItems.Add(new Item(Items.BagLarge));
                    }
                    else if (this.game.player.getItemMaximum() < Item.getBagCapacity(Items.BagHuge))
                    {
                        shopItems.Add(new Item(Items.BagHuge));
                    }
                    else if (this.game.player.getItemMaximum() < Item.getBagCapacity(Items.BagGigantic))
                    {
                        shopItems.Add(new Item(Items.BagGigantic));
                    }
                    else if (this.game.player.getItemMaximum() < Item.getBagCapacity(Items.BagColossal))
                    {
                        shopItems.Add(new Item(Items.BagColossal));
                    }

                    // Grab Hooks
                    if (this.game.player.getItem(Items.GrabHookShort) != -1)
                    {
                        // Each owned grab hook offers the next tier, and GrabHookShort is offered
                        // when none is owned; with only the colossal hook, nothing is offered.
                        shopItems.Add(new Item(Items.GrabHookMedium));
                    }
                    else if (this.game.player.getItem(Items.GrabHookMedium) != -1)
                    {
                        shopItems.Add(new Item(Items.GrabHookLarge));
                    }
                    else if (this.game.player.getItem(Items.GrabHookLarge) != -1)
                    {
                        shopItems.Add(new Item(Items.GrabHookHuge));
                    }
                    else if (this.game.player.getItem(Items.GrabHookHuge) != -1)
                    {
                        shopItems.Add(new Item(Items.GrabHookGigantic));
                    }
                    else if (this.game.player.getItem(Items.GrabHookGigantic) != -1)
                    {
                        shopItems.Add(new Item(Items.GrabHookColossal));
                    }
                    else if (this.game.player.getItem(Items.GrabHookColossal) == -1)
                    {
                        shopItems.Add(new Item(Items.GrabHookShort));
                    }

                    // Lanterns
                    if (this.game.player.getItem(Items.LanternSmall) != -1)
                    {
                        // Lanterns follow the same ladder as grab hooks, starting at LanternSmall
                        // when none is owned.
                        shopItems.Add(new Item(Items.LanternMedium));
                    }
                    else if (this.game.player.getItem(Items.LanternMedium) != -1)
                    {
                        shopItems.Add(new Item(Items.LanternLarge));
                    }
                    else if (this.game.player.getItem(Items.LanternLarge) != -1)
                    {
                        shopItems.Add(new Item(Items.LanternHuge));
                    }
                    else if (this.game.player.getItem(Items.LanternHuge) != -1)
                    {
                        shopItems.Add(new Item(Items.LanternGigantic));
                    }
                    else if (this.game.player.getItem(Items.LanternGigantic) != -1)
                    {
                        shopItems.Add(new Item(Items.LanternColossal));
                    }
                    else if (this.game.player.getItem(Items.LanternColossal) == -1)
                    {
                        shopItems.Add(new Item(Items.LanternSmall));
                    }

                    // PickAxes
                    if (this.game.player.getItem(Items.PickAxeSmall) != -1)
                    {
                        // Pick axes are only offered as upgrades. PickAxeSmall is never listed,
                        // PickAxeLarge needs BluePrint_1_5, and owning PickAxeColossal or no pick
                        // axe offers nothing.
                        shopItems.Add(new Item(Items.PickAxeMedium));
                    }
                    else if (this.game.player.getItem(Items.PickAxeMedium) != -1)
                    {
                        if (this.game.player.getItem(Items.BluePrint_1_5) != -1)
                        {
                            shopItems.Add(new Item(Items.PickAxeLarge));
                        }
                    }
                    else if (this.game.player.getItem(Items.PickAxeLarge) != -1)
                    {
                        shopItems.Add(new Item(Items.PickAxeHuge));
                    }
                    else if (this.game.player.getItem(Items.PickAxeHuge) != -1)
                    {
                        shopItems.Add(new Item(Items.PickAxeGigantic));
                    }
                    else if (this.game.player.getItem(Items.PickAxeGigantic) != -1)
                    {
                        shopItems.Add(new Item(Items.PickAxeColossal));
                    }

                    // Unlike the sell section, the buy index is clamped rather than wrapped, so
                    // arriving from a longer sell list lands on the last buy entry. Since the list
                    // always has at least four entries, the result is a valid index.
                    if (menuSubChoice < 0)
                    {
                        menuSubChoice = 0;
                    }
                    else if (menuSubChoice >= shopItems.Count)
                    {
                        menuSubChoice = shopItems.Count - 1;
                    }

                    // Refills are refused when there is no lantern or tank to fill, or when it is
                    // already full; the percent values are compared against 1. Every other entry
                    // stays allowed here, and money and space are checked separately.
                    buyingAllowed = true;
                    if (shopItems[menuSubChoice].type == Items.OilRefill)
                    {
                        if (this.game.player.getItem(ItemType.Lantern) == -1)
                        {
                            buyingAllowed = false;
                        }

                        if (this.game.player.getLanternOilPercent() >= 1)
                        {
                            buyingAllowed = false;
                        }
                    }
                    else if (shopItems[menuSubChoice].type == Items.FuelRefill)
                    {
                        if (this.game.player.getItem(ItemType.FuelTank) == -1)
                        {
                            buyingAllowed = false;
                        }

                        if (this.game.player.getFuelPercent() >= 1)
                        {
                            buyingAllowed = false;
                        }
                    }

                    // The full-inventory block applies only to a level-0 item with the CapacityAdd
                    // flag. Items above level 0 or without that flag are not refused here for lack
                    // of space, though addItem can still refuse them.
                    maxItemsReached = this.game.player.isItemMaxReached();

                    if (shopItems[menuSubChoice].level > 0 ||
                        (shopItems[menuSubChoice].usage & ItemUse.CapacityAdd) == 0)
                    {
                        maxItemsReached = false;
                    }

                    if (this.game.keyEnterHit)
                    {
                        // A purchase needs money at least equal to the value, buyingAllowed, and
                        // no full-inventory block; if any of these fails, the error sound plays
                        // and nothing changes.
                        if (this.game.player.getMoney() >= shopItems[menuSubChoice].value &&
                            buyingAllowed == true &&
                            maxItemsReached == false)
                        {
                            // DrillSlow comes with a free FuelTankSmall, so it is bought only when
                            // at least two slots are free (maximum minus count). With fewer free
                            // slots, the press does nothing.
                            if (shopItems[menuSubChoice].type == Items.DrillSlow)
                            {
                                // Make sure there is enough space for two items.
                                if (this.game.player.getItemMaximum() - this.game.player.getItemCount() >= 2)
                                {
                                    // Money is deducted only after addItem reports success, so a
                                    // refused add costs nothing and plays the error sound instead.
                                    if (this.game.player.addItem(shopItems[menuSubChoice].type) == true)
                                    {
                                        this.game.player.reduceMoney(shopItems[menuSubChoice].value);

                                        if (shopItems[menuSubChoice].type == Items.DrillSlow)
                                        {
                                            // Plus a free gift. :)
                                            this.game.player.addItem(Items.FuelTankSmall);
                                        }

                                        try
                                        {
                                            Minor.buySound.Play();
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            Minor.errorSound.Play();
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (this.game.player.addItem(shopItems[menuSubChoice].type) == true)
                                {
                                    this.game.player.reduceMoney(shopItems[menuSubChoice].value);

                                    // Buying PickAxeLarge or DrillFast uses up the blueprint that
                                    // made it appear in the buy list.
                                    if (shopItems[menuSubChoice].type == Items.PickAxeLarge)
                                    {
                                        if (this.game.player.getItem(Items.BluePrint_1_5) != -1)
                                        {
                                            this.game.player.removeItem(this.game.player.getItem(Items.BluePrint_1_5));
                                        }
                                    }

                                    if (shopItems[menuSubChoice].type == Items.DrillFast)
                                    {
                                        if (this.game.player.getItem(Items.BluePrint_2_5) != -1)
                                        {
                                            this.game.player.removeItem(this.game.player.getItem(Items.BluePrint_2_5));
                                        }
                                    }

                                    try
                                    {
                                        Minor.buySound.Play();
                                    }
                                    catch
                                    {
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        Minor.errorSound.Play();
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                        else
                        {
                            try
                            {
                                Minor.errorSound.Play();
                            }
                            catch
                            {
                            }
                        }
                    }


                    // conversionCoefficient is refill units per dollar: the item's refill amount
                    // divided by its price. refillAmount starts as all of the player's money and
                    // is then capped to the dollars needed to fill up. Example with a refill
                    // amount of 100 and a price of 50: the coefficient is 2. With $300, 40 oil and
                    // a maximum of 200, 300 × 2 + 40 = 640 exceeds 200, so refillAmount becomes
                    // (200 − 40) / 2 = 80 dollars.
                    float conversionCoefficient = 0;

                    // For entries that are not refills, both values stay 0, which makes an X press
                    // below fail its checks.
                    refillAmount = 0;
                    if (shopItems[menuSubChoice].type == Items.OilRefill)
                    {
                        conversionCoefficient = (float)Item.oilRefillAmount / shopItems[menuSubChoice].value;
                        refillAmount = this.game.player.getMoney();

                        if (refillAmount * conversionCoefficient + this.game.player.getLanternOilAmount() > this.game.player.getLanternOilMaximum())
                        {
                            refillAmount = (this.game.player.getLanternOilMaximum() - this.game.player.getLanternOilAmount()) / conversionCoefficient;
                        }
                    } else if (shopItems[menuSubChoice].type == Items.FuelRefill)
                    {
                        // Fuel uses the same calculation against the tank's current amount and
                        // maximum.
                        conversionCoefficient = (float)Item.fuelRefillAmount / shopItems[menuSubChoice].value;
                        refillAmount = this.game.player.getMoney();

                        if (refillAmount * conversionCoefficient + this.game.player.getFuelAmount() > this.game.player.getFuelMaximum())
                        {
                            refillAmount = (this.game.player.getFuelMaximum() - this.game.player.getFuelAmount()) / conversionCoefficient;
                        }
                    }

                    // Refill gas/oil.
                    if (this.game.keyXHit)
                    {
                        // X spends refillAmount cut to whole dollars and adds the product, also
                        // cut to a whole number, as oil or fuel; in the example above, $80 buys
                        // 160 units. If any condition fails, including on a non-refill entry, the
                        // error sound plays.
                        if (this.game.player.getMoney() > 0 && buyingAllowed == true && conversionCoefficient > 0 && refillAmount > 0)
                        {
                            if (shopItems[menuSubChoice].type == Items.OilRefill)
                            {
                                this.game.player.reduceMoney((int)refillAmount);
                                this.game.player.addOil((int)(refillAmount * conversionCoefficient));
                            }
                            else if (shopItems[menuSubChoice].type == Items.FuelRefill)
                            {
                                this.game.player.reduceMoney((int)refillAmount);
                                this.game.player.addFuel((int)(refillAmount * conversionCoefficient));
                            }

                            try
                            {
                                Minor.buySound.Play();
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            try
                            {
                                Minor.errorSound.Play();
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                // Back, B or Escape leaves the shop. shopItems is cleared first, so a draw after
                // this shows no item area.
                if (this.game.keyBackHit || this.game.keyBHit || this.game.keyEscapeHit)
                {
                    shopItems = null;
                    this.game.setGameState(GameState.GameLoop);
                }
            }

        }

        /// <summary>
        /// Draws the running game, then a sliding shop panel with the section title, money, item
        /// row, details for the selected entry, button hints and, last, any message box. It only
        /// reads state that update set, except that it clamps menuSubChoice into range before
        /// indexing.
        /// </summary>
        public override void draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // The panel slides horizontally with transition. When entering it starts one screen
            // width to the left; when leaving it moves toward the right. On a 1280-pixel screen at
            // transition 0.5, the offset is −640 when entering and +640 when leaving; at
            // transition 1 it is 0.
            float xOffset = -this.game.getScreenWidth() * (1 - this.transition);
            if (!this.transitionIn)
            {
                xOffset = this.game.getScreenWidth() * (1 - this.transition);
            }

            // These menu text colours belong to Minor and fade with transition here. They are set
            // back to 255 at the end of draw, so whatever draws with them next starts fully
            // opaque.
            Minor.menuTextColour.A = (byte)(255 * this.transition);
            Minor.menuTextSelectedColour.A = (byte)(255 * this.transition);

            // The game is drawn first so the shop panel appears on top of it.
            this.game.drawGame(gameTime);

            Color textColour = Color.White;
            Color boxColour = Color.Gray;
            Rectangle rect;
            rect = new Rectangle();

            // Layout values are fractions of the screen size: the panel covers 80% of the width
            // and height, inset 10% from the top-left. ROW_HEIGHT sizes the square item tiles from
            // the screen width.
            float FULL_WIDTH = 0.8f;
            float FULL_HEIGHT = 0.8f;
            float TOP = 0.1f;
            float LEFT = 0.1f;
            float ROW_HEIGHT = 0.07f;

            // Only the horizontal positions include xOffset, so everything in the panel slides
            // together while vertical positions stay fixed.
            Rectangle menuPos = new Rectangle((int)(LEFT * this.game.getScreenWidth()) + (int)xOffset, (int)(TOP * this.game.getScreenHeight()), (int)(FULL_WIDTH * this.game.getScreenWidth()), (int)(FULL_HEIGHT * this.game.getScreenHeight()));

            spriteBatch.Begin();
            spriteBatch.Draw(this.game.menuTexture, menuPos, Minor.menuColour);



            spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "Shop", new Vector2((int)(0.4f * this.game.getScreenWidth()) + xOffset, (int)(0.12f * this.game.getScreenHeight())), textColour);
            spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(14)], "Money: " + this.game.player.getMoney().ToString(CultureInfo.InvariantCulture), new Vector2((int)(0.1f * this.game.getScreenWidth()) + xOffset, (int)(0.12f * this.game.getScreenHeight())), textColour);

            // Nothing item-related is drawn while shopItems is null, such as after exiting; the
            // panel, title and money still show.
            if (shopItems != null)
            {
                // Clamps again because update can leave the index outside the list, for example -1
                // for an empty inventory.
                if (menuSubChoice >= shopItems.Count)
                {
                    menuSubChoice = shopItems.Count - 1;
                }

                if (menuSubChoice < 0)
                {
                    menuSubChoice = 0;
                }

                if (menuChoice == 0)
                {
                    spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "Sell", new Vector2((int)(0.4f * this.game.getScreenWidth()) + xOffset, (int)(0.17f * this.game.getScreenHeight())), textColour);

                    // count is the number of sellable entries, used to size the tile row.
                    int count = 0;

                    bool found = false;
                    for (int i = 0; i < shopItems.Count; i++)
                    {
                        if ((shopItems[i].usage & ItemUse.Sellable) > 0)
                        {
                            found = true;
                            count++;
                        }
                    }

                    if (found == true)
                    {
                        // The sell row starts at the panel's left edge, twice the top margin down.
                        rect.X = (int)(LEFT * this.game.getScreenWidth()) + (int)xOffset;
                        rect.Y = (int)(TOP * 2 * this.game.getScreenHeight());
                        rect.Width = (int)(ROW_HEIGHT * this.game.getScreenWidth());
                        rect.Height = (int)(ROW_HEIGHT * this.game.getScreenWidth());
                        // Tiles start square at 7% of the screen width and are halved until the
                        // whole sellable row ends within 90% of the screen width, measured from
                        // the left margin without xOffset. On a 1280-pixel screen, tiles start at
                        // 89 px; 14 items need 14 × 89 + 128 = 1374, which is more than 1152, so
                        // they shrink to 44 px and the row ends at 744.
                        while ((count * rect.Width + (int)(LEFT * this.game.getScreenWidth())) > this.game.getScreenWidth() * 0.9f)
                        {
                            rect.Width /= 2;
                            rect.Height /= 2;
                        }

                        // Tiles are never drawn smaller than 8 px, even if the halving went
                        // further.
                        if (rect.Height < 8)
                        {
                            rect.Width = 8;
                            rect.Height = 8;
                        }

                        for (int i = 0; i < shopItems.Count; i++)
                        {
                            if ((shopItems[i].usage & ItemUse.Sellable) > 0)
                            {
                                boxColour = new Color(255, 255, 255, 160);

                                // The icon is inset by 8 scaled pixels on every side of its tile.
                                Rectangle imageRect = rect;
                                float border = 8;
                                imageRect.X += (int)(border * Minor.screenScale);
                                imageRect.Y += (int)(border * Minor.screenScale);
                                imageRect.Width -= (int)(2f * border * Minor.screenScale);
                                imageRect.Height -= (int)(2f * border * Minor.screenScale);
                                spriteBatch.Draw(shopItems[i].image, imageRect, Color.White);

                                // The selected tile is filled with whiteTexture tinted green. With
                                // border at 0 the fill matches the tile exactly, and it is drawn
                                // after the icon.
                                if (i == menuSubChoice)
                                {
                                    if (((int)shopItems[menuSubChoice].usage & (int)ItemUse.Sellable) > 0)
                                    {
                                        boxColour = new Color(0, 240, 0, 255);
                                    }
                                    else
                                    {
                                        boxColour = new Color(255, 96, 96, 255);
                                    }

                                    Rectangle insideRect = rect;
                                    border = 0;
                                    insideRect.X -= (int)(border * Minor.screenScale);
                                    insideRect.Y -= (int)(border * Minor.screenScale);
                                    insideRect.Width += (int)(2f * border * Minor.screenScale);
                                    insideRect.Height += (int)(2f * border * Minor.screenScale);
                                    spriteBatch.Draw(Minor.whiteTexture, insideRect, boxColour);
                                }

                                // The stack count is drawn at the tile's top-left only when more
                                // than one is held.
                                if (shopItems[i].count > 1)
                                {
                                    string amount = shopItems[i].count.ToString(CultureInfo.InvariantCulture);
                                    spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], amount,
                                        new Vector2(rect.X, rect.Y), textColour);
                                }

                                // Only sellable entries move the row along, so other inventory
                                // entries get no tile and take no space, while their indices still
                                // count for menuSubChoice.
                                rect.X += rect.Width;
                            }
                        }

                        // The details show the sell price as half the stored value, the same
                        // integer halving that update pays out.
                        if (((int)shopItems[menuSubChoice].usage & (int)ItemUse.Sellable) > 0)
                        {
                            int sellValue = shopItems[menuSubChoice].value / 2;

                            string text = shopItems[menuSubChoice].name + "\n";

                            text += "Value: $" + sellValue.ToString(CultureInfo.InvariantCulture) + "\n";

                            text += shopItems[menuSubChoice].description + "\n";

                            // The details sit just below the tile row, offset by 1% of the screen
                            // width.
                            spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(16)], text,
                                    new Vector2((LEFT + 0.01f) * this.game.getScreenWidth() + xOffset,
                                        rect.Y + rect.Height + 0.01f * this.game.getScreenWidth()), textColour);
                        }
                    }
                    else
                    {
                        // Shown when nothing in the inventory carries the Sellable flag.
                        spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "There are no items to be sold.",
                                new Vector2((LEFT + 0.01f) * this.game.getScreenWidth() + xOffset, 3 * (0.1f * this.game.getScreenWidth())), textColour);
                    }
                }
                else
                {
                    spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "Buy", new Vector2((int)(0.4f * this.game.getScreenWidth()) + xOffset, (int)(0.17f * this.game.getScreenHeight())), textColour);

                    // Buy tiles keep their full 7% width; unlike the sell row, they are not shrunk
                    // to fit.
                    rect.X = (int)(LEFT * this.game.getScreenWidth()) + (int)xOffset;
                    rect.Y = (int)(TOP * 2 * this.game.getScreenHeight());
                    rect.Width = (int)(ROW_HEIGHT * this.game.getScreenWidth());
                    rect.Height = (int)(ROW_HEIGHT * this.game.getScreenWidth());

                    for (int i = 0; i < shopItems.Count; i++)
                    {
                        boxColour = new Color(255, 255, 255, 160);

                        Rectangle imageRect = rect;
                        float border = 8;
                        imageRect.X += (int)(border * Minor.screenScale);
                        imageRect.Y += (int)(border * Minor.screenScale);
                        imageRect.Width -= (int)(2f * border * Minor.screenScale);
                        imageRect.Height -= (int)(2f * border * Minor.screenScale);
                        spriteBatch.Draw(shopItems[i].image, imageRect, Color.White);

                        if (i == menuSubChoice)
                        {
                            // The box is green when update's last checks (money, buyingAllowed, no
                            // full-inventory block) allow buying the selected entry, and red
                            // otherwise. Enter can still fail when addItem refuses, and does
                            // nothing for DrillSlow without two free slots.
                            if (this.game.player.getMoney() >= shopItems[menuSubChoice].value && buyingAllowed == true && maxItemsReached == false)
                            {
                                boxColour = new Color(0, 240, 0, 255);
                            }
                            else
                            {
                                boxColour = new Color(255, 64, 64, 255);
                            }

                            Rectangle insideRect = rect;
                            border = 0;
                            insideRect.X -= (int)(border * Minor.screenScale);
                            insideRect.Y -= (int)(border * Minor.screenScale);
                            insideRect.Width += (int)(2f * border * Minor.screenScale);
                            insideRect.Height += (int)(2f * border * Minor.screenScale);
                            spriteBatch.Draw(Minor.whiteTexture, insideRect, boxColour);
                        }
                        rect.X += rect.Width;
                    }

                    // Buy details show the full value as the price; selling pays half of a value.
                    string text = shopItems[menuSubChoice].name + "\n";
                    text += "Value: $" + shopItems[menuSubChoice].value.ToString(CultureInfo.InvariantCulture) + "\n";
                    text += shopItems[menuSubChoice].description + "\n";

                    spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], text,
                       new Vector2((LEFT + 0.01f) * this.game.getScreenWidth() + xOffset,
                           rect.Y + rect.Height + 0.01f * this.game.getScreenWidth()), textColour);
                }

                // Hints for the sell section, drawn through Minor.drawString with their brace
                // tokens as written.
                if (menuChoice == 0)
                {
                    Minor.drawString(spriteBatch, 18, "{x} Sell Resources", new Vector2(this.game.getScreenWidth() * 0.1f + xOffset, this.game.getScreenHeight() * 0.75f), Color.White);
                    Minor.drawString(spriteBatch, 18, "{bl} Buy Menu", new Vector2(this.game.getScreenWidth() * 0.67f + xOffset, this.game.getScreenHeight() * 0.75f), Color.White);
                    Minor.drawString(spriteBatch, 18, "{a} Sell", new Vector2(this.game.getScreenWidth() * 0.1f + xOffset, this.game.getScreenHeight() * 0.85f), Color.White);
                    Minor.drawString(spriteBatch, 18, "{dleft} {dright} Move", new Vector2(this.game.getScreenWidth() * 0.4f + xOffset, this.game.getScreenHeight() * 0.80f), Color.White);
                }
                else
                {
                    // Draw max refill values.
                    if (shopItems[menuSubChoice].type == Items.FuelRefill ||
                                shopItems[menuSubChoice].type == Items.OilRefill)
                    {
                        // The Auto Refill price is refillAmount cut to whole dollars, the same
                        // amount an X press spends. It is hidden when nothing can be bought.
                        int refillValue = ( int )refillAmount;

                        if (refillAmount > 0)
                        {
                            Minor.drawString(spriteBatch, 18, "{x} Auto Refill: $" + refillValue.ToString(CultureInfo.InvariantCulture), new Vector2(this.game.getScreenWidth() * 0.1f + xOffset, this.game.getScreenHeight() * 0.75f), Color.White);
                        }

                        // Draw bar.
                        Rectangle currValueBar;
                        // The bar is 512 scaled pixels long for the largest container
                        // (LanternColossal or FuelTankColossal) and shorter in proportion for the
                        // player's current maximum; a maximum half the colossal capacity gives
                        // 256.
                        float totalValueWidth = 512;
                        if (shopItems[menuSubChoice].type == Items.OilRefill)
                        {
                            totalValueWidth = (float)this.game.player.getLanternOilMaximum() / (float)Item.getLanternCapacity(Items.LanternColossal) * 512;
                        }
                        else if (shopItems[menuSubChoice].type == Items.FuelRefill)
                        {
                            totalValueWidth = (float)this.game.player.getFuelMaximum() / (float)Item.getFuelCapacity(Items.FuelTankColossal) * 512;
                        }

                        // The bar row sits at 70% of the screen height: a 32-pixel icon on the
                        // left and the bar to its right, 32 scaled pixels in, 8 down and 16 tall.
                        Vector2 position = new Vector2((int)((0.1f) * this.game.getScreenWidth()),
                                           (int)(this.game.getScreenHeight() * 0.7f));
                        position.X += (int)xOffset;

                        position.Y += (int)(8 * Minor.screenScale);

                        currValueBar = new Rectangle((int)(position.X + (int)(32 * Minor.screenScale)), (int)position.Y,
                            (int)(totalValueWidth * Minor.screenScale), (int)(16 * Minor.screenScale));

                        Color valueColor = Color.Black;
                        // A black bar of the full length is drawn first, then the coloured fill
                        // over it: blue for oil, green for fuel.
                        spriteBatch.Draw(this.game.meter, currValueBar, valueColor);

                        currValueBar = new Rectangle((int)(position.X + (int)(32 * Minor.screenScale)), (int)position.Y,
                            (int)(1 * Minor.screenScale), (int)(16 * Minor.screenScale));
                        float percentage = 0;
                        if (shopItems[menuSubChoice].type == Items.OilRefill)
                        {
                            valueColor = Color.Blue;
                            percentage = this.game.player.getLanternOilPercent();
                        }
                        else if (shopItems[menuSubChoice].type == Items.FuelRefill)
                        {
                            valueColor = Color.Green;
                            percentage = this.game.player.getFuelPercent();
                        }

                        // The fill width is the full length times the fill percent; at 0.25 of a
                        // 512-pixel bar it is 128 scaled pixels.
                        currValueBar.Width = (int)(totalValueWidth * percentage * Minor.screenScale);
                        spriteBatch.Draw(this.game.meter, currValueBar, valueColor);

                        // Moves back up 8 pixels so the 32-pixel icon starts at the top of the
                        // row, left of the bar.
                        position.Y -= (int)(8 * Minor.screenScale);
                        currValueBar = new Rectangle((int)(position.X + (int)(0 * Minor.screenScale)), (int)position.Y + (int)(0 * Minor.screenScale),
                            (int)(32 * Minor.screenScale), (int)(32 * Minor.screenScale));

                        valueColor = Color.White;
                        if (shopItems[menuSubChoice].type == Items.OilRefill)
                        {
                            spriteBatch.Draw(this.game.oil, currValueBar, valueColor);
                        }
                        else if (shopItems[menuSubChoice].type == Items.FuelRefill)
                        {
                            spriteBatch.Draw(this.game.fuel, currValueBar, valueColor);
                        }
                    }
                    else
                    {
                        // For entries that are not refills, shows the count of the inventory entry
                        // that getItem finds for this item type; nothing is shown when none is
                        // owned.
                        int numOwned = 0;
                        int getIndex = this.game.player.getItem(shopItems[menuSubChoice].type);
                        if (getIndex >= 0)
                        {
                            numOwned = this.game.player.getItems()[getIndex].count;

                            spriteBatch.DrawString(Minor.guiFonts[Minor.getFontSize(18)], "Number Owned: " + numOwned.ToString(CultureInfo.InvariantCulture),
                                new Vector2((LEFT + 0.01f) * this.game.getScreenWidth() + xOffset, this.game.getScreenHeight() * 0.6f), textColour);
                        }
                    }

                    Minor.drawString(spriteBatch, 18, "{bl} Sell Menu", new Vector2(this.game.getScreenWidth() * 0.67f + xOffset, this.game.getScreenHeight() * 0.75f), Color.White);
                    Minor.drawString(spriteBatch, 18, "{a} Buy", new Vector2(this.game.getScreenWidth() * 0.1f + xOffset, this.game.getScreenHeight() * 0.85f), Color.White);
                    Minor.drawString(spriteBatch, 18, "{dleft} {dright} Move", new Vector2(this.game.getScreenWidth() * 0.4f + xOffset, this.game.getScreenHeight() * 0.80f), Color.White);
                }

                // The exit hint appears in both sections.
                Minor.drawString(spriteBatch, 18, "{b} Exit", new Vector2(this.game.getScreenWidth() * 0.78f + xOffset, this.game.getScreenHeight() * 0.85f), Color.White);
            }

            // The message box is drawn last, inside the same batch, so it covers the panel.
            if (showingMessage)
            {
                this.game.drawMessage(spriteBatch, new Vector2(0.7f, 0.4f),
                    message, 1);
            }

            spriteBatch.End();

            Minor.menuTextColour.A = 255;
            Minor.menuTextSelectedColour.A = 255;
        }
    }
}
