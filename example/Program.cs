using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Starts the game as Unity would: the server stand-in (unless GAME_SERVER_URL is set), then
    /// scene 0 or the build index given, at 30 frames a second, taking commands from standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Directory.CreateDirectory("save");
            GameServer.Server server = null;
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
            {
                server = GameServer.Server.Start(0, Path.GetFullPath("save/server.json"));
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
            }
            Scenes.Register();
            // The first argument, when present, is the build index; one that is not a number
            // throws here, before any frame runs.
            Engine.LoadScene(args.Length > 0 ? int.Parse(args[0]) : 0);

            var input = new ConcurrentQueue<string>();
            bool ended = false; // the saves go to Engine.PrefsPath: UNITY_PREFS or ./save/prefs.json
            // Console.ReadLine blocks, so it runs on its own background thread and frames go on
            // while no input arrives; ended is set only after the last line has been queued.
            new Thread(() => { string l; while ((l = Console.ReadLine()) != null) input.Enqueue(l); ended = true; }) { IsBackground = true }.Start();

            // Each pass runs at most one command and then exactly one frame, so commands are
            // spaced a frame apart.
            while (!Commands.Quit && !Application.QuitRequested)
            {
                if (input.TryDequeue(out string line))
                {
                    // A command that throws, such as one missing its word, prints its line with
                    // the message, and the loop goes on.
                    try { Console.Write(Commands.Run(line)); }
                    catch (Exception e) { Console.WriteLine(line + ": " + e.Message); }
                }
                else if (ended && input.IsEmpty)
                    break;
                Commands.Frame();
            }
            // Only a server started here is stopped.
            server?.Stop();
            return 0;
        }
    }

    /// <summary>The example's commands, one a line; tests call Run as the program does.</summary>
    public static class Commands
    {
        public static bool Quit;

        public static string Run(string line)
        {
            // The line splits into at most three words, and the third keeps its inner spaces:
            // "type Name John Smith" gives w[2] = "John Smith".
            string[] w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
                return "";
            switch (w[0])
            {
                case "tap":
                    return Tap(w[1], w.Length > 2 ? int.Parse(w[2]) : 1);
                case "type":
                    var field = Find(w[1])?.GetComponent<InputField>();
                    if (field == null)
                        return "no input field " + w[1] + "\n";
                    field.text = w.Length > 2 ? w[2] : "";
                    return "";
                case "key":
                    // The key name is parsed without regard to case; an unknown name throws.
                    KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
                    // The key reads as pressed for exactly one frame and is released before the
                    // command returns.
                    Engine.KeyDown = k => k == key;
                    Frame();
                    Engine.KeyDown = null;
                    return "";
                case "wait":
                    // Seconds become frames at 30 a second, truncated: "wait 1.5" runs 45 frames
                    // and "wait 0.02" runs none; a quit request stops the wait early.
                    int frames = (int)(float.Parse(w[1], CultureInfo.InvariantCulture) * 30);
                    for (int i = 0; i < frames && !Application.QuitRequested; i++)
                        Frame();
                    return "";
                case "screen":
                    return Screen();
                case "quit":
                    Quit = true;
                    return "";
            }
            return "unknown command: " + line + "\n";
        }

        /// <summary>One frame, at 30 frames a second of real time (the game's clocks read the real time too).</summary>
        public static void Frame()
        {
            DateTime start = DateTime.UtcNow;
            Engine.Frame(1f / 30f);
            // Whatever is left of a 33 ms budget is slept: a frame taking 10 ms is followed by 23
            // ms of sleep, one taking 40 ms by none.
            int rest = 33 - (int)(DateTime.UtcNow - start).TotalMilliseconds;
            if (rest > 0)
                Thread.Sleep(rest);
        }

        static string Tap(string name, int nth)
        {
            GameObject g = Find(name, nth);
            if (g == null)
                return "nothing to tap: " + name + "\n";
            // The click goes straight to every click handler on the object, with no raycast, so an
            // object drawn over it does not stop the tap.
            var data = new PointerEventData(EventSystem.current) { position = g.transform.position };
            foreach (IPointerClickHandler h in g.GetComponents<Component>().OfType<IPointerClickHandler>())
                h.OnPointerClick(data);
            return "";
        }

        /// <summary>The nth visible object of that name (copies too) that takes a tap or text.</summary>
        static GameObject Find(string name, int nth = 1)
        {
            // Destroyed entries are skipped, and matches come in the order Engine.Objects gives
            // them; nth 2 skips the first match.
            return Engine.Objects.Where(g => g != null && Name(g) == name && Visible(g)
                && (g.GetComponent<InputField>() != null || g.GetComponent<IPointerClickHandler>() != null)).Skip(nth - 1).FirstOrDefault();
        }

        /// <summary>
        /// Copies made by Instantiate carry a "(Clone)" suffix; removing it lets "Goal(Clone)" be
        /// found as "Goal".
        /// </summary>
        static string Name(GameObject g) => g.name.Replace("(Clone)", "");

        /// <summary>Active, and under no see-through canvas group.</summary>
        public static bool Visible(GameObject g)
        {
            if (!g.activeInHierarchy)
                return false;
            // The walk starts at the object itself and climbs to the root, so a zero-alpha group
            // on the object or on any parent hides it; any alpha above zero counts as visible.
            for (Transform t = g.transform; t != null; t = t.parent)
            {
                CanvasGroup cg = t.GetComponent<CanvasGroup>();
                if (cg != null && cg.alpha == 0f)
                    return false;
            }
            return true;
        }

        static string Screen()
        {
            var s = new StringBuilder();
            foreach (GameObject g in Engine.Objects.ToList())
            {
                if (g == null || !Visible(g))
                    continue;
                Text t = g.GetComponent<Text>();
                // An object can give two lines: its text as "Name: text" and, when it takes a tap
                // or text, "[Name]".
                if (t != null && !string.IsNullOrEmpty(t.text))
                    s.Append(Name(g)).Append(": ").Append(t.text).Append('\n');
                if (g.GetComponent<IPointerClickHandler>() != null || g.GetComponent<InputField>() != null)
                    s.Append('[').Append(Name(g)).Append("]\n");
            }
            return s.ToString();
        }
    }
}
