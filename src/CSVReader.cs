/// <summary>
/// Splits CSV text into a grid indexed [column, row]. Each dimension is one longer than the data,
/// so GetUpperBound gives the widest row's column count and the line count.
/// </summary>
public static class CSVReader
{
    public static string[,] SplitCsvGrid(string csvText)
    {
        string[] lines = csvText.Replace("\r\n", "\n").TrimEnd('\n').Split('\n');

        int width = 0;
        for (int i = 0; i < lines.Length; i++)
        {
            width = System.Math.Max(width, lines[i].Split(',').Length);
        }

        string[,] grid = new string[width + 1, lines.Length + 1];
        for (int y = 0; y < lines.Length; y++)
        {
            string[] row = lines[y].Split(',');
            for (int x = 0; x < row.Length; x++)
            {
                grid[x, y] = row[x];
            }
        }
        return grid;
    }
}
