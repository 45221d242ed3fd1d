/*
 * Holds one editable level: a grid of block type codes, a spawn point, two gravity directions and
 * a list of coin scores. The grid and the score arrays are public, so the editor can change them
 * in place as well as through the methods here. draw paints that state onto a Graphics surface at
 * a given scale and scroll offset. getJMapString writes the state as text lines, and
 * loadJMapString rebuilds it from them after a reset.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using LevelEditor.Properties;

namespace LevelEditor
{
    public class Level
    {
        #region Block types

        /// <summary>
        /// Codes stored in the blocks grid and used as indexes into images; a cell holding -1 is
        /// empty. Codes 25 to 30 have images but no names here.
        /// </summary>
        public const int    DIRT_GRASS =        0,
                            SPIKES_B =          1,
                            SPIKES_L =          2,
                            SPIKES_T =          3,
                            SPIKES_R =          4,
                            SWITCH_U =          5,
                            SWITCH_R =          6,
                            SWITCH_D =          7,
                            SWITCH_L =          8,
                            ROCK =              9,
                            CHASER =            10,
                            VAPOR_CLOUD =       11,
                            ICE_CUBE =          12,
                            SWITCH_A_U =        13,
                            SWITCH_A_R =        14,
                            SWITCH_A_D =        15,
                            SWITCH_A_L =        16,
                            VINE =              17,
                            CBJ =               18,
                            CBD =               19,
                            CBE =               20,
                            SPIKES_BR =         21,
                            SPIKES_BL =         22,
                            SPIKES_TR =         23,
                            SPIKES_TL =         24;


        #endregion

        #region Input validating members
        /// <summary>
        /// Spawn is in level units, one block being BLOCK_WIDTH of them, so it is clamped to
        /// 0..LEVEL_WIDTH; for example a value of 600 becomes 500 and -5 becomes 0.
        /// </summary>
        public int SpawnX
        {
            get
            {
                return spawnx;
            }
            set
            {
                spawnx = value;

                if (spawnx < 0)
                    spawnx = 0;
                if (spawnx > LEVEL_WIDTH )
                    spawnx = LEVEL_WIDTH ;
            }
        }
        public int SpawnY
        {
            get
            {
                return spawny;
            }
            set
            {
                spawny = value;

                if (spawny < 0)
                    spawny = 0;
                if (spawny > LEVEL_HEIGHT )
                    spawny = LEVEL_HEIGHT ;
            }
        }
        /// <summary>
        /// A value outside 0..3 is ignored and the previous direction is kept, so a bad assignment
        /// never throws.
        /// </summary>
        public int GDirection
        {
            get
            {
                return gDirection;
            }
            set
            {
                if (value >= 0 && value < 4)
                    gDirection = value;
            }
        }
        public int Block_GDirection
        {
            get
            {
                return block_gDirection;
            }
            set
            {
                if (value >= 0 && value < 4)
                    block_gDirection = value;
            }
        }
        #endregion

        #region Level Constants
        public const int LEVEL_WIDTH = 500;
        public const int LEVEL_HEIGHT = 500;
        public const int BLOCK_WIDTH = 10;
        public const int BLOCK_HEIGHT = 10;
        /// <summary>
        /// Both grid sizes come out as 500 / 10 = 50 cells.
        /// </summary>
        public const int BLOCKGRID_WIDTH = LEVEL_WIDTH / BLOCK_WIDTH;
        public const int BLOCKGRID_HEIGHT = LEVEL_HEIGHT / BLOCK_HEIGHT;
        public const int MAX_SCORE = 250;
        #endregion

        #region Images
        Image box, scorei;
        /// <summary>
        /// Indexed by block code 0..30; loadJMapString also uses its length as the upper bound for
        /// accepted codes.
        /// </summary>
        Image[] images = new Image[31];
        #endregion

        public bool drawDragDrop = false;
        Image dragDrop;
        Pen nonep = new Pen(Color.White, 1);

        /// <summary>
        /// Indexed [column, row]; every cell starts as -1, meaning empty.
        /// </summary>
        public int[,] blocks = new int[BLOCKGRID_WIDTH, BLOCKGRID_HEIGHT];
        private int spawnx = 100;
        private int spawny = 100;
        private int gDirection = 0;
        private int block_gDirection = 0;

        #region SCORE VARS
        public int scoreCount = 0;
        /// <summary>
        /// Parallel arrays in which only the first scoreCount entries are live; their capacity caps
        /// the number of coins at MAX_SCORE.
        /// </summary>
        public int[] scoreX = new int[MAX_SCORE];
        public int[] scoreY = new int[MAX_SCORE];
        #endregion

        /// <summary>
        /// Marks every cell empty, then binds each block code to its image, so a code added to the
        /// constants also needs an entry here before it can be drawn.
        /// </summary>
        public Level()
        {
            for (int x = 0; x < BLOCKGRID_WIDTH; x++)
                for (int y = 0; y < BLOCKGRID_HEIGHT; y++)
                    blocks[x, y] = -1;

            images[DIRT_GRASS] = Resources.dirth; 
            images[SPIKES_B] = Resources.spikesB;
            images[SPIKES_L] = Resources.spikesL;
            images[SPIKES_T] = Resources.spikesT;
            images[SPIKES_R] = Resources.spikesR;
            
            images[SWITCH_U] = Resources.switchUp;
            images[SWITCH_R] = Resources.switchRight;
            images[SWITCH_D] = Resources.switchDown;
            images[SWITCH_L] = Resources.switchLeft;
            images[ROCK] = Resources.rock;
            images[CHASER] = Resources.rock;
            images[VAPOR_CLOUD] = Resources.switchLeft;
            images[ICE_CUBE] = Resources.icecube;
            images[SWITCH_A_U] = Resources.switchaUp;
            images[SWITCH_A_R] = Resources.switchaRight;
            images[SWITCH_A_D] = Resources.switchaDown;
            images[SWITCH_A_L] = Resources.switchaLeft;
            images[VINE] = Resources.vine;
            images[CBJ] = Resources.qbox;
            images[CBD] = Resources.qbox;
            images[CBE] = Resources.qbox;

            images[SPIKES_BR] = Resources.spikesBR;
            images[SPIKES_BL] = Resources.spikesBL;
            images[SPIKES_TR] = Resources.spikesTR;
            images[SPIKES_TL] = Resources.spikesTL;

            images[25] = Resources.dark_rock;
            images[26] = Resources.crate;

            images[27] = Resources.switchbUp;
            images[28] = Resources.switchbRight;
            images[29] = Resources.switchbDown;
            images[30] = Resources.switchbLeft;

            dragDrop = Resources.dragdrop;
            scorei = Resources.coin;
            box = Resources.box;
        }

        /// <summary>
        /// Paints in a fixed order of blocks, coins, spawn box and then the drag-drop overlay, so
        /// each later layer covers the earlier ones. The offsets are in screen pixels and are
        /// subtracted after scaling.
        /// </summary>
        public void draw(Graphics g, bool drawGrid, int xoff, int yoff, float scale)
        {
            for (int x = 0; x < BLOCKGRID_WIDTH; x++)
            {
                for (int y = 0; y < BLOCKGRID_HEIGHT; y++)
                {
                    if (blocks[x, y] == -1)
                    {
                        if (drawGrid) g.DrawRectangle(nonep, x * (BLOCK_WIDTH * scale) - xoff, y * (BLOCK_HEIGHT * scale) - yoff, BLOCK_WIDTH * scale, BLOCK_HEIGHT * scale);
                    }
                    else
                    {
                        // For example, cell (2,3) at scale 2 with xoff 10 lands at x = 2*20-10 =
                        // 30 and y = 60, and is 20 pixels square.
                        g.DrawImage(images[blocks[x, y]], x * (BLOCK_WIDTH * scale) - xoff, y * (BLOCK_HEIGHT * scale) - yoff, BLOCK_WIDTH * scale, BLOCK_HEIGHT * scale);
                    }
                }
            }

            // Coin coordinates use units five times finer than level units: at scale 5 one coin
            // unit is one pixel. Each coin is a 30-unit square centred on its point, the same
            // square that removeScore hit-tests.
            for(int i = 0; i < scoreCount; i++)
                g.DrawImage(scorei, scoreX[i] * (scale / 5) - xoff - 15 * (scale / 5), scoreY[i] * (scale / 5) - yoff - 15 * (scale / 5), 30 * (scale / 5), 30 * (scale / 5));

            // The spawn box is anchored at its top-left corner and is 20 level units, or two
            // blocks, wide.
            g.DrawImage(box, SpawnX * scale - xoff, SpawnY * scale - yoff, 20 * scale, 20 * scale);

            if (drawDragDrop) g.DrawImage(dragDrop, 0, 0, 1000, 500);
        }

        /// <summary>
        /// Writes one line per field, in the order spawn, gdir and bgdir, then one line per
        /// non-empty cell scanned column by column, then the live scores. A cell at (3,7) holding
        /// ROCK gives "block 3 7 9".
        /// </summary>
        public string getJMapString()
        {
            string mapString = "";
            // get spawn point
            mapString += "spawn " + spawnx + " " + spawny + "\n";
            // get game gdir/block gdir
            mapString += "gdir " + gDirection + "\n";
            mapString += "bgdir " + block_gDirection + "\n";

            // get all blocks
            for (int x = 0; x < BLOCKGRID_WIDTH; x++)
            {
                for (int y = 0; y < BLOCKGRID_HEIGHT; y++)
                {
                    if (blocks[x, y] != -1)
                    {
                        mapString += "block " + x + " " + y + " " + blocks[x, y] + "\n";
                    }
                }
            }

            // get all scores
            for (int i = 0; i < scoreCount; i++)
            {
                mapString += "score " + scoreX[i] + " " + scoreY[i] + "\n";
            }

            return mapString;
        }

        /// <summary>
        /// Counterpart of getJMapString: resets the level, then applies each line of that form,
        /// spawn and gravity through the input validating members and scores through addScore. A
        /// line of any other form, or a block outside the grid or with no image, is skipped.
        /// </summary>
        public void loadJMapString(string mapString)
        {
            reset();
            foreach (string line in mapString.Split('\n'))
            {
                // Trim drops a trailing carriage return, so text with Windows line endings parses
                // too. An empty line yields one empty part and no numbers, and then matches no
                // keyword.
                string[] parts = line.Trim().Split(' ');
                int[] v = new int[parts.Length - 1];
                bool numbers = true;
                for (int i = 0; i < v.Length; i++)
                    numbers &= int.TryParse(parts[i + 1], out v[i]);
                if (!numbers)
                    continue;

                // The gravity directions are not touched by reset, so a text with no gdir or bgdir
                // line keeps the current values. A block code of -1 is accepted and clears its
                // cell.
                if (parts[0] == "spawn" && v.Length == 2)
                {
                    SpawnX = v[0];
                    SpawnY = v[1];
                }
                else if (parts[0] == "gdir" && v.Length == 1)
                    GDirection = v[0];
                else if (parts[0] == "bgdir" && v.Length == 1)
                    Block_GDirection = v[0];
                else if (parts[0] == "block" && v.Length == 3 && v[0] >= 0 && v[0] < BLOCKGRID_WIDTH
                    && v[1] >= 0 && v[1] < BLOCKGRID_HEIGHT && v[2] >= -1 && v[2] < images.Length)
                    blocks[v[0], v[1]] = v[2];
                else if (parts[0] == "score" && v.Length == 2)
                    addScore(v[0], v[1]);
            }
        }

        /// <summary>
        /// Appends at the end of the live range; once MAX_SCORE coins exist, further calls do
        /// nothing.
        /// </summary>
        public void addScore(int x, int y)
        {
            if (scoreCount < MAX_SCORE)
            {
                scoreX[scoreCount] = x;
                scoreY[scoreCount] = y;

                scoreCount++;
            }
        }

        /// <summary>
        /// Takes a point in coin units and removes the first coin whose 30-unit square contains it.
        /// The last live coin is moved into the freed slot, so coin order is not kept and stored
        /// indexes may then point at a different coin.
        /// </summary>
        public bool removeScore(int x, int y)
        {
            for (int i = 0; i < scoreCount; i++)
            {
                Rectangle r = new Rectangle(scoreX[i] - 15, scoreY[i] - 15, 30, 30);

                if (r.Contains(x, y))
                {
                    // When the hit is already the last coin, decrementing the count alone drops
                    // it.
                    if (i != scoreCount - 1)
                    {
                        scoreX[i] = scoreX[scoreCount - 1];
                        scoreY[i] = scoreY[scoreCount - 1];
                    }

                    scoreCount--;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The index should name a live coin, below scoreCount; an index at or beyond MAX_SCORE
        /// throws on the array access.
        /// </summary>
        public void moveScore(int index, int xmove, int ymove)
        {
            scoreX[index] += xmove;
            scoreY[index] += ymove;
        }

        /// <summary>
        /// Builds fresh arrays rather than clearing the old ones, so any outside reference to the
        /// previous grid or score arrays keeps the old data.
        /// </summary>
        public void reset()
        {
            blocks = new int[BLOCKGRID_WIDTH, BLOCKGRID_HEIGHT];
            for (int x = 0; x < BLOCKGRID_WIDTH; x++)
                for (int y = 0; y < BLOCKGRID_HEIGHT; y++)
                    blocks[x, y] = -1;
            spawnx = 100;
            spawny = 100;

            scoreCount = 0;
            scoreX = new int[MAX_SCORE];
            scoreY = new int[MAX_SCORE];
        }

        /// <summary>
        /// Lines the grid's border with spikes pointing inward, with corner pieces at the four
        /// corners, and leaves interior cells as they were.
        /// </summary>
        public void createSpikeMap()
        {
            blocks[0, 0] = SPIKES_TL;
            blocks[0, BLOCKGRID_WIDTH - 1] = SPIKES_BL;
            blocks[BLOCKGRID_WIDTH - 1, 0] = SPIKES_TR;
            blocks[BLOCKGRID_WIDTH - 1, BLOCKGRID_WIDTH - 1] = SPIKES_BR;

            // Runs from 1 to 48, so the corner cells set above are not overwritten.
            for (int i = 1; i < BLOCKGRID_WIDTH - 1; i++)
            {
                blocks[i, 0] = SPIKES_T;
                blocks[0, i] = SPIKES_L;
                blocks[BLOCKGRID_WIDTH - 1, i] = SPIKES_R;
                blocks[i, BLOCKGRID_WIDTH - 1] = SPIKES_B;
            }
        }
    }
}
