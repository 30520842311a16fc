/*
 * Checks the rules behind the jobs. It covers what Map builds from its objects, which point
 * Respawn picks and what it resets, and when the double jump is armed and given back. It also
 * covers how long a rope ignores the climber after a jump, how music key 1 and the finished screen
 * treat the track, and that buttons answer only on the screen last drawn. Private members are
 * reached through Play's reflection helpers.
 */
using SFML.Audio;
using SFML.Graphics;
using SFML.System;
using SFML.Window;
using System.Threading;
using Xunit;

namespace QuateRo.Tests
{
    /// <summary>The rules the jobs rest on.</summary>
    public class RuleTests : Play
    {
        [Fact]
        public void Map_sorts_each_object_type_into_bodies_and_lists()
        {
            // The ice rectangle counts as ground but is kept out of the no-ice list, so the two
            // lists hold six and five rectangles.
            var ice = new IntRect(640, 640, 576, 160);
            Assert.Equal(6, Map.groundRects.Count);
            Assert.Contains(ice, Map.groundRects);
            Assert.Equal(5, Map.NoIceGroundRects.Count);
            Assert.DoesNotContain(ice, Map.NoIceGroundRects);
            Assert.Contains(new IntRect(448, 576, 128, 64), Map.NoIceGroundRects);
            // These are compared as sequences, so the order of the spikes and respawn points
            // matters as well as their values.
            Assert.Equal(new[] { new IntRect(1344, 736, 96, 32), new IntRect(1920, 736, 352, 32) }, Map.spikeRects);
            Assert.Equal(new[] { new Vector2f(1856, 544), new Vector2f(1248, 544) }, Map.respawnPoints);
            Assert.Equal(new IntRect(3072, 544, 96, 96), Map.finishRect);
            Assert.Equal(new Vector2f(2000, 340), Rope.ropeSprite.Position);
            // The left wall is a body: it pushes the climber out to its right.
            StartPlaying(10);
            // The climber ends at x 24 rather than staying at 10.
            Assert.Equal(24, Pixels.X, 1.0);
        }

        [Fact]
        public void Respawn_takes_the_nearest_point_to_the_left_else_the_origin_and_resets_the_ropes()
        {
            // The handle is saved before the rope is tilted and its handle reshaped, to check that
            // Respawn restores both.
            var handle = Rope.ropeHandleCollider;
            Rope.rotation = -40;
            Rope.ropeHandleCollider = new IntRect(0, 0, 4, 20);
            // From x 2400, both 1856 and 1248 lie to the left, and the nearer point, 1856, is
            // chosen.
            PlaceAt(2400, 600);
            Call(Game.player, "Respawn");
            Assert.Equal(new Vector2f(1856, 544), new Vector2f(Pixels.X, Pixels.Y));
            Assert.Equal(new Vector2f(1856, 400), Game.view.Center);
            Assert.Equal(0, Rope.rotation);
            Assert.Equal(handle, Rope.ropeHandleCollider);
            // From x 500 no respawn point lies to the left, so the climber goes to (0, 0) and the
            // camera to (600, 400), half the 1200 by 800 window.
            PlaceAt(500, 600);
            Call(Game.player, "Respawn");
            Assert.Equal(new Vector2f(0, 0), new Vector2f(Pixels.X, Pixels.Y));
            Assert.Equal(new Vector2f(600, 400), Game.view.Center);
        }

        [Fact]
        public void Double_jump_is_armed_by_letting_go_in_the_air_once_and_given_back_by_ground()
        {
            StartPlaying(200);
            Press(Keyboard.Key.W);
            // After 20 frames of held W, one more frame shows the upward speed falling, so holding
            // the key alone gives no second push.
            Frames(20);
            float held = Body.GetLinearVelocity().Y;
            Frames(1);
            Assert.True(Body.GetLinearVelocity().Y > held);
            // Letting go in the air arms the double jump, and the next tap sets the speed to about
            // -7.
            Release(Keyboard.Key.W);
            Frames(1);
            Tap(Keyboard.Key.W);
            Assert.Equal(-7, Body.GetLinearVelocity().Y, 0.2f);
            // A third press in the same flight gives no new push to -7.
            Tap(Keyboard.Key.W);
            Assert.True(Body.GetLinearVelocity().Y > -6.8f);
            // Landing gives the double jump back: a ground jump held ten frames, a release in the
            // air, then a tap in the air reaches -7 again.
            Frames(150);
            Tap(Keyboard.Key.W, 10);
            Frames(40);
            Tap(Keyboard.Key.W);
            Assert.Equal(-7, Body.GetLinearVelocity().Y, 0.2f);
        }

        [Fact]
        public void Rope_does_not_catch_the_climber_again_for_a_while_after_a_jump()
        {
            StartPlaying(1880);
            Release(Keyboard.Key.W);
            PlaceAt(2000, 530);
            Frames(2);
            var handle = Rope.ropeHandleCollider;
            Tap(Keyboard.Key.W);
            Frames(3);
            // Five frames after jumping off, the climber placed inside the handle is not pulled to
            // its left edge.
            PlaceAt(handle.Left + 10, handle.Top + 5);
            Frames(2);
            Assert.Equal(handle.Left + 10, Pixels.X, 1.0);
            // After 20 more frames the same placement snaps x to the handle's left edge.
            Frames(20);
            PlaceAt(handle.Left + 10, handle.Top + 5);
            Frames(2);
            Assert.Equal(handle.Left, Pixels.X, 1.0);
            Tap(Keyboard.Key.W);
        }

        [Fact]
        public void Music_key_1_does_not_restart_a_playing_track_and_the_finished_screen_pauses_it()
        {
            var music = AssetManager.Music["music"];
            Tap(Keyboard.Key.Num1);
            // A real wait lets the playing offset move past 0.1 s.
            Thread.Sleep(300);
            float offset = music.PlayingOffset.AsSeconds();
            Assert.True(offset > 0.1f);
            // A second press of 1 must not restart the track, so the offset can only have grown.
            Tap(Keyboard.Key.Num1);
            Assert.True(music.PlayingOffset.AsSeconds() >= offset);
            // One frame on the finished screen pauses the track, and pressing 1 there does not
            // start it again.
            Game.m_currentGameState = GameState.Finished;
            Frames(1);
            Assert.Equal(SoundStatus.Paused, music.Status);
            Tap(Keyboard.Key.Num1);
            Assert.Equal(SoundStatus.Paused, music.Status);
        }

        [Fact]
        public void Buttons_answer_only_on_the_screen_that_drew_them()
        {
            // Once drawn, the main menu takes Enter, and play begins.
            Frames(1);
            Tap(Keyboard.Key.Enter);
            Assert.Equal(GameState.Playing, Game.m_currentGameState);
            // Five frames of play draw no menu, so Down reaches no menu button: PLAY stays
            // selected, EXIT unselected, and RESUME, never drawn, keeps its selection.
            Frames(5);
            Press(Keyboard.Key.Down);
            Assert.True(Button("playButton")._isSelected);
            Assert.False(Button("exitButton")._isSelected);
            Assert.True(Button("resumeButton")._isSelected);
        }
    }
}
