using Xunit;

public class CSVReaderTests
{
    [Fact]
    public void GridHasHeaderRowsAndTheLastTenColumnsAsWavesManagerReadsThem()
    {
        string csv = "S1,S2,TowerHP,HPM,XPM,DM,RM,Delay,Level,Star2,Star3,Repair\r\n" +
                     "1,0,100,1,1,1,1,2,0,50,80,3\n" +
                     "3,4,120,1.5,2,1,1,3,1,60,90,4\n";
        string[,] grid = CSVReader.SplitCsvGrid(csv);

        // Rows 1 .. GetUpperBound(1) - 1 are the data rows: no empty row from the final line break.
        Assert.Equal(3, grid.GetUpperBound(1));
        Assert.Equal("S1", grid[0, 0]);
        Assert.Equal("4", grid[1, 2]);
        // GetUpperBound(0) - 10 columns are slots; the stats are the last ten.
        int upper = grid.GetUpperBound(0);
        Assert.Equal(2, upper - 10);
        Assert.Equal("100", grid[upper - 10, 1]);
        Assert.Equal("3", grid[upper - 1, 1]);
        Assert.Equal("4", grid[upper - 1, 2]);
    }
}
