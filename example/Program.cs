using System;
using System.IO;

/// <summary>
/// dotnet run --project example [--screen WxH] [--save FOLDER]: starts the game and reads commands,
/// one a line, until quit or the end of input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        int width = 1280, height = 720;
        string save = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TowerDefence");
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--screen")
            {
                var size = args[i + 1].Split('x');
                width = int.Parse(size[0]);
                height = int.Parse(size[1]);
            }
            if (args[i] == "--save") save = args[i + 1];
        }
        Host.Start(width, height, save);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            if (!Host.Execute(line.Trim())) return;
        }
        Host.Quit();
    }
}
