using GooglePlayGames;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays Unity's part for a first run: loads the splash, waits it out, clicks Play, picks level 1
/// of world 1, lets the cutscene run out and stops once the first level is asked for.
/// </summary>
public static class Program
{
    static bool reachedLevel;

    static void Say(string text) { System.Console.WriteLine(text); }

    static void RunUntil(System.Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds && !done(); t += 0.02f)
            Host.Frame(0.02f);
    }

    public static int Main()
    {
        Host.Reset();
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            Say("Scene asked for: " + scene.name);
            reachedLevel |= scene.name == "World1_Level1";
            Scenes.Build(scene.name);
        };
        Say("Scene asked for: Splash");
        Host.Build("Splash", () => Scenes.Build("Splash"));

        RunUntil(() => SceneManager.GetActiveScene().name == "Menu", 5);
        Host.Run(2);
        Say("Signed in: " + AchievementsLeaderboard.isLogged + " (" + PlayGamesPlatform.Instance.SignIns + " sign-in)");
        Say("Options show: music " + Scenes.menu.musicButton.sprite.name + ", sounds " + Scenes.menu.soundsButton.sprite.name);

        Say("Click: Play");
        Scenes.menu.onPlayClick();
        Host.Run(2);
        Say("Click: world 1, level 1");
        Scenes.levelMenu.selectLevel(1);

        RunUntil(() => reachedLevel, 20);
        Say(reachedLevel ? "The run reached World1_Level1." : "The run did not reach World1_Level1.");
        return reachedLevel ? 0 : 1;
    }
}
