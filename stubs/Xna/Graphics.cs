// Stand-in for Microsoft XNA Framework 3.1 (no registry serves it): the graphics device, textures, render targets,
// sprite batch, fonts and effects. Nothing is rendered; SpriteBatch.DrawString hands its text to the host (Host.cs).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SurfaceFormat
    {
        Unknown = -1,
        Color = 1,
    }

    public enum MultiSampleType
    {
        None = 0,
        NonMaskable = 1,
        TwoSamples = 2,
        FourSamples = 4,
    }

    public enum TextureUsage
    {
        None = 0,
        Linear = 1073741824,
        Tiled = -2147483648,
        AutoGenerateMipMap = 1024,
    }

    public enum TextureAddressMode
    {
        Wrap = 1,
        Mirror = 2,
        Clamp = 3,
        Border = 4,
        MirrorOnce = 5,
    }

    public enum SpriteBlendMode
    {
        None = 0,
        AlphaBlend = 1,
        Additive = 2,
    }

    public enum SpriteSortMode
    {
        Deferred = 0,
        Immediate = 1,
        Texture = 2,
        BackToFront = 3,
        FrontToBack = 4,
    }

    public enum SaveStateMode
    {
        None = 0,
        SaveState = 1,
    }

    [Flags]
    public enum SpriteEffects
    {
        None = 0,
        FlipHorizontally = 1,
        FlipVertically = 2,
    }

    public struct Viewport
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public sealed class DisplayMode
    {
        /// <summary>
        /// The display mode is fixed at 1280 by 720 in the Color format, where XNA reports the
        /// adapter's current mode.
        /// </summary>
        public int Width { get { return 1280; } }
        public int Height { get { return 720; } }
        public float AspectRatio { get { return (float)Width / Height; } }
        public SurfaceFormat Format { get { return SurfaceFormat.Color; } }
    }

    public sealed class PresentationParameters
    {
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public MultiSampleType MultiSampleType { get; set; }
        public int MultiSampleQuality { get; set; }
    }

    public sealed class SamplerState
    {
        public TextureAddressMode AddressU { get; set; }
        public TextureAddressMode AddressV { get; set; }
    }

    public sealed class SamplerStateCollection
    {
        private readonly SamplerState[] states = new SamplerState[16];

        public SamplerState this[int index]
        {
            // Each sampler here starts with Clamp addressing on both axes, where XNA's sampler
            // states default to Wrap.
            get { return states[index] ?? (states[index] = new SamplerState { AddressU = TextureAddressMode.Clamp, AddressV = TextureAddressMode.Clamp }); }
        }
    }

    public sealed class TextureCollection
    {
        private readonly Texture[] textures = new Texture[16];

        public Texture this[int index]
        {
            get { return textures[index]; }
            set { textures[index] = value; }
        }
    }

    public class GraphicsDevice : IDisposable
    {
        private readonly RenderTarget[] renderTargets = new RenderTarget[4];

        internal GraphicsDevice(int backBufferWidth, int backBufferHeight)
        {
            DisplayMode = new DisplayMode();
            PresentationParameters = new PresentationParameters();
            SamplerStates = new SamplerStateCollection();
            Textures = new TextureCollection();
            Resize(backBufferWidth, backBufferHeight);
        }

        public DisplayMode DisplayMode { get; private set; }
        public PresentationParameters PresentationParameters { get; private set; }
        public Viewport Viewport { get; private set; }
        public SamplerStateCollection SamplerStates { get; private set; }
        public TextureCollection Textures { get; private set; }

        internal void Resize(int width, int height)
        {
            PresentationParameters.BackBufferWidth = width;
            PresentationParameters.BackBufferHeight = height;
            Viewport = new Viewport { Width = width, Height = height };
        }

        public void Clear(Color color)
        {
        }

        // null is the back buffer.
        public RenderTarget GetRenderTarget(int renderTargetIndex)
        {
            return renderTargets[renderTargetIndex];
        }

        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            renderTargets[renderTargetIndex] = renderTarget;
        }

        public void Dispose()
        {
        }
    }

    public abstract class GraphicsResource : IDisposable
    {
        public GraphicsDevice GraphicsDevice { get; internal set; }

        public void Dispose()
        {
        }
    }

    public abstract class Texture : GraphicsResource
    {
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Only the size is kept: the level count, usage and format are ignored and no pixels
        /// exist, where XNA's texture records them.
        /// </summary>
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, TextureUsage usage, SurfaceFormat format)
        {
            GraphicsDevice = graphicsDevice;
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    public abstract class RenderTarget : GraphicsResource
    {
    }

    // As in 3.1, a render target is not a texture; GetTexture() gives its contents as one.
    public class RenderTarget2D : RenderTarget
    {
        private Texture2D texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format,
            MultiSampleType multiSampleType, int multiSampleQuality)
        {
            GraphicsDevice = graphicsDevice;
            Width = width;
            Height = height;
            Format = format;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public SurfaceFormat Format { get; private set; }

        public Texture2D GetTexture()
        {
            return texture ?? (texture = new Texture2D(GraphicsDevice, Width, Height, 1, TextureUsage.None, Format));
        }
    }

    // A font of fixed advance, measured from the Size and Spacing of its .spritefont description.
    public class SpriteFont
    {
        internal SpriteFont(float size, float spacing)
        {
            // Every character gets one fixed advance, unlike XNA's per-glyph widths. For example,
            // size 14 with spacing 0 gives an advance of ceil(8.4) = 9 and a line height of
            // ceil(18.67) = 19.
            Advance = (int)Math.Ceiling(size * 0.6) + (int)spacing;
            LineHeight = (int)Math.Ceiling(size * 4 / 3.0);
        }

        internal int Advance { get; private set; }
        internal int LineHeight { get; private set; }

        public Vector2 MeasureString(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            if (text.Length == 0)
            {
                return Vector2.Zero;
            }
            // No character is rejected, whereas XNA throws for a character the font lacks when it
            // has no default character. At size 14, "ab\ncde" is 3 characters by 2 lines, so it
            // measures 27 by 38.
            string[] lines = text.Replace("\r", "").Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Math.Max(longest, line.Length);
            }
            return new Vector2(longest * Advance, lines.Length * LineHeight);
        }
    }

    public class SpriteBatch : GraphicsResource
    {
        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
        }

        public void Begin()
        {
        }

        public void Begin(SpriteBlendMode blendMode)
        {
        }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
        }

        public void End()
        {
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color,
            float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
        {
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color,
            float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            if (spriteFont == null)
            {
                throw new ArgumentNullException("spriteFont");
            }
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            // The text reaches the host even without a prior Begin, while XNA throws
            // InvalidOperationException for a draw outside Begin and End.
            Host.RecordText(spriteFont, text, position, color);
        }
    }

    // Keeps the last value set.
    public class EffectParameter
    {
        private object value;

        public void SetValue(float value)
        {
            this.value = value;
        }

        public void SetValue(Vector2 value)
        {
            this.value = value;
        }

        public void SetValue(Vector2[] value)
        {
            this.value = value;
        }

        public void SetValue(float[] value)
        {
            this.value = value;
        }

        public float GetValueSingle()
        {
            return value is float ? (float)value : 0f;
        }
    }

    public sealed class EffectParameterCollection
    {
        private readonly Dictionary<string, EffectParameter> parameters = new Dictionary<string, EffectParameter>();

        internal void Add(string name)
        {
            if (!parameters.ContainsKey(name))
            {
                parameters.Add(name, new EffectParameter());
            }
        }

        // As XNA: null for a name the effect does not declare.
        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter parameter;
                return parameters.TryGetValue(name, out parameter) ? parameter : null;
            }
        }
    }

    public sealed class EffectPass
    {
        public void Begin()
        {
        }

        public void End()
        {
        }
    }

    public sealed class EffectPassCollection
    {
        /// <summary>
        /// Every technique has exactly one pass here, whatever the .fx file holds, where XNA gives
        /// the passes the technique declares.
        /// </summary>
        private readonly EffectPass[] passes = { new EffectPass() };

        public EffectPass this[int index]
        {
            get { return passes[index]; }
        }
    }

    public sealed class EffectTechnique
    {
        private readonly EffectPassCollection passes = new EffectPassCollection();

        public EffectPassCollection Passes
        {
            get { return passes; }
        }
    }

    public class Effect : GraphicsResource
    {
        internal Effect(GraphicsDevice graphicsDevice, IEnumerable<string> parameterNames)
        {
            GraphicsDevice = graphicsDevice;
            Parameters = new EffectParameterCollection();
            foreach (string name in parameterNames)
            {
                Parameters.Add(name);
            }
            CurrentTechnique = new EffectTechnique();
        }

        public EffectParameterCollection Parameters { get; private set; }

        public EffectTechnique CurrentTechnique { get; private set; }

        public void Begin()
        {
        }

        public void End()
        {
        }
    }
}
