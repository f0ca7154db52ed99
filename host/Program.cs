// The start: sets the engine stand-in's settings from the command line, registers the scene and
// prefab tables, loads the platform loader scene and runs the frame loop, acting on one input line
// (standard input or --input FILE) between frames. The log goes to standard output as it comes.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        TextReader input = Console.In;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            string value = args[i + 1];
            switch (args[i])
            {
                case "--hosts":
                    foreach (string pair in value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        Engine.HostMap[pair.Substring(0, pair.IndexOf('='))] = pair.Substring(pair.IndexOf('=') + 1);
                    break;
                case "--prefs": Engine.PrefsFolder = value; break;
                case "--seed": Engine.Seed = int.Parse(value); break;
                case "--screen":
                    Engine.ScreenWidth = int.Parse(value.Split('x')[0]);
                    Engine.ScreenHeight = int.Parse(value.Split('x')[1]);
                    break;
                case "--input": input = File.OpenText(value); break;
                default:
                    Console.Error.WriteLine("usage: Host [--hosts name=127.0.0.1:port,...] [--prefs DIR] [--seed N] [--screen WxH] [--input FILE]");
                    return 2;
            }
        }
        HostTables.Register();
        Engine.LoadFirstScene(HostTables.FirstScene);
        Engine.Step();
        string line;
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            Console.Out.WriteLine("> " + line);
            if (!Act(line))
                break;
            Engine.Step();
        }
        return 0;
    }

    // One input line: wait S, click X, key K, type T, tap X Y, screen, quit.
    static bool Act(string line)
    {
        int space = line.IndexOf(' ');
        string command = space < 0 ? line : line.Substring(0, space);
        string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
        switch (command)
        {
            case "wait":
                Engine.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "click":
                if (!HostScreen.Click(arg))
                    Console.Out.WriteLine("! nothing to click: " + arg);
                break;
            case "key":
                Input.HostPressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                break;
            case "type":
                HostScreen.Type(arg.Replace("\\n", "\n"));
                break;
            case "tap":
                string[] xy = arg.Split(' ');
                Input.HostTap(float.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "screen":
                HostScreen.Print(Console.Out);
                break;
            case "quit":
                return false;
            default:
                Console.Out.WriteLine("! unknown command: " + command);
                break;
        }
        return true;
    }
}
