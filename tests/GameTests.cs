using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the scene that the start builds, on a new scene with no saved settings.
/// </summary>
public class GameTests
{
    StringWriter log = new StringWriter();
    GameManager manager;

    public GameTests()
    {
        File.Delete("PlayerPrefs.txt");
        Engine.output = log;
        Program.buildScene();
        manager = GameUtility.Instance.gameManager;
    }

    [Fact]
    public void TheGameStartsWithLevel0WaitingAtItsPads()
    {
        Engine.run(1.1f);
        Assert.Same(manager.player_SteamVR.leftVirus, GameUtility.Instance.leftVirus);
        Assert.False(manager.player_Rift.gameObject.activeSelf);
        Assert.Contains("Starting Level_0", log.ToString());
        GameLevel level = manager.levelGOs[0];
        Assert.True(level.gameObject.activeSelf);
        Assert.False(level.maze.activeSelf);
        Assert.True(level.startLocationParent.activeSelf);
        Assert.All(manager.levelGOs.Skip(1), other => Assert.False(other.gameObject.activeSelf));
    }

    [Fact]
    public void VirusesFollowTheirHandsAndRaiseOneHitWhenTheyTouch()
    {
        Player player = manager.player_SteamVR;
        int hits = 0;
        Engine.run(0.1f);
        player.leftVirus.OnHitOtherVirus += () => hits++;
        player.handLeft.position = new Vector3(0, 1, 0);
        player.handRight.position = new Vector3(0.05f, 1, 0);
        Engine.run(0.5f);
        Assert.Equal(new Vector3(0, 1, 0), player.leftVirus.transform.position);
        Assert.Equal(1, hits);
    }
}
