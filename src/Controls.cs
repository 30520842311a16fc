/*
 * Builds and draws a fixed help panel of key bindings: black text lines laid over a white
 * rectangle. The constructor creates every shape and text once through Initialize, Draw renders
 * them in a fixed order, and DestroyControlsFrame drops the references. All text uses
 * AssetManager.Fonts["AGENCYR"], so that entry must exist before a Controls is constructed.
 */
using SFML.Graphics;

namespace QuateRo
{
    internal class Controls
    {
        private RectangleShape controlsFrame;
        private Text headline;
        private Text jump;
        private Text left;
        private Text right;
        private Text pause;
        private Text continueText;
        private Text startMusic;
        private Text stopMusic;
        /// <summary>
        /// Starts true in Initialize, and nothing in this class changes it.
        /// </summary>
        public bool display { get; set; }

        /// <summary>
        /// The frame is drawn first so that the text lines paint on top of the white rectangle.
        /// </summary>
        public void Draw(RenderWindow window)
        {
            window.Draw(controlsFrame);
            window.Draw(headline);
            window.Draw(jump);
            window.Draw(left);
            window.Draw(right);
            window.Draw(pause);
            window.Draw(startMusic);
            window.Draw(stopMusic);
            window.Draw(continueText);
        }

        private void Initialize()
        {
            display = true;

            controlsFrame = new RectangleShape();
            // A 900x500 frame at (150,150) spans x 150 to 1050 and y 150 to 650, so every text
            // line, down to the prompt at y 600, falls inside it.
            controlsFrame.Size = new SFML.System.Vector2f(900, 500);
            controlsFrame.Position = new SFML.System.Vector2f(150, 150);
            controlsFrame.FillColor = Color.White;

            headline = new Text("Controls:", AssetManager.Fonts["AGENCYR"], 50);
            headline.Position = new SFML.System.Vector2f(170, 170);
            headline.FillColor = Color.Black;

            // The rows step 50 px down, from y 260 to 510, and spaces inside each string line up
            // the key column.
            jump = new Text("jump                      W, Space", AssetManager.Fonts["AGENCYR"], 30);
            jump.Position = new SFML.System.Vector2f(170, 260);
            jump.FillColor = Color.Black;

            left = new Text("left                        A", AssetManager.Fonts["AGENCYR"], 30);
            left.Position = new SFML.System.Vector2f(170, 310);
            left.FillColor = Color.Black;

            right = new Text("right                      D", AssetManager.Fonts["AGENCYR"], 30);
            right.Position = new SFML.System.Vector2f(170, 360);
            right.FillColor = Color.Black;

            pause = new Text("pause                    ESC", AssetManager.Fonts["AGENCYR"], 30);
            pause.Position = new SFML.System.Vector2f(170, 410);
            pause.FillColor = Color.Black;

            startMusic = new Text("start music           num1", AssetManager.Fonts["AGENCYR"], 30);
            startMusic.Position = new SFML.System.Vector2f(170, 460);
            startMusic.FillColor = Color.Black;

            stopMusic = new Text("stop music            num2", AssetManager.Fonts["AGENCYR"], 30);
            stopMusic.Position = new SFML.System.Vector2f(170, 510);
            stopMusic.FillColor = Color.Black;

            // All lines share x 170, so the leading spaces push this prompt toward the frame's
            // right side.
            continueText = new Text("                                                                                                     press space to continue ...", AssetManager.Fonts["AGENCYR"], 30);
            continueText.Position = new SFML.System.Vector2f(170, 600);
            continueText.FillColor = Color.Black;
        }
        public Controls()
        {
            Initialize();
        }

        public void DestroyControlsFrame()
        {
            // Nothing in this class rebuilds these after clearing, since Initialize runs only from
            // the constructor.
            controlsFrame = null;
            headline = null;
            jump = null;
            left = null;
            right = null;
            pause = null;
            continueText = null;
        }
    }
}
