// The start: plays the intro scene, which loads the game scene, and takes a player's typed commands.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        Host.LoadScene(0);
        string line;
        while (!Host.quitRequested && (line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var reply = words.Length > 0 ? Command(words) : null;
            if (reply != null)
                Console.WriteLine(reply);
        }
        if (!Host.quitRequested)
            Application.Quit();
    }

    static float Seconds(string[] words, int index) => float.Parse(words[index], CultureInfo.InvariantCulture);

    /// <summary>Runs one command; returns what to print, or null.</summary>
    public static string Command(string[] words)
    {
        try
        {
            switch (words[0])
            {
                case "wait":
                    Host.RunSeconds(Seconds(words, 1));
                    return null;
                case "key":
                    var key = Enum.Parse<KeyCode>(words[1]);
                    Host.SetKey(key, true);
                    Host.RunSeconds(Seconds(words, 2));
                    Host.SetKey(key, false);
                    return null;
                case "click":
                    return Host.Click(words[1]);
                case "hold":
                    var refused = Host.Press(words[1], true);
                    if (refused != null)
                        return refused;
                    Host.RunSeconds(Seconds(words, 2));
                    return Host.Press(words[1], false);
                case "focus":
                    Host.Focus(bool.Parse(words[1]));
                    return null;
                case "show":
                    return string.Join("\n", Host.Texts().Select(t => t.name + ": " + t.text)
                        .Append("panels: " + string.Join(", ", Scenes.panels.Where(p => p && p.activeInHierarchy).Select(p => p.name))));
                default:
                    return "unknown command: " + words[0];
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
        {
            return "cannot read '" + string.Join(" ", words) + "': " + e.Message;
        }
    }
}
