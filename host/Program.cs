// The start: plays the engine's part. Loads LoginScene, then reads standard input, a tap a line (see Taps), and ends at the end of input.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main()
    {
        Engine.Reset();
        // a debug build: DOBBLE_DEBUG=1 turns the game's debugging on (its log, log.txt, the QA cheat menu)
        Debugger.IsDEBUG = Environment.GetEnvironmentVariable("DOBBLE_DEBUG") == "1";
        Scenes.Register();
        SceneManager.LoadScene("LoginScene");
        string where = Taps.Where();
        Engine.onFrame += () =>
        {
            if (Taps.Where() != where)
            {
                where = Taps.Where();
                Console.WriteLine("= " + where);
            }
        };
        Engine.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                Taps.Run(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + (e.InnerException ?? e).Message);
            }
        }
        Console.WriteLine("= " + Taps.Where());
        return 0;
    }
}
