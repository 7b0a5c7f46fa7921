// Plays Unity's part: opens the first scene (GameObject "Game" with GameMain), runs the player loop and reads
// typed lines from stdin:
//   click PATH | press PATH | drag PATH DX DY   NGUI events to the object at PATH (GameObject.Find)
//   msg NAME JSON                               a message as the Lua side sends it (TelnoNex.BroadcastMsgToCsharp)
//   frames N                                    steps N frames
//   quit                                        Application.Quit (OnApplicationQuit); end of input does the same
// Each event is followed by one frame. The game's log goes to the console.
using System;
using System.Globalization;
using UnityEngine;

public static class Host
{
    public static void Main()
    {
        new GameObject("Game").AddComponent<GameMain>();
        PlayerLoop.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] a = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0 || a[0].StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line.Trim());
            if (a[0] == "quit")
            {
                break;
            }
            try
            {
                if (!Run(a))
                {
                    Console.WriteLine("host: unknown or incomplete command: " + line);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("host: " + e);
            }
        }
        Application.Quit();
    }

    static bool Run(string[] a)
    {
        if (a[0] == "frames" && a.Length > 1)
        {
            PlayerLoop.Frames(int.Parse(a[1]));
            return true;
        }
        if (a[0] == "msg" && a.Length > 1)
        {
            TelnoNex.BroadcastMsgToCsharp(a[1], a.Length > 2 ? a[2] : string.Empty);
            PlayerLoop.Frame();
            return true;
        }
        string[] p = string.Join(" ", a, 1, a.Length - 1).Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (Array.IndexOf(new[] { "click", "press", "drag" }, a[0]) < 0 || p.Length == 0 || (a[0] == "drag" && p.Length < 3))
        {
            return false;
        }
        GameObject go = GameObject.Find(p[0]);
        if (go == null)
        {
            Console.WriteLine("host: no active object at " + p[0]);
            return true;
        }
        switch (a[0])
        {
            case "click": UICamera.Click(go); break;
            case "press": UICamera.Press(go, true); UICamera.Press(go, false); break;
            default:
                UICamera.Drag(go, new Vector2(float.Parse(p[1], CultureInfo.InvariantCulture), float.Parse(p[2], CultureInfo.InvariantCulture)));
                break;
        }
        PlayerLoop.Frame();
        return true;
    }
}
