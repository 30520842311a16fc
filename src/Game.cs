/*
 * Runs a 2D platformer in an SFML window with Box2D physics, switching between main menu, playing,
 * pause and finished screens through the static m_currentGameState. Run calls Initialize once,
 * then each frame dispatches window events, updates the current state and draws it. The Box2D
 * world, camera view, player and world scale are static, so other classes such as Map can read
 * Game.world and Game.worldScale. Initialize must create the world before the Map, because
 * building the map adds its collision bodies to that world. While playing, every GameObject is
 * updated, the camera follows the player and the world is stepped.
 */
using Box2D.NetStandard.Collision.Shapes;
using Box2D.NetStandard.Dynamics.Bodies;
using Box2D.NetStandard.Dynamics.Fixtures;
using Box2D.NetStandard.Dynamics.World;
using SFML.Audio;
using SFML.Graphics;
using SFML.System;
using SFML.Window;
using System.Numerics;

namespace QuateRo
{
    class Game
    {
        /// <summary>
        /// Views and camera limits below use the literals 600 and 400, which are half of these, so
        /// they only line up while the window keeps this size.
        /// </summary>
        public const int WIDTH = 1200;
        public const int HEIGHT = 800;
        const string TITLE = "MMT-B2021 MMP1 – IXLANO MINOTIX - Rage Cave";
        public static View view;
        private readonly RenderWindow window;
        private Impressum impressum;
        private Controls controls;
        private Map map;
        private Background background;
        /// <summary>
        /// Pixels per Box2D unit: a pixel position of 320 becomes 320 / 32 = 10 world units, and
        /// world positions are multiplied back by this for drawing.
        /// </summary>
        public static float worldScale = 32.0f;
        public static World world { get; set; }
        /// <summary>
        /// Positive y points down, as in screen coordinates, because map bodies are placed straight
        /// from pixel positions divided by worldScale.
        /// </summary>
        private Vector2 gravity = new Vector2(0.0f, 10.0f);
        /// <summary>
        /// Each frame advances the world by this fixed step whatever deltaTime was, so the window
        /// holds the frame rate at 60 to keep physics at real-time speed.
        /// </summary>
        float timeStep = 1.0f / 60.0f;
        int velocityIterations = 10;
        int positionIterations = 10;
        readonly Clock clock = new();
        /// <summary>
        /// Read every frame by Draw, Update and HandleAudio to pick what runs, and changed by
        /// button clicks and key presses; being public and static, other classes can set it too.
        /// </summary>
        public static GameState m_currentGameState = GameState.MainMenu;
        private readonly VideoMode mode = new(WIDTH, HEIGHT);
        private Button playButton;
        private Button exitButton;
        private Sprite playButtonSprite;
        private Sprite exitButtonSprite;
        private Sprite mainMenuBackgroundSprite;
        private Button resumeButton;
        private Sprite resumeButtonSprite;
        private Sprite pauseAndFinishBackgroundSprite;
        public static Player player { get; private set; }
        private View pauseAndFinishView;
        private Text finishedText;
        private Button playAgainButton;
        private Sprite playAgainButtonSprite;
        /// <summary>
        /// Drawn and updated in insertion order, so later entries (the player last) are painted
        /// over earlier ones such as the background.
        /// </summary>
        private System.Collections.Generic.List<GameObject> gameObjects = new();

        public Game()
        {
            window = new RenderWindow(mode, TITLE);
            window.SetMouseCursorVisible(false);
            window.SetFramerateLimit(60);
            // Closing ends the while loop in Run; the handler only fires from DispatchEvents in
            // HandleEvents.
            window.Closed += (sender, args) => window.Close();
            DebugDraw.ActiveWindow = window;
        }

        private void Initialize()
        {
            // Must exist before new Map(), since Map.InitCollider creates its bodies in
            // Game.world.
            world = new World(gravity);

            // Centred at half the window size, so the view starts out showing pixels 0 to 1200
            // across and 0 to 800 down.
            view = new View(new Vector2f(600, 400), (Vector2f)window.Size);
            // A separate fixed view, so pause and finish screens are not shifted by how far the
            // game camera has scrolled.
            pauseAndFinishView = new View(new Vector2f(600, 400), (Vector2f)window.Size);
            InputManager.Instance.Initialize(window);
            //Init Entities
            map = new Map();
            player = new Player();
            background = new Background();
            gameObjects.Add(background);
            gameObjects.Add(map);
            // Map.stiffRopes is filled while the Map is built, so this loop has to follow new
            // Map().
            foreach (StiffRope rope in Map.stiffRopes)
                gameObjects.Add(rope);
            gameObjects.Add(player);
            //Init Menu
            AssetManager.LoadTexture("MainMenu",".\\Assets\\MainMenu.png");
            AssetManager.LoadTexture("Button",".\\Assets\\Button.png");
            AssetManager.LoadFont("fffforwa",".\\Assets\\FFFFORWA.TTF");
            mainMenuBackgroundSprite = new(AssetManager.Textures["MainMenu"]);
            mainMenuBackgroundSprite.Position = new Vector2f(0, 0);
            playButtonSprite = new(AssetManager.Textures["Button"]);
            exitButtonSprite = new(AssetManager.Textures["Button"]);
            playButton = new Button("PLAY", new Vector2f(600, 400),
                                    2, Color.Red, Color.White, 30,AssetManager.Fonts["fffforwa"], window,playButtonSprite, true);
            exitButton = new Button("EXIT", new Vector2f(600, 600),
                                    2, Color.Red, Color.White, 30, AssetManager.Fonts["fffforwa"], window, exitButtonSprite, false);
            // Enters Playing only when the button reports itself selected; otherwise the state
            // stays MainMenu.
            playButton._onClick += () => m_currentGameState = playButton._isSelected ? GameState.Playing : GameState.MainMenu;
            exitButton._onClick += () => window.Close();

            AssetManager.LoadTexture("Pause", ".\\Assets\\Pause.png");
            pauseAndFinishBackgroundSprite = new(AssetManager.Textures["Pause"]);
            pauseAndFinishBackgroundSprite.Position = new Vector2f(0,0);
            resumeButtonSprite = new(AssetManager.Textures["Button"]);
            // Same position as PLAY; leaving the pause screen happens in Update when Enter is
            // pressed.
            resumeButton = new Button("RESUME", new Vector2f(600, 400), 
                                        2, Color.Red, Color.White, 30, AssetManager.Fonts["fffforwa"], window, resumeButtonSprite, true);

            AssetManager.LoadFont("AGENCYR", ".\\Assets\\AGENCYR.TTF");
            finishedText = new Text($"Congratulations! You made it through the cave. Thanks for playing my game!", AssetManager.Fonts["AGENCYR"], 40);
            finishedText.Position = new Vector2f(150, 150);
            playAgainButtonSprite = new(AssetManager.Textures["Button"]);
            playAgainButton = new Button("PLAY AGAIN", new Vector2f(600, 400),
                                         2, Color.Red, Color.White, 30, AssetManager.Fonts["fffforwa"], window, playAgainButtonSprite, true);
            // HandleAudio looks up "music" every frame from the first Update on, so it has to be
            // loaded here.
            AssetManager.LoadMusic("music", ".\\Assets\\audio\\music.ogg");
            impressum = new Impressum();
            controls = new Controls();
        }

        public void Run()
        {
            Initialize();
            while (window.IsOpen)
            {
                // Real elapsed seconds go to each GameObject.Update, while the physics step uses
                // the fixed timeStep instead.
                var deltaTime = clock.Restart().AsSeconds();
                HandleEvents();
                Update(deltaTime);
                Draw();
            }
        }

        private void Draw()
        {
            // The menu branch sets no view, so it draws with whatever view the window currently
            // holds.
            if (m_currentGameState == GameState.MainMenu)
            {
                window.Clear(Color.White);
                window.Draw(mainMenuBackgroundSprite);
                playButton.Draw(window);
                exitButton.Draw(window);
                impressum.Draw(window);
            }
            if (m_currentGameState == GameState.Playing)
            {
                window.Clear(Color.White);
                window.SetView(view);
                foreach (GameObject obj in gameObjects)
                {
                    obj.Draw(window);
                }
                if(controls.display == true)
                {
                    controls.Draw(window);
                }
            }
            if(m_currentGameState == GameState.Pause)
            {
                window.SetView(pauseAndFinishView);
                window.Clear(Color.White);
                window.Draw(pauseAndFinishBackgroundSprite);
                resumeButton.Draw(window);
                exitButton.Draw(window);
            }
            if(m_currentGameState == GameState.Finished)
            {
                window.SetView(pauseAndFinishView);
                window.Clear(Color.White);
                window.Draw(pauseAndFinishBackgroundSprite);
                window.Draw(finishedText);
                playAgainButton.Draw(window);
                exitButton.Draw(window);
            }
            window.Display();

        }

        private void Update(float deltaTime)
        {
            // Pause is checked before Playing, so pressing Enter resumes and the Playing block
            // below already runs in the same frame.
            if(m_currentGameState == GameState.Pause)
            {
                if (InputManager.Instance.GetKeyPressed(Keyboard.Key.Enter))
                {
                    m_currentGameState = GameState.Playing;
                }
            }
            if (m_currentGameState == GameState.Finished)
            {
                if (InputManager.Instance.GetKeyPressed(Keyboard.Key.Enter))
                {
                    // Moves the player body back to its start, converting the pixel start point to
                    // world units with worldScale.
                    player.playerBody.SetTransform(new Vector2(player.startingPointX / worldScale, player.startingPointY / worldScale),0);
                    // A fresh view resets the camera to the left edge; Draw applies it with
                    // SetView every Playing frame.
                    view = new View(new Vector2f(600, 400), (Vector2f)window.Size);
                    m_currentGameState = GameState.Playing;
                }
            }
            if (m_currentGameState == GameState.Playing)
            {
                foreach (GameObject obj in gameObjects)
                {
                    obj.Update(deltaTime);
                }
                UpdateView();
                // Stepped after the objects update, so forces or velocities they set this frame
                // take effect in this step.
                world.Step(timeStep, velocityIterations, positionIterations);
                if (InputManager.Instance.GetKeyPressed(Keyboard.Key.Escape))
                {
                    m_currentGameState = GameState.Pause;
                }
                // The controls frame stays until Space is pressed, then it is destroyed and no
                // longer drawn.
                if(controls.display == true)
                {
                    if (InputManager.Instance.GetKeyPressed(Keyboard.Key.Space))
                    {
                        controls.DestroyControlsFrame();
                        controls.display = false;
                    }
                }
            }
            // Runs in every state, so the music keys work on menus too.
            HandleAudio();
        }

        private void HandleEvents()
        {
            window.DispatchEvents();
        }

        private void UpdateView()
        {
            // The map is drawn at double scale, so its pixel width is 2 * mapWidth; with mapWidth
            // 3200 the centre stops at 5800, putting the view's right edge at 6400. At 600 or less
            // the centre is left unchanged, so the view never shows left of 0, and the height
            // stays fixed at 400.
            if(player.animatedSprite.Position.X > 2 * map.mapWidth - 600)
            {
                view.Center = new Vector2f(2 * map.mapWidth - 600, 400);
            }
            else if(player.animatedSprite.Position.X > 600)
            {
                view.Center = new Vector2f(player.animatedSprite.Position.X, 400);
            }
        }

        private static void HandleAudio()
        {
            // The status check keeps Num1 from restarting a track that is already playing.
            if (InputManager.Instance.GetKeyPressed(Keyboard.Key.Num1) && AssetManager.Music["music"].Status != SoundStatus.Playing)
            {
                AssetManager.Music["music"].Play();
                AssetManager.Music["music"].Loop = true;
            }
            if (InputManager.Instance.GetKeyPressed(Keyboard.Key.Num2))
                AssetManager.Music["music"].Pause();
            // Checked each frame, so the music stays paused for as long as the finished screen is
            // shown.
            if(m_currentGameState == GameState.Finished)
                AssetManager.Music["music"].Pause();
        }
    }
}
