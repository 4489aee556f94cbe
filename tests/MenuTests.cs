using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : GameTest
{
    static void BuildSplash()
    {
        Host.Build("Splash", () =>
        {
            SplashScreen splash = new GameObject("Splash").AddComponent<SplashScreen>();
            splash.sceneToLoad = "Menu";
            splash.sceneTime = 2;
        });
    }

    [Fact]
    public void M1_SplashLoadsTheMenuAfterItsTime()
    {
        BuildSplash();
        Host.Run(1.75f, 0.25f);
        Assert.Equal("Splash", SceneManager.GetActiveScene().name);
        Host.Frame(0.25f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void M1_AClickLoadsTheMenuAtOnce()
    {
        BuildSplash();
        Host.Click(0);
        Host.Frame(0.1f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }
}
