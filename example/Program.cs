using System;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityStandIn;

// Starts the game at its boot scene, runs frames until the title is up, clicks the title menu choice
// named on the command line (a TitleManager handler such as NewGameButton) and runs until it has
// taken effect. Game data (PlayerPrefs, data.json) go to the folder given second (default: savedata).
public static class Program
{
    public static int Main(string[] args)
    {
        string choice = args.Length > 0 ? args[0] : "NewGameButton";
        MethodInfo handler = typeof(TitleManager).GetMethod(choice, BindingFlags.Instance | BindingFlags.Public);
        if (handler == null || handler.GetParameters().Length > 0)
        {
            Console.WriteLine("Unknown title menu choice: " + choice + " (e.g. NewGameButton, ContinueButton, OmakeButton, OptionButton, ExitButton)");
            return 1;
        }
        string dataPath = Path.GetFullPath(args.Length > 1 ? args[1] : "savedata");
        Directory.CreateDirectory(dataPath);

        Host.Reset(dataPath);
        StartScenes.Register();
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("== Scene: " + scene.name);
        Host.LoadScene(StartScenes.Boot);
        if (!Host.RunUntil(() => SceneManager.GetActiveScene().name == "Title", 20f))
        {
            Console.WriteLine("The title did not come up.");
            return 1;
        }
        Host.Frame();

        Console.WriteLine("== Click: " + choice);
        handler.Invoke(UnityEngine.Object.FindAnyObjectByType<TitleManager>(), null);
        Host.RunUntil(() => SceneManager.GetActiveScene().name != "Title" || Host.HasQuit, 5f);
        Console.WriteLine(Host.HasQuit ? "== Quit" : "== Now in: " + SceneManager.GetActiveScene().name);
        return Host.Errors.Count == 0 ? 0 : 1;
    }
}
