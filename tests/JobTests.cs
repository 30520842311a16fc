/*
 * Drives the game through its screens and movements as a player would, using the frame stepping
 * and key sending that Play provides, and checks the state, physics body, sprite row, camera and
 * sounds that result. Each test begins where Play's Dispose leaves the shared game: on the main
 * menu, with no key held, the music paused and the rope straight. Positions are read in pixels
 * from the body. Most tests first call StartPlaying, so the climber rests on ground before any key
 * goes in.
 */
using SFML.Audio;
using SFML.System;
using SFML.Window;
using Xunit;

namespace QuateRo.Tests
{
    /// <summary>
    /// One test for each job in JOBS.md, played by keys. Job 13, the window's close button, needs
    /// a window manager to send the request and is checked by hand.
    /// </summary>
    public class JobTests : Play
    {
        [Fact]
        public void Start_opens_the_window_on_the_main_menu_with_play_selected()
        {
            // One drawn frame comes before any key, since buttons answer only once their screen
            // has been drawn.
            Frames(1);
            Assert.True(Window.IsOpen);
            Assert.Equal((1200u, 800u), (Window.Size.X, Window.Size.Y));
            Assert.Equal(GameState.MainMenu, Game.m_currentGameState);
            Assert.True(Button("playButton")._isSelected);
            Assert.False(Button("exitButton")._isSelected);
        }

        [Fact]
        public void Main_menu_moves_the_selection_and_starts_or_closes()
        {
            Frames(1);
            Press(Keyboard.Key.Down);
            Assert.False(Button("playButton")._isSelected);
            Assert.True(Button("exitButton")._isSelected);
            Frames(1);
            Press(Keyboard.Key.Up);
            Assert.True(Button("playButton")._isSelected);
            // ExitClosesWindow tries EXIT against a spare window, and its final Up puts the
            // selection back on PLAY, as the next line checks.
            Assert.True(ExitClosesWindow());
            Assert.True(Button("playButton")._isSelected);
            Frames(1);
            Tap(Keyboard.Key.Enter);
            Assert.Equal(GameState.Playing, Game.m_currentGameState);
        }

        [Fact]
        public void Space_hides_the_controls_panel_for_good()
        {
            var controls = Get<Controls>(Game, "controls");
            StartPlaying(100);
            Assert.True(controls.display);
            Tap(Keyboard.Key.Space);
            // Sixty more frames after the tap show that the panel stays hidden once Space is let
            // go.
            Frames(60);
            Assert.False(controls.display);
        }

        [Fact]
        public void Run_moves_at_move_speed_and_stops_on_release()
        {
            StartPlaying(200);
            Press(Keyboard.Key.D);
            // Each frame steps physics by 1/60 s, so thirty frames must take half a second.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            Frames(30);
            Assert.True(clock.Elapsed.TotalSeconds > 0.45);
            Assert.InRange(Body.GetLinearVelocity().X, 1.9f, 2.1f);
            // The climber was dropped at x 200, so passing 220 shows the body really moved and did
            // not just gain speed.
            Assert.True(Pixels.X > 220);
            Assert.Equal((int)AnimationType.RunRight, SpriteRow);
            Release(Keyboard.Key.D);
            // Two frames after release are enough for the speed to reach exactly zero and for the
            // idle row facing the last direction to show.
            Frames(2);
            Assert.Equal(0, Body.GetLinearVelocity().X);
            Assert.Equal((int)AnimationType.IdleRight, SpriteRow);
            Press(Keyboard.Key.A);
            Frames(30);
            Assert.InRange(Body.GetLinearVelocity().X, -2.1f, -1.9f);
            Assert.Equal((int)AnimationType.RunLeft, SpriteRow);
            Release(Keyboard.Key.A);
            Frames(2);
            Assert.Equal(0, Body.GetLinearVelocity().X);
            Assert.Equal((int)AnimationType.IdleLeft, SpriteRow);
        }

        [Fact]
        public void Jump_leaves_the_ground_and_jumps_once_more_in_the_air()
        {
            StartPlaying(200);
            // W is held for ten frames from the ground, so the release comes in the air.
            Tap(Keyboard.Key.W, 10);
            Frames(1);
            Assert.True(Body.GetLinearVelocity().Y < 0);
            Frames(40);
            Assert.True(Pixels.Y < 530);
            // This second press in the air is the double jump, and it sets the vertical speed to
            // about -7.
            Press(Keyboard.Key.W);
            Frames(1);
            Assert.Equal(-7, Body.GetLinearVelocity().Y, 0.2f);
            Release(Keyboard.Key.W);
            // 150 frames give the climber time to fall back and settle on the ground it started
            // from.
            Frames(150);
            Assert.Equal(616, Pixels.Y, 1.0);
        }

        [Fact]
        public void Ice_speeds_up_by_force_and_slides_after_release()
        {
            // x 800 lies on the ice rectangle, which spans x 640 to 1216 in the map.
            StartPlaying(800);
            Press(Keyboard.Key.D);
            Frames(1);
            // After one frame the speed is only a small part of the run speed, so on ice it builds
            // up rather than jumping straight to the run value.
            Assert.InRange(Body.GetLinearVelocity().X, 0.01f, 0.5f);
            Frames(60);
            Assert.InRange(Body.GetLinearVelocity().X, 1.9f, 2.3f);
            Release(Keyboard.Key.D);
            Frames(10);
            // Ten frames after release it still moves faster than 1.5, where on plain ground it
            // stopped within two frames.
            Assert.True(Body.GetLinearVelocity().X > 1.5f);
        }

        [Fact]
        public void Rope_holds_the_climber_swings_and_lets_go_on_a_jump()
        {
            StartPlaying(1880);
            Release(Keyboard.Key.W);
            // The rope hangs from (2000, 340), and two frames after being placed here the climber
            // sits at x 1998, held by the handle.
            PlaceAt(2000, 530);
            Frames(2);
            Assert.Equal(1998, Pixels.X, 1.0);
            Press(Keyboard.Key.D);
            Frames(150);
            // Holding D for 150 frames swings the rope's rotation below -50 and carries the
            // climber right and up with it.
            Assert.True(Rope.rotation < -50);
            Assert.True(Pixels.X > 2100);
            Assert.True(Pixels.Y < 500);
            // The height is saved before the jump, to show the jump lifts the climber more than 20
            // pixels within ten frames.
            float y = Pixels.Y;
            Tap(Keyboard.Key.W);
            Frames(10);
            Assert.True(Pixels.Y < y - 20);
            Release(Keyboard.Key.D);
        }

        [Fact]
        public void Spikes_send_the_climber_back_to_the_respawn_point_left_of_it()
        {
            StartPlaying(1300);
            // The rope is tilted so the test can see that respawning sets it back to 0.
            Rope.rotation = -40;
            PlaceAt(1390, 650);
            // Frames are stepped until the climber is back left of 1300, at most 60 of them, so a
            // missed respawn fails the checks instead of looping forever.
            for (int i = 0; i < 60 && Pixels.X > 1300; i++)
                Frames(1);
            // Of the respawn points 1856 and 1248, only 1248 lies left of x 1390, so that point is
            // taken.
            Assert.Equal(1248, Pixels.X, 1.0);
            Assert.Equal(544, Pixels.Y, 1.0);
            Assert.Equal(0, Body.GetLinearVelocity().X);
            Assert.Equal(SoundStatus.Playing, AssetManager.Sounds["death"].Status);
            // The camera moves to the respawn point's x at once.
            Assert.Equal(1248, Game.view.Center.X);
            Assert.Equal(0, Rope.rotation);
        }

        [Fact]
        public void Camera_follows_the_climber_inside_the_level()
        {
            StartPlaying(1000);
            // At x 1000 the view center sits on the climber, with y fixed at 400.
            Assert.Equal(new Vector2f(1000, 400), Game.view.Center);
            StartPlaying(2900);
            // At x 2900 the center stops at 2600 instead of following the climber.
            Assert.Equal(new Vector2f(2600, 400), Game.view.Center);
        }

        [Fact]
        public void Finish_shows_the_finished_screen_and_enter_plays_again()
        {
            StartPlaying(3000);
            // Music is started first so the finish can be seen to pause it.
            Tap(Keyboard.Key.Num1);
            Press(Keyboard.Key.D);
            // The climber walks right into the finish rectangle at x 3072, and the loop stops as
            // soon as the screen changes, after at most 120 frames.
            for (int i = 0; i < 120 && Game.m_currentGameState == GameState.Playing; i++)
                Frames(1);
            Release(Keyboard.Key.D);
            Assert.Equal(GameState.Finished, Game.m_currentGameState);
            Assert.Equal(SoundStatus.Playing, AssetManager.Sounds["win"].Status);
            Assert.Equal(SoundStatus.Paused, AssetManager.Music["music"].Status);
            // The view is moved away so the next checks show that playing again sets the camera
            // back to (600, 400).
            Game.view.Center = new Vector2f(2000, 400);
            Tap(Keyboard.Key.Enter, 2);
            Assert.Equal(GameState.Playing, Game.m_currentGameState);
            // Playing again restarts the climber near (30, 550).
            Assert.Equal(30, Pixels.X, 2.0);
            Assert.Equal(550, Pixels.Y, 1.0);
            Assert.Equal(new Vector2f(600, 400), Game.view.Center);

            // Enter left the finished screen, so it is set again to check that its EXIT closes the
            // window.
            Game.m_currentGameState = GameState.Finished;
            Assert.True(ExitClosesWindow());
        }

        [Fact]
        public void Pause_resumes_on_enter_and_exit_closes()
        {
            StartPlaying(200);
            // Escape moves from play to the pause screen, where Enter picks RESUME.
            Tap(Keyboard.Key.Escape);
            Assert.Equal(GameState.Pause, Game.m_currentGameState);
            Tap(Keyboard.Key.Enter);
            Assert.Equal(GameState.Playing, Game.m_currentGameState);

            // The game is paused again to check the pause screen's EXIT.
            Tap(Keyboard.Key.Escape);
            Assert.True(ExitClosesWindow());
        }

        [Fact]
        public void Music_starts_on_1_and_pauses_on_2()
        {
            // Keys 1 and 2 work from the main menu, without calling StartPlaying.
            Tap(Keyboard.Key.Num1);
            Assert.Equal(SoundStatus.Playing, AssetManager.Music["music"].Status);
            Assert.True(AssetManager.Music["music"].Loop);
            Tap(Keyboard.Key.Num2);
            Assert.Equal(SoundStatus.Paused, AssetManager.Music["music"].Status);
        }
    }
}
