using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace XNA_First_Game
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        List<TextureObject> blockList = new List<TextureObject>();

        Texture2D rectangleRed, ball, youWin, youLose, genericBlock, damagedBlock;
        Vector2 rectangleRedPos, ballPos, youWinPos, youLosePos;

        bool soundPlayed;
        bool firstRun = true;

        SoundEffect blockSound, sound1, sound2, backGroundMusic, endGameSound;
        SoundEffectInstance background, playSound;

        SpriteFont Font1;
        int rows, padding, columns, totalBlocks;
        bool movingUp, movingLeft, gameOver, playerFail;

        string actives;


        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            graphics.PreferredBackBufferWidth = 800;
            graphics.PreferredBackBufferHeight = 600;

            IsMouseVisible = true;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.

        /// 
        /// </summary>
        protected override void Initialize()
        {

            // The block texture is loaded here rather than in LoadContent because its width is
            // needed to size the grid before LoadContent runs.
            genericBlock = this.Content.Load<Texture2D>("Objects/GreenRectangleWithBevel");
            rows = 5;
            padding = 100;
            //this represents the amount of columns needed to fill up the game window's width
            columns = (graphics.GraphicsDevice.Viewport.Width - padding) / genericBlock.Width;
            //total number of blocks in the play field.
            totalBlocks = rows * columns;
            
            //Initialize the list with the proper amount of blocks - using nested loops plus created a class
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    TextureObject block = new TextureObject();
                    block.active = true;
                    block.block = genericBlock;
                    block.row = r;
                    block.column = c;
                    block.hits = 0;
                    blockList.Add(block);
                }
            }

            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // This function assignes texture and sound to its corsponding vairables.
            // It comes after the initialize function.

            spriteBatch = new SpriteBatch(GraphicsDevice);
            rectangleRed = Content.Load<Texture2D>("Objects/RedRectangleWithBevel");
            ball = Content.Load<Texture2D>("Objects/LargeGenericBall");
            youLose = Content.Load<Texture2D>("Objects/YouLose");
            youWin = Content.Load<Texture2D>("Objects/YouWin");
            damagedBlock = Content.Load<Texture2D>("Objects/GreenRectangleWithDamage");

            Font1 = Content.Load<SpriteFont>("Fonts/Arial");

            blockSound = Content.Load<SoundEffect>("Sounds/WAV/BlockSound");
            sound1 = Content.Load<SoundEffect>("Sounds/WAV/AltBlockSound1");
            sound2 = Content.Load<SoundEffect>("Sounds/WAV/AltBlockSound2");
            endGameSound = Content.Load<SoundEffect>("Sounds/WAV/EndGameSound");
            backGroundMusic = Content.Load<SoundEffect>("Sounds/WAV/Music/8bitDetective");

            // this will create the space for the sound effect to play - this will allow me manipulate the sound i.e. volume, pause, play)
            //background variable is for the background music - this will allow a longer sound, which continues to play throughout the entire game

            background = backGroundMusic.CreateInstance();
            playSound = endGameSound.CreateInstance();

            //controls the volume of the sound - must be between 0 - 1.;
            background.Volume = 0.2f;
            background.Play();

            // The paddle starts centred horizontally, 50 pixels above the bottom, and the ball
            // sits centred on top of it.
            rectangleRedPos = new Vector2(graphics.GraphicsDevice.Viewport.Width /2 - rectangleRed.Width/2, graphics.GraphicsDevice.Viewport.Height -50);

            ballPos = new Vector2(rectangleRedPos.X + rectangleRed.Width/2 - ball.Width/2, rectangleRedPos.Y - ball.Height);

            int index = 0;

            foreach(var item in blockList)
            {
                // firstRun is still true when LoadContent runs, so every block gets a position
                // laid out from a 50-pixel top-left margin by row and column.
                if (item.active && firstRun)
                {
                    item.blockPos = new Vector2(50 + (item.column * genericBlock.Width), 50 + item.row * genericBlock.Height);
                    index += 1;
                }
            }

            youLosePos = new Vector2(graphics.GraphicsDevice.Viewport.Width / 2 - youLose.Width / 2, graphics.GraphicsDevice.Viewport.Height / 2 - youLose.Height/2);

            youWinPos = new Vector2(graphics.GraphicsDevice.Viewport.Width / 2 - youWin.Width / 2, graphics.GraphicsDevice.Viewport.Height / 2 - youWin.Height / 2);


        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// game-specific content.
        /// </summary>
        protected override void UnloadContent()
        {
            //disposes of the textures of the blocks that were cleared.
            foreach(var item in blockList)
            {
                // Cleared blocks may still hold damagedBlock, which all damaged blocks share as
                // the same texture.
                if (item.active == false)
                {
                    item.block.Dispose();
                }
            
            
            }

        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // This function is the game control center - It runs continously until the gmae is exited
            // it it the center of the game.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                this.Exit();
            }

            if(Keyboard.GetState(PlayerIndex.One).IsKeyDown(Keys.Escape))
            {
                this.Exit();
            }

            //bounce the ball off the walls
            if (ballPos.X <= 0 && movingLeft)
            { movingLeft = false; }

            if (ballPos.Y <= 0 && movingUp)
            {movingUp = false;}

            if (ballPos.X >= graphics.GraphicsDevice.Viewport.Width - ball.Width && !movingLeft)
            { movingLeft = true; }

            // Touching the bottom edge while falling is the only loss condition; the ball is not
            // reset, and gameOver freezes all further paddle and ball movement.
            if (ballPos.Y >= graphics.GraphicsDevice.Viewport.Height - ball.Height && !movingUp)
            { gameOver = true;
                playerFail = true;}

            //launch the ball - the firstrUN VARIABLE DETERMINES WHETHER IT'S THE FIRST TIME THE BUTTON IS PRESSED. WE WANT TO ONLY HAVE 
            //THE THE BALL LAUNCH FIRST TIME
            if (firstRun)
            {
                // Space is read only while firstRun is true, so the ball launches once, always up
                // and to the left; pressing it again later does nothing.
                if(Keyboard.GetState(PlayerIndex.One).IsKeyDown(Keys.Space))
                {
                    movingUp = true;
                    movingLeft = true;

                    firstRun = false;
                 }
            }

            // Checked every frame after the wall tests, so clearing the last block ends the game
            // as a win even if the same frame also flagged a loss; this assignment overrides
            // playerFail set above.
            if (blockList.Count(o=> o.active) == 0)
            {
                 gameOver = true;
                 playerFail = false;}

            //paddle controls
            if(Keyboard.GetState(PlayerIndex.One).IsKeyDown(Keys.Right))
            {
                // The bound is tested before moving 4 pixels, so the paddle can overshoot the
                // right edge by up to 4 pixels; the left test allows the same overshoot below
                // zero.
                if(rectangleRedPos.X <= graphics.GraphicsDevice.Viewport.Width -rectangleRed.Width && !firstRun && !gameOver)
                {
                    rectangleRedPos.X += 4.0f;
                }

            }
            if(Keyboard.GetState(PlayerIndex.One).IsKeyDown(Keys.Left) && rectangleRedPos.X >=0 && !firstRun && !gameOver)
            {
                rectangleRedPos.X -= 4.0f;
            }

        
            //ball movement
            if(movingUp && !gameOver)
            {
                ballPos.Y -= 4.0f;
            }

            else if(!movingUp && !firstRun && !gameOver)
            {
                ballPos.Y += 4.0f;
            }

            if(movingLeft && !gameOver)
            {
                ballPos.X -= 4.0f;
            }

            else if(!movingLeft && !firstRun && !gameOver)
            {
                ballPos.X += 4.0f;   
            }

            if (DetectPaddleCollision())
            {
                movingUp = true;
            }
            
            //detect block collision
            DetectBlockCollision();

            //when song done replay the background music 

            if (background.State.ToString() == "Stopped")
            {
                background.Volume = 0.2f;
                background.Play();
            }

            
            

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            //draw sprites
            GraphicsDevice.Clear(Color.CornflowerBlue);

            // BackToFront with default depth for every sprite draws them all at the same layer
            // depth.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

            spriteBatch.Draw(rectangleRed, rectangleRedPos, Color.White);
            spriteBatch.Draw(ball, ballPos, Color.White);
            
            
            // The end sound plays on the first Draw after gameOver, and the win or lose image is
            // held back one frame until soundPlayed is true; Draw still has to be called for it to
            // appear.
            if (gameOver && !soundPlayed)
            {
                playSound.Volume = 0.4f;
                playSound.Play();
                soundPlayed = true; }

            else if (gameOver && playerFail && soundPlayed)
            {
                // Pausing rather than stopping matters: the replay check in Update only restarts
                // music whose state is Stopped, so a paused track stays silent.
                background.Pause();
                spriteBatch.Draw(youLose, youLosePos, Color.White);
            }

            else if (gameOver && !playerFail && soundPlayed)
            {
                background.Pause();
                spriteBatch.Draw(youWin, youWinPos, Color.White);
                
            }

            
            foreach(var item in blockList)
            {
                if (item.active)
                {
                    spriteBatch.Draw(item.block, item.blockPos, Color.White);
                }
            }
          

            spriteBatch.End();
            
            base.Draw(gameTime);
        }

        public bool DetectPaddleCollision()
        {
            // will the ball hit the paddle
            //the paddle will be a rectangle with a red color.
            if (ballPos.Y >= (rectangleRedPos.Y - ball.Height) && ballPos.Y < rectangleRedPos.Y && ballPos.X + ball.Width >= rectangleRedPos.X && ballPos.X <= (rectangleRedPos.X + rectangleRed.Width) && !movingUp && !firstRun)
            {
                sound1.Play();

                return true;
            }

            return false;

        }

        public void DetectBlockCollision()
        {

            foreach (var item in blockList)
            {
                //move up
                if (item.active && movingUp && !firstRun && ballPos.Y <= item.blockPos.Y + item.block.Height && ballPos.Y + ball.Height > item.blockPos.Y + item.block.Height)
                {
                    if ((ballPos.X >= item.blockPos.X && ballPos.X <= item.blockPos.X + item.block.Width) || (ballPos.X + ball.Width >= item.blockPos.X && ballPos.X + ball.Width <= item.blockPos.X + item.block.Width))
                    {
                        // First hit swaps to the damaged texture and counts it; the second removes
                        // the block. Both send the ball downward, and every hit breaks, so at most
                        // one block is hit per frame.
                        if (item.hits == 0)
                        {
                            sound1.Play();
                            item.block = damagedBlock;
                            movingUp = false;
                            item.hits += 1;
                            break;
                        }

                        else
                        {
                            sound2.Play();
                            movingUp = false;
                            item.active = false;
                            break;
                        }
                    }


                }

                //move down

                if (item.active && !movingUp && !firstRun && ballPos.Y + ball.Height >= item.blockPos.Y && ballPos.Y < item.blockPos.Y)
                {
                    if ((ballPos.X >= item.blockPos.X && ballPos.X <= item.blockPos.X + item.block.Width) || (ballPos.X + ball.Width >= item.blockPos.X && ballPos.X + ball.Width <= item.blockPos.X + item.block.Width))
                    {


                        if (item.hits == 0)
                        {
                            sound1.Play();
                            item.block = damagedBlock;
                            movingUp = true;
                            item.hits += 1;
                            break;
                        }

                        else
                        {
                            sound2.Play();
                            movingUp = true;
                            item.active = false;
                            break;
                        }
                    }
                }




                //Left
                if (item.active && !movingLeft && !firstRun && ballPos.X + ball.Width >= item.blockPos.X && ballPos.X < item.blockPos.X)
                {
                    if ((ballPos.Y >= item.blockPos.Y && ballPos.Y <= item.blockPos.Y + item.block.Height) || (ballPos.Y + ball.Height >= item.blockPos.Y && ballPos.Y + ball.Height <= item.blockPos.Y + item.block.Height))
                    {


                        if (item.hits == 0)
                        {
                            sound1.Play();
                            item.block = damagedBlock;
                            // Side hits turn the ball back from the side it struck and
                            // also set movingUp to false.
                            movingUp = false;
                            movingLeft = true;
                            item.hits += 1;
                            break;
                        }

                        else
                        {
                            sound2.Play();
                            movingUp = false;
                            movingLeft = true;
                            item.active = false;
                            break;
                        }
                    }


                }

                //right

                if (item.active && movingLeft && !firstRun && ballPos.X <= item.blockPos.X + item.block.Width && ballPos.X + ball.Width > item.blockPos.X + item.block.Width)
                {
                    if ((ballPos.Y >= item.blockPos.Y && ballPos.Y <= item.blockPos.Y + item.block.Height) || (ballPos.Y + ball.Height >= item.blockPos.Y && ballPos.Y + ball.Height <= item.blockPos.Y + item.block.Height))
                    {
                        if (item.hits == 0)
                        {
                            sound1.Play();
                            item.block = damagedBlock;
                            movingUp = false;
                            movingLeft = false;
                            item.hits += 1;
                            break;
                        }

                        else
                        {
                            sound2.Play();
                            movingUp = false;
                            movingLeft = false;
                            item.active = false;
                            break;
                        }
                    }
                }
            }
        }
        
    }

    public static class myExtensions
    {
        /// <summary>
        /// Returns true only for values strictly greater than 5; 5 itself gives false.
        /// </summary>
        public static Boolean isOver5(this int myInt)
        {
            {
                if (myInt > 5)
                {
                    return true;
                }
                 return false;
            }
            
        }
    }
}
