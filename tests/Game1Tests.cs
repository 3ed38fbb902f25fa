/*
 * Tests for Game1, each one run through Play.OnGameThread so every game in the run shares the
 * single thread its graphics belong to. A new Play starts a real game and draws two frames. Frames
 * then advances it with the given keys held, Get and Set reach Game1's private fields by name, and
 * Pixel reads the last drawn frame. Most tests put the ball or flags into a chosen state, run one
 * frame, and check the new position, direction, hit counts, sounds or pixels.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace XNA_First_Game.Tests
{
    public class Game1Tests
    {
        /// <summary>
        /// Colours the tests look for with Pixel: a fresh block, a damaged block and the paddle,
        /// plus the win and lose screens checked at the window's centre (400, 300).
        /// </summary>
        static readonly Color Block = new Color(0, 170, 0), Damaged = new Color(0, 80, 0), Paddle = new Color(220, 0, 0),
            YouWin = new Color(255, 215, 0), YouLose = new Color(60, 60, 60);

        [Fact]
        public void StartLaysOutTheBlocksPaddleAndBallAndPlaysTheMusic() => Play.OnGameThread(() =>
        {
            var play = new Play();

            Assert.Equal(70, play.Blocks.Count(b => b.active));
            // The 70 blocks form 14 columns and 5 rows, 50 px apart across and 20 px apart down
            // from (50, 50). For example, i = 15 gives column 1 and row 1, so (100, 70).
            Assert.Equal(Enumerable.Range(0, 70).Select(i => new Vector2(50 + i % 14 * 50, 50 + i / 14 * 20)), play.Blocks.Select(b => b.blockPos));
            Assert.Equal(new Vector2(350, 550), play.Get<Vector2>("rectangleRedPos"));
            Assert.Equal(new Vector2(390, 530), play.Get<Vector2>("ballPos"));
            Assert.Equal(SoundState.Playing, play.Get<SoundEffectInstance>("background").State);

            // The sample points are the bare background, inside block 0 at (50, 50), inside the
            // paddle at (350, 550) and inside the ball at (390, 530).
            Assert.Equal(Color.CornflowerBlue, play.Pixel(400, 300));
            Assert.Equal(Block, play.Pixel(55, 55));
            Assert.Equal(Paddle, play.Pixel(355, 565));
            Assert.Equal(Color.White, play.Pixel(395, 535));
        });

        [Fact]
        public void SpaceLaunchesTheBallUpAndLeftOnce() => Play.OnGameThread(() =>
        {
            var play = new Play();
            // Frames with no key leave the ball where it starts.
            play.Frames(3);
            Assert.Equal(new Vector2(390, 530), play.Get<Vector2>("ballPos"));

            play.Frames(1, Keys.Space);
            // After launch the ball moves 4 px on both axes each frame, up and to the left: 390
            // becomes 386 and 530 becomes 526.
            Assert.Equal(new Vector2(386, 526), play.Get<Vector2>("ballPos"));
            play.Frames(1);
            Assert.Equal(new Vector2(382, 522), play.Get<Vector2>("ballPos"));

            play.Set("movingUp", false);
            // A second Space does not relaunch the ball. With movingUp cleared, it keeps falling
            // and moves left from (382, 522) to (378, 526).
            play.Frames(1, Keys.Space);
            Assert.False(play.Get<bool>("movingUp"));
            Assert.True(play.Get<bool>("movingLeft"));
            Assert.Equal(new Vector2(378, 526), play.Get<Vector2>("ballPos"));
        });

        [Fact]
        public void ArrowsMoveThePaddleAfterLaunchWithinTheWindowUntilTheGameIsOver() => Play.OnGameThread(() =>
        {
            var play = new Play();
            float PaddleX() => play.Get<Vector2>("rectangleRedPos").X;

            play.Frames(1, Keys.Right);
            // Before launch the arrow keys do nothing.
            Assert.Equal(350, PaddleX());

            play.Frames(1, Keys.Space);
            play.Frames(2, Keys.Right);
            // The paddle moves 4 px a frame, so two Right frames take it from 350 to 358.
            Assert.Equal(358, PaddleX());
            play.Frames(1, Keys.Left);
            Assert.Equal(354, PaddleX());

            play.Set("rectangleRedPos", new Vector2(700, 550));
            play.Frames(2, Keys.Right);
            // Two Right frames from 700 end at 704, not 708: the first 4 px step is taken and the
            // second is refused.
            Assert.Equal(704, PaddleX());
            play.Set("rectangleRedPos", new Vector2(0, 550));
            play.Frames(2, Keys.Left);
            // Likewise from 0, Left stops one step past the edge, at -4.
            Assert.Equal(-4, PaddleX());

            play.Set("gameOver", true);
            play.Frames(1, Keys.Right);
            // Once gameOver is set, the arrows no longer move the paddle.
            Assert.Equal(-4, PaddleX());
        });

        [Fact]
        public void TheBallTurnsAtTheWallsAndOffThePaddle() => Play.OnGameThread(() =>
        {
            // Launched leaves the ball moving up and left from (386, 526).
            var play = Play.Launched();

            play.Set("ballPos", new Vector2(0, 300));
            play.Frames(1);
            Assert.False(play.Get<bool>("movingLeft"));
            // At the left wall movingLeft is cleared and the ball moves right at once, to x = 4,
            // while still rising.
            Assert.Equal(new Vector2(4, 296), play.Get<Vector2>("ballPos"));

            play.Set("ballPos", new Vector2(300, 0));
            play.Frames(1);
            Assert.False(play.Get<bool>("movingUp"));
            // At the top the ball turns down and moves to y = 4.
            Assert.Equal(new Vector2(304, 4), play.Get<Vector2>("ballPos"));

            play.Set("ballPos", new Vector2(780, 300));
            play.Frames(1);
            Assert.True(play.Get<bool>("movingLeft"));
            // At x = 780 the ball turns back left.
            Assert.Equal(new Vector2(776, 304), play.Get<Vector2>("ballPos"));

            play.Set("ballPos", new Vector2(390, 526));
            play.Frames(1);
            Assert.True(play.Get<bool>("movingUp"));
            play.Frames(1);
            // The frame that turns the ball still moves it down, to (386, 530). The next frame
            // moves it up, so y nets zero over the two frames while x falls by 8.
            Assert.Equal(new Vector2(382, 526), play.Get<Vector2>("ballPos"));

            // a ball over the paddle's left end turns up; one already below the paddle's top falls on
            play.Set("ballPos", new Vector2(338, 526));
            play.Set("movingUp", false);
            play.Frames(1);
            Assert.True(play.Get<bool>("movingUp"));
            // y = 552 is 2 px below the paddle's top at y = 550.
            play.Set("ballPos", new Vector2(394, 552));
            play.Set("movingUp", false);
            play.Frames(1);
            Assert.False(play.Get<bool>("movingUp"));
        });

        [Fact]
        public void ABlockIsDamagedByTheFirstHitAndClearedByTheSecond() => Play.OnGameThread(() =>
        {
            var play = Play.Launched();
            // Column 4 and row 4 place the left block at (250, 130) and the right block at (300,
            // 130).
            var left = play.Blocks.Single(b => b.row == 4 && b.column == 4);
            var right = play.Blocks.Single(b => b.row == 4 && b.column == 5);

            // the ball rises to the bottom edge of both blocks, at the corner of the left one
            play.Set("ballPos", new Vector2(304, 154));
            play.Frames(1);
            // The first hit swaps in the shared damagedBlock texture and raises hits to 1, but the
            // block stays active. The right block is not hit in the same frame, even though the
            // ball touches it too.
            Assert.Same(play.Get<Texture2D>("damagedBlock"), left.block);
            Assert.Equal(1, left.hits);
            Assert.True(left.active);
            Assert.Equal(0, right.hits);
            Assert.False(play.Get<bool>("movingUp"));
            // (255, 135) lies inside the left block, so it shows the damaged colour.
            Assert.Equal(Damaged, play.Pixel(255, 135));

            play.Set("ballPos", new Vector2(304, 154));
            play.Set("movingUp", true);
            play.Frames(1);
            // The second hit deactivates the block, which then no longer turns up in the count or
            // in the drawn frame.
            Assert.False(left.active);
            Assert.Equal(0, right.hits);
            Assert.False(play.Get<bool>("movingUp"));
            Assert.Equal(69, play.Blocks.Count(b => b.active));
            Assert.Equal(Color.CornflowerBlue, play.Pixel(255, 135));

            // falling 2 px onto the last block, over its right end, the ball turns up and rises clear
            var last = play.Blocks.Single(b => b.row == 0 && b.column == 13);
            play.Set("ballPos", new Vector2(736, 28));
            play.Set("movingLeft", false);
            play.Frames(1);
            Assert.Equal(1, last.hits);
            Assert.True(play.Get<bool>("movingUp"));
            play.Frames(1);
            // Because the ball rose clear, the next frame does not hit the block again.
            Assert.Equal(1, last.hits);

            // 3 px into a block's left side, then its right side, the ball turns back each time
            play.Set("ballPos", new Vector2(29, 46));
            play.Set("movingUp", false);
            play.Frames(1);
            // Block 0 sits at (50, 50). The ball, moving right, reaches it from the left and turns
            // left.
            Assert.Equal(1, play.Blocks[0].hits);
            Assert.True(play.Get<bool>("movingLeft"));
            play.Set("ballPos", new Vector2(751, 46));
            play.Frames(1);
            // The last block already had one hit, so this hit from its right side clears it.
            Assert.False(last.active);
            Assert.False(play.Get<bool>("movingLeft"));
        });

        [Fact]
        public void ClearingEveryBlockWinsThenPlaysTheEndSoundThenShowsYouWin() => Play.OnGameThread(() =>
        {
            var play = Play.Launched();
            play.Blocks.ForEach(b => b.active = false);

            play.Frames(1);
            Assert.True(play.Get<bool>("gameOver"));
            Assert.False(play.Get<bool>("playerFail"));
            Assert.Equal(SoundState.Playing, play.Get<SoundEffectInstance>("playSound").State);
            // The frame that ends the game starts the end sound but still draws the playing field.
            Assert.Equal(Color.CornflowerBlue, play.Pixel(400, 300));

            play.Frames(1);
            Assert.Equal(SoundState.Paused, play.Get<SoundEffectInstance>("background").State);
            // The win screen and the paused music come one frame later.
            Assert.Equal(YouWin, play.Pixel(400, 300));
        });

        [Fact]
        public void AFallingBallAtTheBottomLosesUnlessTheLastBlockIsGone() => Play.OnGameThread(() =>
        {
            var play = Play.Launched();
            play.Set("ballPos", new Vector2(100, 580));
            play.Set("movingUp", false);

            play.Frames(1, Keys.Right);
            Assert.True(play.Get<bool>("gameOver"));
            Assert.True(play.Get<bool>("playerFail"));
            // In the frame the game is lost, the ball does not move and the held Right key does
            // not move the paddle.
            Assert.Equal(new Vector2(100, 580), play.Get<Vector2>("ballPos"));
            Assert.Equal(350, play.Get<Vector2>("rectangleRedPos").X);
            Assert.Equal(SoundState.Playing, play.Get<SoundEffectInstance>("playSound").State);

            play.Frames(1);
            Assert.Equal(new Vector2(100, 580), play.Get<Vector2>("ballPos"));
            Assert.Equal(SoundState.Paused, play.Get<SoundEffectInstance>("background").State);
            Assert.Equal(YouLose, play.Pixel(400, 300));

            var won = Play.Launched();
            won.Set("ballPos", new Vector2(100, 580));
            won.Set("movingUp", false);
            won.Blocks.ForEach(b => b.active = false);
            won.Frames(1);
            // When the last block is gone in the same frame, the falling ball wins instead of
            // losing.
            Assert.True(won.Get<bool>("gameOver"));
            Assert.False(won.Get<bool>("playerFail"));
        });

        [Fact]
        public void StoppedMusicIsStartedAgain() => Play.OnGameThread(() =>
        {
            var play = new Play();
            var music = play.Get<SoundEffectInstance>("background");
            music.Stop();

            play.Frames(1);
            // A single frame is enough to restart stopped music.
            Assert.Equal(SoundState.Playing, music.State);
        });

        [Fact]
        public void EscapeOrBackEndsTheGameAndUnloadingDisposesTheClearedBlocksTextures() => Play.OnGameThread(() =>
        {
            var play = Play.Launched();
            var cleared = play.Blocks[0];
            // This block is given the shared damaged texture and then cleared, so unloading has a
            // texture to dispose.
            cleared.block = play.Get<Texture2D>("damagedBlock");
            cleared.active = false;

            play.Frames(1, Keys.Escape);
            Assert.True(play.Exiting);

            var padded = Play.Launched();
            Play.GamePadBack(true);
            padded.Frames(1);
            // The virtual pad is static and shared by every game in the run, so Back is released
            // before any later frame.
            Play.GamePadBack(false);
            Assert.True(padded.Exiting);

            // Program's Run ends its loop on the exit already asked for, then unloads.
            play.Game.Run();
            Assert.True(cleared.block.IsDisposed);
            // Only the cleared block's texture is disposed, while the active block 1 keeps its
            // texture.
            Assert.False(play.Blocks[1].block.IsDisposed);
        });

        [Fact]
        public void IsOver5IsTrueOnlyAboveFive()
        {
            Assert.True(6.isOver5());
            // The boundary is exclusive: 5 gives false and 6 gives true.
            Assert.False(5.isOver5());
        }
    }
}
