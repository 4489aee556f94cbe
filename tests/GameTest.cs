using StandIn;
using Xunit;

// The tests share the engine stand-in's static state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on a reset host, with the game's own static state cleared.</summary>
public abstract class GameTest
{
    protected GameTest()
    {
        Host.Reset();
        AchievementsLeaderboard.instance = null;
        AchievementsLeaderboard.isLogged = false;
        AchievementsLeaderboard.socialLoginTry = false;
    }
}
