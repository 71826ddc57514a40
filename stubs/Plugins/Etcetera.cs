// Stand-in for the Etcetera Android plug-in's review dialog: prints the prompt.
using System;
using System.Collections.Generic;

public static class EtceteraAndroid
{
    public static readonly List<string> Prompts = new List<string>();

    public static void askForReviewNow(string title, string message, bool isAmazonAppStore)
    {
        Prompts.Add(title);
        Console.WriteLine("[Etcetera] review prompt: " + title + " " + message);
    }
}
