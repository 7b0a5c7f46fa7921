using UnityEngine;

// The exits the native side exports to the game.
public class ExportFunction
{
    // Ends the app the engine's way (OnApplicationQuit runs).
    public static void SafeExit()
    {
        Application.Quit();
    }
}
