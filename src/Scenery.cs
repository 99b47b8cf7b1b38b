/*
 * Decorative objects such as grass, trees and lights, drawn either behind or in front of the play
 * area. Per-type animation, speed range, parallax, darkening and scale come from the matching
 * element in scenery.xml. setup reads them and runs from both constructors and from setInFront.
 * Only the base Obj fields, drawInFront, type and gravity are saved. Everything else is rebuilt by
 * setup after loadData, and that includes a fresh random velocity that replaces the loaded one.
 * draw changes the static Sprite.scale and, for grass, restarts the SpriteBatch.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using System.Globalization;
using System.Xml;
using Microsoft.Xna.Framework.Storage;

namespace Miner
{
    public class Scenery : Obj
    {
        bool drawInFront;
        Sprite sprite;
        Animation animation;
        SceneryType type;
        Vector2 gravity;
        bool darkenBackground;
        /// <summary>
        /// Multiplies camera X in draw; below 1, the object scrolls slower than the camera. It is
        /// forced to 1 for front objects.
        /// </summary>
        float parallaxValue;
        float scale;
        /// <summary>
        /// Shared by every tree: one set of leaf offsets relative to the trunk's top centre.
        /// </summary>
        static List<Vector2> leafPositions = new List<Vector2>();

        public Scenery(SceneryType type, bool inFront)
        {
            darkenBackground = false;
            parallaxValue = 1.0f;
            scale = 1.0f;
            this.type = type;
            drawInFront = inFront;

            gravity = new Vector2(0);

            // generate predefined offsets for tree leaves
            if (leafPositions.Count == 0)
            {
                // A fixed seed gives the same 40 offsets on every run. Radius and angle are both
                // uniform, so the points crowd toward the centre of the 240-pixel circle.
                Random rnd = new Random(998);
                for (int i = 0; i < 40; i++)
                {
                    float radius = (float)(rnd.NextDouble() * 240);
                    float theta = (float)(rnd.NextDouble() * 3.14159 * 2);
                    leafPositions.Add(new Vector2((float)(Math.Sin(theta) * radius), (float)(Math.Cos(theta) * radius)));
                }
            }
            // type must be set first, because setup indexes the textures by it and finds the XML
            // element by its name.
            setup();
        }

        /// <summary>
        /// This path does not fill leafPositions; only the other constructor does.
        /// </summary>
        public Scenery(ref System.IO.FileStream fs)
        {
            loadData(ref fs);
            setup();
        }

        void setup()
        {
            int frameTime = 500;
            bool looping = true;
            // Defaults to the whole texture width, meaning a single frame, unless the XML sets
            // frameWidth.
            int frameWidth = Minor.sceneryTextures[(int)type].Width;

            // These are reset so that calling setup again from setInFront does not keep values
            // from the last XML read.
            darkenBackground = false;
            parallaxValue = 1.0f;
            scale = 1.0f;

            Vector2 minimumSpeed = new Vector2();
            Vector2 maximumSpeed = new Vector2();

            #region loadXML
            string dataPath = System.IO.Path.Combine(StorageContainer.TitleLocation, @"Resources/scenery.xml");

            XmlTextReader reader = new XmlTextReader(dataPath);
            // With no resolver, the reader does not fetch external references.
            reader.XmlResolver = null;

            bool found = false;

            while (reader.Read())
            {
                XmlNodeType nType = reader.NodeType;
                // An element matches when its name equals the enum name, so SceneryType.Tree reads
                // an element named Tree. Only the first match is used.
                if (nType == XmlNodeType.Element && type.ToString() == reader.Name)
                {
                    found = true;

                    // Unrecognised attributes are ignored; a malformed number or boolean makes
                    // Parse throw.
                    while (reader.MoveToNextAttribute())
                    {
                        if (reader.Name.CompareTo("frameTime") == 0)
                            frameTime = Int32.Parse(reader.Value, CultureInfo.InvariantCulture);
                        else if (reader.Name.CompareTo("looping") == 0)
                            looping = Boolean.Parse(reader.Value);
                        else if (reader.Name.CompareTo("frameWidth") == 0)
                            frameWidth = Int32.Parse(reader.Value, CultureInfo.InvariantCulture);
                        else if (reader.Name.CompareTo("minimumSpeedX") == 0)
                            minimumSpeed.X = float.Parse(reader.Value, CultureInfo.InvariantCulture);
                        else if (reader.Name.CompareTo("maximumSpeedX") == 0)
                            maximumSpeed.X = float.Parse(reader.Value, CultureInfo.InvariantCulture);
                        else if (reader.Name.CompareTo("minimumSpeedY") == 0)
                            minimumSpeed.Y = float.Parse(reader.Value, CultureInfo.InvariantCulture);
                        else if (reader.Name.CompareTo("maximumSpeedY") == 0)
                            maximumSpeed.Y = float.Parse(reader.Value, CultureInfo.InvariantCulture);
                        else if (reader.Name.CompareTo("darkenBackground") == 0)
                            darkenBackground = Boolean.Parse(reader.Value);
                        else if (reader.Name.CompareTo("parallaxValue") == 0)
                            parallaxValue = float.Parse(reader.Value, CultureInfo.InvariantCulture);
                        else if (reader.Name.CompareTo("scale") == 0)
                            scale = float.Parse(reader.Value, CultureInfo.InvariantCulture);
                    }
                }
                if (found == true)
                {
                    break;
                }
            }

            reader.Close();

            // A type with no element in the XML is a hard error.
            if (found == false)
                throw new Exception("Type not found in xml file.");

            // Picks a speed uniformly between min and max. For example, min 10, max 30 and
            // NextDouble 0.25 give 0.25 * 20 + 10 = 15. A missing attribute leaves 0.
            velocity.X = (float)Minor.rnd.NextDouble() * (maximumSpeed.X - minimumSpeed.X) + minimumSpeed.X;
            velocity.Y = (float)Minor.rnd.NextDouble() * (maximumSpeed.Y - minimumSpeed.Y) + minimumSpeed.Y;
            #endregion loadXML

            // Front objects always scroll exactly with the camera, whatever the XML says.
            if (drawInFront)
                parallaxValue = 1.0f;

            size.X = frameWidth;
            size.Y = Minor.sceneryTextures[(int)type].Height;
            animation = new Animation(Minor.sceneryTextures[(int)type], frameTime, looping, frameWidth);
            sprite = new Sprite();
            sprite.setColour(Color.White);
            // Only background objects with darkenBackground are greyed, and Light then replaces
            // the colour anyway.
            if (drawInFront == false && darkenBackground == true)
                sprite.setColour(Color.Gray);

            if (type == SceneryType.Light)
                sprite.setColour(new Color(50, 50, 255, 200));
            sprite.play(animation);
        }

        /// <summary>
        /// Gravity is written as doubles here, while Boulder writes floats; loadData must mirror
        /// this order and these types.
        /// </summary>
        public void saveData(ref System.IO.FileStream fs)
        {
            saveObjData(ref fs);
            System.IO.BinaryWriter binWriter = new System.IO.BinaryWriter(fs);

            binWriter.Write(drawInFront);
            binWriter.Write((int)type);
            binWriter.Write((double)gravity.X);
            binWriter.Write((double)gravity.Y);
        }

        public void loadData(ref System.IO.FileStream fs)
        {
            loadObjData(ref fs);
            System.IO.BinaryReader binReader = new System.IO.BinaryReader(fs);

            drawInFront = binReader.ReadBoolean();
            type = (SceneryType)binReader.ReadInt32();
            gravity.X = (float)binReader.ReadDouble();
            gravity.Y = (float)binReader.ReadDouble();
        }

        public SceneryType getSceneryType()
        {
            return type;
        }

        public bool isInFront()
        {
            return drawInFront;
        }

        /// <summary>
        /// Rerunning setup rereads the XML and rerolls velocity as well as updating parallax and
        /// colour.
        /// </summary>
        public void setInFront(bool inFront)
        {
            drawInFront = inFront;
            setup();
        }

        public override void update(float deltaTime)
        {
            position += velocity * deltaTime;
            // Only the Y component of gravity is applied.
            velocity.Y += gravity.Y * deltaTime;

            // The sprite is fed deltaTime times 1000, the same scale as the XML frameTime (500 by
            // default).
            sprite.update(deltaTime * 1000);
        }

        public override void draw(SpriteBatch spriteBatch, Vector2 camera, Vector2 cameraSize)
        {
            Vector2 drawPos;
            // Sprite.scale is static and shared. It is multiplied by this object's scale for this
            // draw and restored at the end so the change does not leak to other draws.
            float oldScale = Sprite.scale;

            Sprite.scale = Sprite.scale * scale;

            // Parallax applies only horizontally; the vertical position follows the camera fully.
            drawPos = new Vector2((int)position.X - (int)(camera.X * parallaxValue),
                (int)position.Y - (int)camera.Y);

            if (type == SceneryType.Light)
            {
                // Shifts the light sprite up and left by 1.5 tiles.
                drawPos.Y -= World.tileSize * 1.5f;
                drawPos.X -= World.tileSize * 1.5f;
            }

            if (type == SceneryType.Grass) // sway grass
            {
                // Moves the grass down by its scaled height.
                drawPos.Y += size.Y * scale * Minor.gameScale;
                // Grass is drawn in its own batch under the grassSway effect. The caller's batch
                // is ended and afterwards reopened with a default Begin, so any settings the
                // caller used are not restored.
                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                Minor.grassSway.Begin();

                Minor.grassSway.CurrentTechnique.Passes[0].Begin();
                sprite.draw(spriteBatch, drawPos, SpriteEffects.None);
                spriteBatch.End();
                Minor.grassSway.CurrentTechnique.Passes[0].End();
                Minor.grassSway.End();

                spriteBatch.Begin();
            }
            else if (type == SceneryType.Tree)
            {
                spriteBatch.Draw(Minor.treeTrunk, drawPos, sprite.getColour());

                bool drawStuff = false;
                // Leaves are skipped when the whole trunk is above the top of the view.
                if (drawPos.Y + Minor.treeTrunk.Height >= 0)
                    drawStuff = true;

                if (drawStuff == true)
                {
                    // sin ranges over -1 to 1, so theta swings between (-1 + 0.785) * 0.2 - 0.5 ≈
                    // -0.54 and (1 + 0.785) * 0.2 - 0.5 ≈ -0.14 radians, about once every 9
                    // seconds.
                    float theta = ((float)Math.Sin(Minor.totalTimeMS * 0.0007f) + 3.14159f / 4) * 0.2f - 0.5f; // leaf rotation

                    Rectangle sourceRect = new Rectangle(0, 0, Minor.treeLeaves.Width, Minor.treeLeaves.Height);
                    Rectangle destRect = new Rectangle(0, 0, Minor.treeLeaves.Width, Minor.treeLeaves.Height);

                    // Centres the leaf cloud on the middle of the trunk.
                    drawPos.X += Minor.treeTrunk.Width / 2;

                    for (int i = leafPositions.Count - 1; i >= 0; i--)
                    {
                        SpriteEffects effect = SpriteEffects.None;
                        // Leaves with an index above 20 (indices 21 to 39) are mirrored so the
                        // canopy does not look copied.
                        if (i > leafPositions.Count / 2)
                            effect = SpriteEffects.FlipHorizontally;

                        destRect.X = (int)drawPos.X + (int)leafPositions[i].X;
                        destRect.Y = (int)drawPos.Y + (int)leafPositions[i].Y;

                        // The origin at half the width and 10 pixels down makes each leaf rotate
                        // about a point near its top centre.
                        spriteBatch.Draw(Minor.treeLeaves, destRect, sourceRect, sprite.getColour(), theta, new Vector2(Minor.treeLeaves.Width / 2, 10), effect, 0.0f);
                    }
                }
            }
            else
                sprite.draw(spriteBatch, drawPos, SpriteEffects.None);

            // Restores the shared scale saved at the start of draw.
            Sprite.scale = oldScale;
        }
    }
}
