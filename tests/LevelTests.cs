/*
 * Tests Level without any window: the map text it writes and reads, coin limits and removal,
 * reset, the spike border, the spawn and gravity limits, and drawing to a bitmap. Map text is
 * compared as whole strings, so the line order is part of what is tested: spawn, gdir and bgdir
 * first, then blocks, then scores. The draw test reads single pixels from bitmaps, at points
 * worked out from offset and scale.
 */
using System.Drawing;
using LevelEditor;
using Xunit;

// The editor's tests make Windows Forms controls, which share one X display.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LevelTests {
    [Fact]
    public void MapTextHasTheHeaderThenBlocksColumnByColumnThenScores() {
        Level level = new Level();
        // An empty level writes only the three header lines, with spawn 100 100 and both gravity
        // directions 0.
        Assert.Equal("spawn 100 100\ngdir 0\nbgdir 0\n", level.getJMapString());

        level.blocks[1, 0] = Level.ROCK;
        level.blocks[0, 2] = Level.VINE;
        level.addScore(200, 100);
        level.addScore(30, 40);
        level.SpawnX = 20;
        level.GDirection = 2;
        level.Block_GDirection = 3;
        // Block lines go by column first, so cell (0, 2) comes before (1, 0) even though it was
        // set later, and scores keep the order they were added.
        Assert.Equal("spawn 20 100\ngdir 2\nbgdir 3\nblock 0 2 17\nblock 1 0 9\nscore 200 100\nscore 30 40\n",
            level.getJMapString());
    }

    [Fact]
    public void CoinsStopAtMaxScoreAndRemovalMovesTheLastCoinIntoTheFreedSlot() {
        Level level = new Level();
        // One more than MAX_SCORE coins is added, and the extra one is dropped rather than growing
        // the count.
        for (int i = 0; i <= Level.MAX_SCORE; i++)
            level.addScore(i, 0);
        Assert.Equal(Level.MAX_SCORE, level.scoreCount);

        level.reset();
        level.addScore(100, 100);
        level.addScore(300, 300);
        level.addScore(500, 500);
        // The coin at 100, 100 is missed 15 units to the side but hit 14 across and 14 up.
        Assert.False(level.removeScore(115, 100));
        Assert.True(level.removeScore(114, 86));
        // Removing slot 0 moved the last coin, 500, 500, into it, so moving slot 0 by (-5, 7)
        // gives 495, 507, and 300, 300 stays second.
        level.moveScore(0, -5, 7);
        Assert.Equal("spawn 100 100\ngdir 0\nbgdir 0\nscore 495 507\nscore 300 300\n", level.getJMapString());
    }

    [Fact]
    public void ResetClearsBlocksCoinsAndSpawnButKeepsBothGravityDirections() {
        Level level = new Level();
        level.blocks[3, 4] = Level.ROCK;
        level.addScore(1, 1);
        level.SpawnX = 7;
        level.SpawnY = 8;
        level.GDirection = 1;
        level.Block_GDirection = 2;
        level.reset();
        Assert.Equal("spawn 100 100\ngdir 1\nbgdir 2\n", level.getJMapString());
    }

    [Fact]
    public void SpikeMapSetsTheCornersAndSidesAndKeepsTheInside() {
        Level level = new Level();
        level.blocks[0, 10] = Level.ROCK;
        level.blocks[25, 25] = Level.ROCK;
        // Border cells are overwritten even where a block was, as 0, 10 turns from rock to left
        // spikes, while 25, 25 inside is untouched.
        level.createSpikeMap();
        Assert.Equal(Level.SPIKES_TL, level.blocks[0, 0]);
        Assert.Equal(Level.SPIKES_TR, level.blocks[49, 0]);
        Assert.Equal(Level.SPIKES_BL, level.blocks[0, 49]);
        Assert.Equal(Level.SPIKES_BR, level.blocks[49, 49]);
        Assert.Equal(Level.SPIKES_T, level.blocks[1, 0]);
        Assert.Equal(Level.SPIKES_L, level.blocks[0, 10]);
        Assert.Equal(Level.SPIKES_R, level.blocks[49, 48]);
        Assert.Equal(Level.SPIKES_B, level.blocks[48, 49]);
        Assert.Equal(Level.ROCK, level.blocks[25, 25]);
        Assert.Equal(-1, level.blocks[1, 1]);
    }

    [Fact]
    public void SpawnIsClampedToTheLevelAndOutOfRangeGravityIsIgnored() {
        Level level = new Level();
        // Spawn is clamped to 0 through 500 on both axes.
        level.SpawnX = 600;
        level.SpawnY = -3;
        Assert.Equal(500, level.SpawnX);
        Assert.Equal(0, level.SpawnY);
        level.SpawnX = -1;
        level.SpawnY = 501;
        Assert.Equal(0, level.SpawnX);
        Assert.Equal(500, level.SpawnY);

        // GDirection accepts 3 but ignores 4, and Block_GDirection ignores -1, so each keeps its
        // last accepted value.
        level.GDirection = 3;
        level.GDirection = 4;
        level.Block_GDirection = 2;
        level.Block_GDirection = -1;
        Assert.Equal(3, level.GDirection);
        Assert.Equal(2, level.Block_GDirection);
    }

    [Fact]
    public void DrawFillsABlockCellAtTheOffsetAndScaleAndGridLinesOnlyWhenAsked() {
        Level level = new Level();
        level.blocks[2, 1] = Level.DIRT_GRASS;
        int black = Color.Black.ToArgb();
        using (Bitmap bitmap = new Bitmap(200, 100))
        using (Graphics g = Graphics.FromImage(bitmap)) {
            g.Clear(Color.Black);
            // At scale 2 a cell is 20 pixels, so cell (2, 1) lies at x 30 to 50, y 20 to 40.
            level.draw(g, false, 10, 0, 2);
            Assert.NotEqual(black, bitmap.GetPixel(34, 30).ToArgb());
            // Pixel 56, 30 lies past the cell's right edge at 50, and 10, 5 lies over an empty
            // cell, so both stay black without grid lines.
            Assert.Equal(black, bitmap.GetPixel(56, 30).ToArgb());
            Assert.Equal(black, bitmap.GetPixel(10, 5).ToArgb());

            // Screen x 10 plus the offset 10 gives 20, a multiple of the 20-pixel cell, so a white
            // grid line passes through 10, 5.
            level.draw(g, true, 10, 0, 2);
            Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(10, 5).ToArgb());
        }

        // Every block id has an image to draw.
        for (int id = 0; id < 31; id++)
            level.blocks[id, 5] = id;
        using (Bitmap bitmap = new Bitmap(500, 100))
        using (Graphics g = Graphics.FromImage(bitmap)) {
            g.Clear(Color.Black);
            level.draw(g, false, 0, 0, 1);
            // At scale 1 with no offset each cell is 10 pixels, so id n in row 5 is sampled at its
            // centre, n * 10 + 5 and 55.
            for (int id = 0; id < 31; id++)
                Assert.NotEqual(black, bitmap.GetPixel(id * 10 + 5, 55).ToArgb());
        }

        // Each corner spike is drawn with its own image.
        level.createSpikeMap();
        using (Bitmap bitmap = new Bitmap(500, 10))
        using (Graphics g = Graphics.FromImage(bitmap)) {
            level.draw(g, false, 0, 0, 1);
            // Pixel 5, 5 is inside cell (0, 0) and 495, 5 inside cell (49, 0), and each must match
            // the same pixel of its own corner image.
            Assert.Equal(resource("spikesTL").GetPixel(5, 5), bitmap.GetPixel(5, 5));
            Assert.Equal(resource("spikesTR").GetPixel(5, 5), bitmap.GetPixel(495, 5));
        }
    }

    static Bitmap resource(string name) {
        // The resources class and its image properties are not public, so they are reached by
        // reflection on the Level assembly.
        return (Bitmap)typeof(Level).Assembly.GetType("LevelEditor.Properties.Resources")
            .GetProperty(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
    }

    [Fact]
    public void MapTextReadBackGivesTheSameMapAndSkipsLinesOfOtherForms() {
        Level level = new Level();
        level.blocks[4, 7] = Level.CBE;
        level.blocks[49, 0] = 30;
        level.addScore(120, 80);
        // Id 30 at the last column and a coin at x 2400 are both expected to survive the round
        // trip.
        level.addScore(2400, 10);
        level.SpawnX = 250;
        level.SpawnY = 40;
        level.GDirection = 1;
        level.Block_GDirection = 3;
        string map = level.getJMapString();

        Level read = new Level();
        // The reading level starts with a rock, a coin and gravity 2, so an equal result shows
        // that loading replaces them rather than merging.
        read.blocks[0, 0] = Level.ROCK;
        read.addScore(1, 1);
        read.GDirection = 2;
        // The appended lines are all skipped, because the read-back text equals the original: an
        // unknown keyword, column 50, id 31, an id that is not a number, and a score with one
        // value.
        read.loadJMapString(map + "tile 1 2 3\nblock 50 0 1\nblock 2 2 31\nblock 1 1 x\nscore 5\n");
        Assert.Equal(map, read.getJMapString());
    }
}
