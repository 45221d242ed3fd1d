/*
 * Tests the editor window end to end by building a real Editor, finding its controls by name, and
 * calling the protected On... methods that Windows Forms would call for clicks, key presses, focus
 * loss and drag and drop. Each test then checks the editor's Level, through its map text or its
 * fields, and the text boxes that mirror it. Screen pixels plus the scroll offset, divided by the
 * zoom, give cells and coin positions, as the traced numbers show.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using LevelEditor;
using Xunit;

/// <summary>
/// Drives a real Editor through the event methods its controls raise for the mouse and keyboard.
/// </summary>
public class EditorTests {
    /// <summary>
    /// Searches all nested controls by Name, and indexing [0] throws if no control has that name,
    /// so a renamed control fails the test at once.
    /// </summary>
    static T find<T>(Editor editor, string name) where T : Control {
        return (T)editor.Controls.Find(name, true)[0];
    }

    static void raise(Control control, string method, EventArgs e) {
        // The On... methods are protected on Control, so reflection is the only way to reach them
        // from outside, and the argument array holds the single EventArgs parameter.
        typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
    }

    static void mouse(Editor editor, string method, MouseButtons button, int x, int y) {
        // Every pointer event goes to the control named "canvas", as one click with no wheel
        // delta.
        raise(find<Control>(editor, "canvas"), method, new MouseEventArgs(button, 1, x, y, 0));
    }

    [Fact]
    public void ScrollBarsReachTheLevelsEdgeAtEachScale() {
        using (Editor editor = new Editor()) {
            HScrollBar h = find<HScrollBar>(editor, "hscroll");
            VScrollBar v = find<VScrollBar>(editor, "vscroll");
            // A Windows Forms scroll bar can only reach Maximum - LargeChange + 1, so this is the
            // farthest offset the user can scroll to.
            Assert.Equal(1500, h.Maximum - h.LargeChange + 1);
            Assert.Equal(2000, v.Maximum - v.LargeChange + 1);
            h.Value = 1500;
            // At zoom 1 the reachable range shrinks to 0, so the earlier value 1500 is pulled back
            // to 0.
            find<NumericUpDown>(editor, "zoom").Value = 1;
            Assert.Equal(0, h.Value);
            Assert.Equal(0, h.Maximum - h.LargeChange + 1);
            Assert.Equal(0, v.Maximum - v.LargeChange + 1);
        }
    }

    [Fact]
    public void ClickPlacesTheChosenBlockInTheCellAtScaleAndOffsetAndRightClickEmptiesIt() {
        using (Editor editor = new Editor()) {
            find<NumericUpDown>(editor, "zoom").Value = 3;
            find<HScrollBar>(editor, "hscroll").Value = 40;
            find<VScrollBar>(editor, "vscroll").Value = 100;
            // Selecting index Level.ICE_CUBE picks that block, and the map line below records it
            // as the cell's id.
            find<ComboBox>(editor, "tools").SelectedIndex = Level.ICE_CUBE;
            // Cells are 30 pixels: (65 + 40) / 30 = 3 and (50 + 100) / 30 = 5.
            mouse(editor, "OnMouseDown", MouseButtons.Left, 65, 50);
            Assert.Equal("spawn 100 100\ngdir 0\nbgdir 0\nblock 3 5 12\n", editor.level.getJMapString());
            // A right click on the same cell empties it back to -1.
            mouse(editor, "OnMouseDown", MouseButtons.Right, 65, 50);
            Assert.Equal(-1, editor.level.blocks[3, 5]);

            // Zoom 1 resets the scroll to 0, so x 600 maps to cell 60, past the last column 49,
            // and the click leaves the map unchanged.
            find<NumericUpDown>(editor, "zoom").Value = 1;
            mouse(editor, "OnMouseDown", MouseButtons.Left, 600, 10);
            Assert.Equal("spawn 100 100\ngdir 0\nbgdir 0\n", editor.level.getJMapString());
        }
    }

    [Fact]
    public void CoinToolAddsDragsAndRemovesCoinsInScaleFivePixels() {
        using (Editor editor = new Editor()) {
            find<NumericUpDown>(editor, "zoom").Value = 2;
            find<VScrollBar>(editor, "vscroll").Value = 30;
            ComboBox tools = find<ComboBox>(editor, "tools");
            // The last tool in the list is the coin tool.
            tools.SelectedIndex = tools.Items.Count - 1;

            // Coin positions are screen pixels plus scroll, times 5, divided by the zoom: 40 * 5 /
            // 2 = 100 and (20 + 30) * 5 / 2 = 125.
            mouse(editor, "OnMouseDown", MouseButtons.Left, 40, 20);
            mouse(editor, "OnMouseUp", MouseButtons.Left, 40, 20);
            Assert.Equal(1, editor.level.scoreCount);
            Assert.Equal(100, editor.level.scoreX[0]);
            Assert.Equal(125, editor.level.scoreY[0]);

            // The press at 44, 20 maps to 110, 125 and grabs the coin at 100, 125, so the drag
            // moves it by the pointer's change: (4, 6) screen pixels become (10, 15), giving 110,
            // 140.
            mouse(editor, "OnMouseDown", MouseButtons.Left, 44, 20);
            mouse(editor, "OnMouseMove", MouseButtons.Left, 48, 26);
            mouse(editor, "OnMouseUp", MouseButtons.Left, 48, 26);
            // Once the button is up, moving the pointer no longer moves the coin.
            mouse(editor, "OnMouseMove", MouseButtons.None, 60, 60);
            Assert.Equal(1, editor.level.scoreCount);
            Assert.Equal(110, editor.level.scoreX[0]);
            Assert.Equal(140, editor.level.scoreY[0]);

            // The right click maps to 120, 140, close enough to the coin at 110, 140 to remove it.
            mouse(editor, "OnMouseDown", MouseButtons.Right, 48, 26);
            Assert.Equal(0, editor.level.scoreCount);
        }
    }

    [Fact]
    public void SpawnAndGravityEntriesShowTheValueTheLevelKept() {
        using (Editor editor = new Editor()) {
            TextBox spawnX = find<TextBox>(editor, "Spawn X");
            TextBox gravity = find<TextBox>(editor, "Gravity");
            spawnX.Text = "600";
            gravity.Text = "2";
            // Enter in one entry applies both fields: spawn X 600 is clamped to 500 and the box
            // then shows the kept value.
            raise(spawnX, "OnKeyDown", new KeyEventArgs(Keys.Enter));
            Assert.Equal("500", spawnX.Text);
            Assert.Equal(500, editor.level.SpawnX);
            Assert.Equal(2, editor.level.GDirection);

            gravity.Text = "7";
            spawnX.Text = "abc";
            // Leaving the gravity entry applies the fields again, and gravity 7 and "abc" are not
            // kept, so both boxes go back to what the level holds.
            raise(gravity, "OnLeave", EventArgs.Empty);
            Assert.Equal("2", gravity.Text);
            Assert.Equal("500", spawnX.Text);
        }
    }

    [Fact]
    public void SpikeBorderAndNewChangeTheLevelAndTheFields() {
        using (Editor editor = new Editor()) {
            // Changed on the level and not in the box, so the assertion below checks that the
            // button leaves the fields showing the level's values.
            editor.level.SpawnX = 300;
            raise(find<Button>(editor, "Spike border"), "OnClick", EventArgs.Empty);
            Assert.Equal(Level.SPIKES_TL, editor.level.blocks[0, 0]);
            Assert.Equal("300", find<TextBox>(editor, "Spawn X").Text);

            // New resets the level, emptying cells and putting spawn back to 100.
            raise(find<Button>(editor, "New"), "OnClick", EventArgs.Empty);
            Assert.Equal(-1, editor.level.blocks[0, 0]);
            Assert.Equal("100", find<TextBox>(editor, "Spawn X").Text);
        }
    }

    [Fact]
    public void DroppingASavedMapOpensItAndClearsTheOverlay() {
        Level saved = new Level();
        saved.blocks[5, 6] = Level.ROCK;
        saved.addScore(50, 60);
        saved.SpawnY = 300;
        saved.GDirection = 1;
        string path = Path.GetTempFileName();
        File.WriteAllText(path, saved.getJMapString());
        try {
            using (Editor editor = new Editor()) {
                // A block already in the editor's level shows that the dropped map replaces it
                // rather than adding to it.
                editor.level.blocks[0, 0] = Level.ROCK;
                DataObject data = new DataObject(DataFormats.FileDrop, new[] { path });
                // Entering with a file list turns on the overlay flag, and dropping loads the file
                // and turns it off.
                raise(editor, "OnDragEnter", new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None));
                Assert.True(editor.level.drawDragDrop);
                raise(editor, "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                Assert.False(editor.level.drawDragDrop);
                Assert.Equal(saved.getJMapString(), editor.level.getJMapString());
                Assert.Equal("300", find<TextBox>(editor, "Spawn Y").Text);
            }
        } finally {
            // Deleted in finally so that a failed assertion still removes the temp file.
            File.Delete(path);
        }
    }
}
