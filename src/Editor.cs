/*
 * Builds a window around a single Level and turns toolbar input, canvas clicks, drags and file
 * drops into edits of that level. Painting and the mouse handlers share the scroll offsets and the
 * zoom scale: the handlers add the offsets and divide by the scale to turn screen pixels into
 * level coordinates. The toolbar fields write through Level's properties and are then refilled
 * from it. A coin drag is tracked by an index and a last point shared by MouseDown, MouseMove and
 * MouseUp. Maps move to and from disk as the level's text form, through the save dialog or a file
 * drop.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace LevelEditor {
    /// <summary>
    /// The main window: a canvas showing one Level and the controls for each of its jobs.
    /// </summary>
    public class Editor : Form {
        public Level level = new Level();

        /// <summary>
        /// Tool entries 0 to 30 are block ids, used directly as in Level.blocks; the last entry
        /// places and moves coins.
        /// </summary>
        const int COIN_TOOL = 31;
        /// <summary>
        /// There are 25 names here, so tool ids 25 to 30 appear in the list as bare numbers.
        /// </summary>
        static readonly string[] blockNames = {
            nameof(Level.DIRT_GRASS), nameof(Level.SPIKES_B), nameof(Level.SPIKES_L), nameof(Level.SPIKES_T),
            nameof(Level.SPIKES_R), nameof(Level.SWITCH_U), nameof(Level.SWITCH_R), nameof(Level.SWITCH_D),
            nameof(Level.SWITCH_L), nameof(Level.ROCK), nameof(Level.CHASER), nameof(Level.VAPOR_CLOUD),
            nameof(Level.ICE_CUBE), nameof(Level.SWITCH_A_U), nameof(Level.SWITCH_A_R), nameof(Level.SWITCH_A_D),
            nameof(Level.SWITCH_A_L), nameof(Level.VINE), nameof(Level.CBJ), nameof(Level.CBD), nameof(Level.CBE),
            nameof(Level.SPIKES_BR), nameof(Level.SPIKES_BL), nameof(Level.SPIKES_TR), nameof(Level.SPIKES_TL)
        };

        // A PictureBox paints double-buffered.
        PictureBox canvas = new PictureBox { Name = "canvas", Location = new Point(0, 32), Size = new Size(1000, 500), BackColor = Color.Black };
        HScrollBar hscroll = new HScrollBar { Name = "hscroll", Location = new Point(0, 532), Width = 1000, LargeChange = 50, SmallChange = 10 };
        VScrollBar vscroll = new VScrollBar { Name = "vscroll", Location = new Point(1000, 32), Height = 500, LargeChange = 50, SmallChange = 10 };
        NumericUpDown zoom = new NumericUpDown { Name = "zoom", Minimum = 1, Maximum = 5, Width = 40 };
        CheckBox grid = new CheckBox { Name = "grid", Text = "Grid", AutoSize = true };
        ComboBox tools = new ComboBox { Name = "tools", DropDownStyle = ComboBoxStyle.DropDownList, Width = 120 };
        /// <summary>
        /// These four boxes are created by field in the constructor, in the same order they appear
        /// on the bar.
        /// </summary>
        TextBox spawnX, spawnY, gravity, blockGravity;
        /// <summary>
        /// This is screen pixels per level unit at the current zoom; it starts at 5 to match the
        /// zoom value set at the end of the constructor.
        /// </summary>
        int scale = 5;
        /// <summary>
        /// A dragged value of -1 means no coin is being dragged. lastX and lastY hold the previous
        /// pointer position in scale-5 pixels, so each move passes only the change since the last
        /// event.
        /// </summary>
        int dragged = -1, lastX, lastY;

        public Editor() {
            Text = "Level Editor";
            FormBorderStyle = FormBorderStyle.FixedSingle;
            // The width is the 1000-pixel canvas plus the vertical bar; the height is the 32-pixel
            // toolbar, the 500-pixel canvas and the horizontal bar.
            ClientSize = new Size(1000 + vscroll.Width, 532 + hscroll.Height);

            FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32, WrapContents = false };
            // The list index is the tool id, so ids 0 to 30 come first and the coin entry lands at
            // index 31.
            for (int id = 0; id < COIN_TOOL; id++)
                tools.Items.Add(id < blockNames.Length ? blockNames[id] : id.ToString());
            tools.Items.Add("Coin");
            tools.SelectedIndex = 0;
            bar.Controls.Add(tools);
            grid.CheckedChanged += (s, e) => canvas.Invalidate();
            bar.Controls.Add(grid);
            bar.Controls.Add(new Label { Text = "Zoom", AutoSize = true, Anchor = AnchorStyles.Left });
            zoom.ValueChanged += zoomChanged;
            bar.Controls.Add(zoom);
            spawnX = field(bar, "Spawn X");
            spawnY = field(bar, "Spawn Y");
            gravity = field(bar, "Gravity");
            blockGravity = field(bar, "Block gravity");
            button(bar, "New", () => level.reset());
            button(bar, "Spike border", () => level.createSpikeMap());
            button(bar, "Save map", saveMap);

            canvas.Paint += (s, e) => level.draw(e.Graphics, grid.Checked, hscroll.Value, vscroll.Value, scale);
            canvas.MouseDown += canvasMouseDown;
            canvas.MouseMove += canvasMouseMove;
            // Releasing any button ends a coin drag.
            canvas.MouseUp += (s, e) => dragged = -1;
            hscroll.ValueChanged += (s, e) => canvas.Invalidate();
            vscroll.ValueChanged += (s, e) => canvas.Invalidate();
            Controls.AddRange(new Control[] { canvas, hscroll, vscroll, bar });

            AllowDrop = true;
            DragEnter += (s, e) => {
                // Only file drops get the Copy effect and the overlay; for any other data the
                // effect stays None, so no drop follows.
                if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;
                e.Effect = DragDropEffects.Copy;
                showOverlay(true);
            };
            DragLeave += (s, e) => showOverlay(false);
            DragDrop += dropMap;

            // Moving the value off its minimum of 1 raises ValueChanged, so zoomChanged sets the
            // first scroll ranges.
            zoom.Value = scale;
            showFields();
        }

        TextBox field(FlowLayoutPanel bar, string name) {
            bar.Controls.Add(new Label { Text = name, AutoSize = true, Anchor = AnchorStyles.Left });
            TextBox box = new TextBox { Name = name, Width = 40 };
            // Pressing Enter or leaving any box applies all four boxes at once, not just this one.
            box.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) applyFields(); };
            box.Leave += (s, e) => applyFields();
            bar.Controls.Add(box);
            return box;
        }

        void button(FlowLayoutPanel bar, string name, Action job) {
            Button b = new Button { Name = name, Text = name, AutoSize = true };
            b.Click += (s, e) => {
                job();
                // The fields are re-read because a job such as New can change spawn and gravity.
                showFields();
                canvas.Invalidate();
            };
            bar.Controls.Add(b);
        }

        /// <summary>
        /// Each entry goes through Level's input validating members, then every field shows what
        /// the level kept; text that is no number leaves the level as it was.
        /// </summary>
        void applyFields() {
            int v;
            if (int.TryParse(spawnX.Text, out v)) level.SpawnX = v;
            if (int.TryParse(spawnY.Text, out v)) level.SpawnY = v;
            if (int.TryParse(gravity.Text, out v)) level.GDirection = v;
            if (int.TryParse(blockGravity.Text, out v)) level.Block_GDirection = v;
            showFields();
            canvas.Invalidate();
        }

        void showFields() {
            spawnX.Text = level.SpawnX.ToString();
            spawnY.Text = level.SpawnY.ToString();
            gravity.Text = level.GDirection.ToString();
            blockGravity.Text = level.Block_GDirection.ToString();
        }

        /// <summary>
        /// The offsets run from 0 to the level's size at this scale less the canvas, so every cell
        /// can be reached; a scroll bar reaches Maximum - LargeChange + 1.
        /// </summary>
        void zoomChanged(object sender, EventArgs e) {
            scale = (int)zoom.Value;
            setRange(hscroll, Level.LEVEL_WIDTH * scale - canvas.Width);
            setRange(vscroll, Level.LEVEL_HEIGHT * scale - canvas.Height);
            canvas.Invalidate();
        }

        void setRange(ScrollBar bar, int range) {
            // If the level at this scale is smaller than the canvas, the range is 0 and the bar
            // stays at 0.
            range = Math.Max(0, range);
            // The value is clamped before Maximum shrinks, so the offset stays within the
            // reachable range. For example, with a range of 700 and LargeChange 50, Maximum
            // becomes 749 and the highest value a user can reach is 749 - 50 + 1 = 700.
            bar.Value = Math.Min(bar.Value, range);
            bar.Maximum = range + bar.LargeChange - 1;
        }

        void canvasMouseDown(object sender, MouseEventArgs e) {
            // Adding the scroll offsets gives the position in level pixels at the current scale.
            int x = e.X + hscroll.Value, y = e.Y + vscroll.Value;
            if (tools.SelectedIndex == COIN_TOOL) {
                // Coins are kept in scale-5 pixels.
                int x5 = x * 5 / scale, y5 = y * 5 / scale;
                if (e.Button == MouseButtons.Right) {
                    level.removeScore(x5, y5);
                } else if (e.Button == MouseButtons.Left) {
                    // A left click on an existing coin starts dragging it. On empty space it adds
                    // a coin instead and leaves dragged at -1, so the new coin does not follow the
                    // pointer.
                    dragged = coinAt(x5, y5);
                    if (dragged == -1) level.addScore(x5, y5);
                    lastX = x5;
                    lastY = y5;
                }
            } else {
                // This divides by the cell size on screen. For example, with 8-pixel-wide blocks
                // at scale 2, x 35 falls in cell 35 / 16 = 2.
                int cx = x / (Level.BLOCK_WIDTH * scale), cy = y / (Level.BLOCK_HEIGHT * scale);
                // Clicks past the grid's right or bottom edge change nothing.
                if (cx >= Level.BLOCKGRID_WIDTH || cy >= Level.BLOCKGRID_HEIGHT) return;
                // The selected index is stored as the block id; a right click writes -1 to clear
                // the cell.
                if (e.Button == MouseButtons.Left) level.blocks[cx, cy] = tools.SelectedIndex;
                else if (e.Button == MouseButtons.Right) level.blocks[cx, cy] = -1;
            }
            canvas.Invalidate();
        }

        void canvasMouseMove(object sender, MouseEventArgs e) {
            // Moves only act during a left-button drag of a coin picked in MouseDown.
            if (dragged == -1 || e.Button != MouseButtons.Left) return;
            int x5 = (e.X + hscroll.Value) * 5 / scale, y5 = (e.Y + vscroll.Value) * 5 / scale;
            // Only the change is sent. For example, going from lastX 100 to 110 moves the coin 10
            // to the right.
            level.moveScore(dragged, x5 - lastX, y5 - lastY);
            lastX = x5;
            lastY = y5;
            canvas.Invalidate();
        }

        /// <summary>
        /// The coin whose 30 by 30 box, the one removeScore uses, holds the point, or -1.
        /// </summary>
        int coinAt(int x, int y) {
            // When boxes overlap, the coin with the lowest index wins.
            for (int i = 0; i < level.scoreCount; i++)
                if (new Rectangle(level.scoreX[i] - 15, level.scoreY[i] - 15, 30, 30).Contains(x, y)) return i;
            return -1;
        }

        void showOverlay(bool on) {
            level.drawDragDrop = on;
            canvas.Invalidate();
        }

        /// <summary>
        /// Opens the first dropped file as a map written by Save map.
        /// </summary>
        void dropMap(object sender, DragEventArgs e) {
            // The overlay is cleared before loading, so it is gone even if the read fails.
            showOverlay(false);
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
            // Only the first dropped file is read; any others are ignored.
            level.loadJMapString(File.ReadAllText(files[0]));
            showFields();
        }

        void saveMap() {
            using (SaveFileDialog dialog = new SaveFileDialog()) {
                // Cancelling the dialog writes nothing.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    File.WriteAllText(dialog.FileName, level.getJMapString());
            }
        }
    }

    #region TutBox class
    /// <summary>
    /// Holds a position and a text string; clone gives a separate box with the same three values.
    /// </summary>
    public class TutBox {

        public int x = 0;
        public int y = 0;

        public string text = "";

        public TutBox clone() {
            TutBox t = new TutBox();
            t.x = this.x;
            t.y = this.y;
            t.text = this.text;
            return t;
        }
    }
    #endregion
}
