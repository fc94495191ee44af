/*
 * Exercises GridList and GridList2 as row-and-column stores whose rows run downward from a roof
 * row at height 0. The first test traces how the row span grows and shrinks through set and remove
 * calls. The second puts cells a whole buffer of rows apart.
 */
using SolneDex;
using Xunit;

namespace Game.Tests
{
    public class GridListTests
    {
        [Fact]
        public void RowsSpanTheCellsAndEmptyRowsGoButTheRoof()
        {
            var grid = new GridList<string>();
            Assert.True(grid.SetCell(3, 0, "roof"));
            Assert.True(grid.SetCell(2, -3, "low"));
            Assert.Equal(4, grid.RowCount);
            Assert.Equal(0, grid.FirstRowHeight);
            Assert.Equal(-3, grid.LastRowHeight);
            Assert.Equal("low", grid.GetCell(2, -3));
            Assert.Null(grid.GetCell(2, -2));
            // SetCell refuses a cell that already holds a value.
            Assert.False(grid.SetCell(3, 0, "again"));

            // Removing the only cell below the roof drops rows -1 to -3 as well, since they hold
            // nothing, so RowCount falls from 4 to 1.
            Assert.True(grid.RemoveCell(2, -3));
            Assert.Equal(1, grid.RowCount);
            Assert.Equal(0, grid.LastRowHeight);

            // The roof row stays counted even when it is empty.
            Assert.True(grid.RemoveCell(3, 0));
            Assert.Equal(1, grid.RowCount);
            Assert.False(grid.Contain(3, 0));

            Assert.True(grid.Replace(3, 0, "new"));
            Assert.Equal("new", grid.GetCell(3, 0));
        }

        [Fact]
        public void RowsAWholeBufferApartShareASlotWithoutOverflowOrHang()
        {
            var grid = new GridList<string>();
            Assert.True(grid.SetCell(3, 0, "roof"));
            // With the roof at 0, row -500 is refused, and the check on row 0 shows nothing landed
            // in a shared slot.
            Assert.False(grid.SetCell(1, -500, "far"));
            Assert.Null(grid.GetCell(1, 0));

            var ring = new GridList2<string>();
            // After ConfigSize(3, 5), rows 0 and -5 share a slot, so a cell set at -5 reads back
            // at row 0.
            ring.ConfigSize(3, 5);
            Assert.True(ring.SetCell(1, -5, "wrapped"));
            Assert.Equal("wrapped", ring.GetCell(1, 0));
        }
    }
}
