// Stand-in for Microsoft XNA Framework 3.1 (no registry serves it): the content manager. It reads the game's
// Content folder beside the program: .png (Texture2D, its size from the PNG header), .spritefont (SpriteFont),
// .wav (SoundEffect) and .fx (Effect, its parameters the names the file declares).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message)
            : base(message)
        {
        }

        public ContentLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public class ContentManager : IDisposable
    {
        private static readonly Regex Declaration =
            new Regex(@"^\s*(float|float2|float3|float4)\s+(\w+)\s*(\[\s*\d+\s*\])?\s*;");

        private readonly Game game;
        private readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        internal ContentManager(Game game)
        {
            this.game = game;
            // RootDirectory starts as Content here, while XNA's starts empty until the game sets
            // it.
            RootDirectory = "Content";
        }

        public string RootDirectory { get; set; }

        public virtual T Load<T>(string assetName)
        {
            object asset;
            if (loaded.TryGetValue(assetName, out asset))
            {
                if (asset is T)
                {
                    return (T)asset;
                }
                throw new ContentLoadException("Error loading \"" + assetName + "\". It is not a " + typeof(T).Name + ".");
            }

            string extension;
            if (typeof(T) == typeof(Texture2D)) extension = ".png";
            else if (typeof(T) == typeof(SpriteFont)) extension = ".spritefont";
            else if (typeof(T) == typeof(SoundEffect)) extension = ".wav";
            else if (typeof(T) == typeof(Effect)) extension = ".fx";
            else throw new ContentLoadException("Error loading \"" + assetName + "\". " + typeof(T).Name + " is not a content type here.");

            string path = Path.Combine(AppContext.BaseDirectory, RootDirectory, assetName + extension);
            if (!File.Exists(path))
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\". File not found.");
            }
            try
            {
                if (extension == ".png") asset = LoadTexture(path);
                else if (extension == ".spritefont") asset = LoadFont(path);
                else if (extension == ".wav") asset = new SoundEffect();
                else asset = LoadEffect(path);
            }
            catch (Exception e)
            {
                if (e is ContentLoadException)
                {
                    throw;
                }
                throw new ContentLoadException("Error loading \"" + assetName + "\". " + e.Message, e);
            }
            loaded.Add(assetName, asset);
            return (T)asset;
        }

        private Texture2D LoadTexture(string path)
        {
            byte[] header = new byte[24];
            int read;
            using (FileStream stream = File.OpenRead(path))
            {
                read = stream.ReadAtLeast(header, header.Length, false);
            }
            // Only 24 bytes are read: the PNG signature, then the IHDR width and height,
            // big-endian at offsets 16 and 20. No pixels are decoded, unlike XNA's texture
            // loading.
            if (read < 24 || header[0] != 0x89 || header[1] != (byte)'P' || header[2] != (byte)'N' || header[3] != (byte)'G')
            {
                throw new ContentLoadException("Error loading \"" + path + "\". It is not a PNG file.");
            }
            return new Texture2D(game.GraphicsDevice, BigEndian(header, 16), BigEndian(header, 20), 1, TextureUsage.None, SurfaceFormat.Color);
        }

        private static int BigEndian(byte[] bytes, int at)
        {
            return (bytes[at] << 24) | (bytes[at + 1] << 16) | (bytes[at + 2] << 8) | bytes[at + 3];
        }

        // XNA's font description: XnaContent/Asset with <Size> and <Spacing>.
        private static SpriteFont LoadFont(string path)
        {
            XDocument document = XDocument.Load(path);
            float size = 0f;
            float spacing = 0f;
            foreach (XElement element in document.Descendants())
            {
                if (element.Name.LocalName == "Size")
                {
                    size = float.Parse(element.Value.Trim(), CultureInfo.InvariantCulture);
                }
                else if (element.Name.LocalName == "Spacing")
                {
                    spacing = float.Parse(element.Value.Trim(), CultureInfo.InvariantCulture);
                }
            }
            if (size <= 0f)
            {
                throw new ContentLoadException("Error loading \"" + path + "\". The font has no Size.");
            }
            return new SpriteFont(size, spacing);
        }

        // The parameters are the float variables declared at the top level of the .fx text.
        private Effect LoadEffect(string path)
        {
            List<string> names = new List<string>();
            int depth = 0;
            foreach (string line in File.ReadAllLines(path))
            {
                if (depth == 0)
                {
                    // Only float to float4 variables at brace depth zero become parameters.
                    // Matrices, textures and samplers that the file declares are therefore
                    // missing, and looking them up gives null, where XNA's compiled effect has
                    // them.
                    Match match = Declaration.Match(line);
                    if (match.Success)
                    {
                        names.Add(match.Groups[2].Value);
                    }
                }
                foreach (char c in line)
                {
                    if (c == '{') depth++;
                    else if (c == '}') depth--;
                }
            }
            return new Effect(game.GraphicsDevice, names);
        }

        public void Dispose()
        {
        }
    }
}
