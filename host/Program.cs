// The start: sets the engine stand-in's settings from the command line, registers the scene and
// prefab tables, loads the first scene (--scene, by default the platform loader) and runs the frame loop,
// acting on one input line (standard input or --input FILE) between frames, then quits as the player does.
// The log goes to standard output as it comes.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    static bool realtime;

    public static int Main(string[] args)
    {
        TextReader input = Console.In;
        string firstScene = HostTables.FirstScene;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--hosts":
                    foreach (string pair in args[++i].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        Engine.HostMap[pair.Substring(0, pair.IndexOf('='))] = pair.Substring(pair.IndexOf('=') + 1);
                    break;
                case "--prefs": Engine.PrefsFolder = args[++i]; break;
                case "--seed": Engine.Seed = int.Parse(args[++i]); break;
                case "--screen":
                    string[] size = args[++i].Split('x');
                    Engine.ScreenWidth = int.Parse(size[0]);
                    Engine.ScreenHeight = int.Parse(size[1]);
                    break;
                case "--input": input = File.OpenText(args[++i]); break;
                case "--realtime": realtime = true; break;
                case "--scene": firstScene = args[++i]; break;
                case "--social-user":
                    string[] user = args[++i].Split(':');
                    JavaStores.UserId = user[0];
                    JavaStores.UserName = user.Length > 1 ? user[1] : JavaStores.UserName;
                    break;
                case "--social-friends": JavaStores.Friends.AddRange(args[++i].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)); break;
                default:
                    Console.Error.WriteLine("usage: Host [--hosts name=127.0.0.1:port,...] [--prefs DIR] [--seed N] [--screen WxH] [--input FILE] [--realtime] [--scene NAME] [--social-user UID[:NAME]] [--social-friends UID,...]");
                    return 2;
            }
        }
        HostTables.Register();
        try
        {
            Engine.LoadFirstScene(firstScene);
        }
        catch (ArgumentException e)
        {
            Console.Error.WriteLine(e.Message);
            return 2;
        }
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
        // `quit` and the end of the input end the game as the player does: OnApplicationQuit, prefs saved.
        Application.Quit();
        return 0;
    }

    // Simulated seconds; with --realtime no faster than the wall clock (two hosts pairing in the lobby).
    static void Wait(float seconds)
    {
        if (!realtime)
        {
            Engine.Run(seconds);
            return;
        }
        Stopwatch clock = Stopwatch.StartNew();
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + seconds - Engine.FrameTime * 0.5f && !Engine.QuitRequested)
        {
            Engine.Step();
            double ahead = Time.realtimeSinceStartup - start - clock.Elapsed.TotalSeconds;
            if (ahead > 0)
                Thread.Sleep(TimeSpan.FromSeconds(ahead));
        }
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
                Wait(float.Parse(arg, CultureInfo.InvariantCulture));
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
                Input.HostTap(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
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
