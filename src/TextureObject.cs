/*
 * Holds one block's texture, position, grid cell, hit count and in-play flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNA_First_Game
{
    class TextureObject
    {
        public Texture2D block { get; set; }

        public Vector2 blockPos { get; set; }

        public int row { get; set; }

        public int column { get; set; }

        /// <summary>
        /// Zero means undamaged; Game1 deactivates the block on the next hit.
        /// </summary>
        public int hits { get; set; }

        public bool active { get; set; } //whether or not it is still in play

        public bool firstRun { get; set; }

    }
}
