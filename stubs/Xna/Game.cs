// Stand-in for Microsoft XNA Framework 3.1 (no registry serves it): Game, its time, components and device manager.
// Run() plays the steps read from standard input (see Host.cs) instead of opening a window.
using System;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex
    {
        One = 0,
        Two = 1,
        Three = 2,
        Four = 3,
    }

    public class GameTime
    {
        /// <summary>
        /// Only the elapsed time is carried, whereas XNA's GameTime also gives total and real
        /// times.
        /// </summary>
        public GameTime(TimeSpan elapsedGameTime)
        {
            ElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan ElapsedGameTime { get; private set; }
    }

    public interface IGameComponent
    {
        void Initialize();
    }

    public class GameComponent : IGameComponent, IDisposable
    {
        public GameComponent(Game game)
        {
            Game = game;
        }

        public Game Game { get; private set; }

        public virtual void Initialize()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public void Dispose()
        {
        }
    }

    public sealed class GameComponentCollection : Collection<IGameComponent>
    {
    }

    public class Game : IDisposable
    {
        internal GraphicsDeviceManager graphicsManager;
        private bool exitRequested;
        private bool suppressDraw;

        public Game()
        {
            Host.Reset();
            GamerServices.Gamer.SignedInGamers.Clear();
            Components = new GameComponentCollection();
            Content = new ContentManager(this);
        }

        public ContentManager Content { get; private set; }

        public GameComponentCollection Components { get; private set; }

        public GraphicsDevice GraphicsDevice
        {
            get { return graphicsManager == null ? null : graphicsManager.GraphicsDevice; }
        }

        // As XNA: initialises the components, then loads the content.
        protected virtual void Initialize()
        {
            foreach (IGameComponent component in Components)
            {
                component.Initialize();
            }
            LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
            foreach (IGameComponent component in Components)
            {
                // Every GameComponent is updated in collection order. There is no Enabled check
                // and no UpdateOrder sort, both of which XNA applies to its IUpdateable
                // components.
                GameComponent updateable = component as GameComponent;
                if (updateable != null)
                {
                    updateable.Update(gameTime);
                }
            }
        }

        protected virtual void Draw(GameTime gameTime)
        {
        }

        public void Exit()
        {
            exitRequested = true;
        }

        public void SuppressDraw()
        {
            suppressDraw = true;
        }

        // Makes the device, initialises, then runs the steps on standard input until it ends or Exit() is called.
        public void Run()
        {
            // A game that made no GraphicsDeviceManager gets a default one here, where XNA fails
            // to run without a graphics device service.
            if (graphicsManager == null)
            {
                new GraphicsDeviceManager(this);
            }
            graphicsManager.CreateDevice();
            Host.Frame = 0;
            Initialize();

            TextReader input = Console.In;
            string line;
            while (!exitRequested && (line = input.ReadLine()) != null)
            {
                bool ranFrames = false;
                foreach (Host.Held held in Host.ParseStep(line))
                {
                    if (exitRequested)
                    {
                        break;
                    }
                    Host.Hold(held);
                    Tick();
                    ranFrames = true;
                }
                Host.Hold(null);
                if (ranFrames)
                {
                    Host.PrintScreen(Console.Out);
                }
            }
            UnloadContent();
        }

        // One frame at a fixed 1/60 s: Update, then Draw unless suppressed or exiting.
        private void Tick()
        {
            GameTime gameTime = new GameTime(TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60));
            Host.Frame++;
            Update(gameTime);
            if (suppressDraw)
            {
                suppressDraw = false;
            }
            else if (!exitRequested)
            {
                Host.BeginDraw();
                Draw(gameTime);
                Host.EndDraw();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class GraphicsDeviceManager
    {
        public GraphicsDeviceManager(Game game)
        {
            game.graphicsManager = this;
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
        }

        public int PreferredBackBufferWidth { get; set; }

        public int PreferredBackBufferHeight { get; set; }

        public bool SynchronizeWithVerticalRetrace { get; set; }

        public GraphicsDevice GraphicsDevice { get; private set; }

        // Before the device exists the preferred size is only recorded; afterwards the back buffer takes it.
        public void ApplyChanges()
        {
            if (GraphicsDevice != null)
            {
                GraphicsDevice.Resize(PreferredBackBufferWidth, PreferredBackBufferHeight);
            }
        }

        internal void CreateDevice()
        {
            if (GraphicsDevice == null)
            {
                GraphicsDevice = new GraphicsDevice(PreferredBackBufferWidth, PreferredBackBufferHeight);
            }
        }
    }
}
