/*
 * Each test drives a freshly built scene through a simulated engine, where Engine.run advances
 * time and Engine.frame advances one frame, after setting hand positions, keys or menu buttons. It
 * then checks objects, PlayerPrefs and the text logged to Engine.output. xUnit creates a new
 * instance per test, so the constructor's reset runs before every test. Parallel runs are disabled
 * because tests share static state: Engine.output, Input, GameUtility.Instance and the prefs file.
 */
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
    /// <summary>
    /// Receives everything the engine writes for this test; lines() counts substrings in it.
    /// </summary>
    StringWriter log = new StringWriter();
    GameManager manager;

    public GameTests()
    {
        // Removing the prefs file makes saved values read as 0 (for example lev0HS), so a first
        // finish always counts as a new best.
        File.Delete("PlayerPrefs.txt");
        // Set before building so anything logged while the scene is built also lands in this
        // test's writer.
        Engine.output = log;
        Program.buildScene();
        manager = GameUtility.Instance.gameManager;
    }

    [Fact]
    public void TheGameStartsWithLevel0WaitingAtItsPads()
    {
        // After 1.1 s the start sequence has run, which is why most tests begin with this call.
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

    /// <summary>
    /// Counts occurrences anywhere in the log, not whole lines: splitting "a/oof b/oof" on "/oof"
    /// gives three pieces, so the result is 2.
    /// </summary>
    int lines(string text) => log.ToString().Split(text).Length - 1;

    void handsTo(Vector3 left, Vector3 right)
    {
        manager.player_SteamVR.handLeft.position = left;
        manager.player_SteamVR.handRight.position = right;
    }

    /// <summary>
    /// The pads sit at x = ±0.3; "together" puts both hands on one point so the viruses touch.
    /// </summary>
    static readonly Vector3 leftPad = new Vector3(-0.3f, 1, 0.5f), rightPad = new Vector3(0.3f, 1, 0.5f), together = new Vector3(0, 1, 0.5f);

    // From the pads, through the maze for the given seconds, to the viruses touching.
    void playLevel(float seconds)
    {
        handsTo(leftPad, rightPad);
        // Holding the pads for 0.7 s starts the maze (see the next test), so the maze is up for
        // about `seconds` before the hands meet.
        Engine.run(0.7f + seconds);
        handsTo(together, together);
        Engine.run(0.1f);
    }

    [Fact]
    public void BothHandsHeldOnThePadsStartTheLevel()
    {
        Engine.run(1.1f);
        GameLevel level = manager.levelGOs[0];
        handsTo(leftPad, rightPad);
        Engine.run(0.5f);
        Assert.Same(level.inStartLocationMaterial, level.leftStartLocation.material);
        // Lifting the right hand off its pad resets the hold: after returning, 0.65 s is still not
        // enough.
        handsTo(leftPad, new Vector3(0.5f, 1, 0));
        Engine.run(0.5f);
        Assert.False(level.maze.activeSelf);
        Assert.Same(level.rightStartLocationMaterial, level.rightStartLocation.material);
        handsTo(leftPad, rightPad);
        Engine.run(0.65f);
        Assert.False(level.maze.activeSelf);
        // This brings the uninterrupted hold to 0.7 s, the point at which the maze appears.
        Engine.run(0.05f);
        Assert.True(level.maze.activeSelf);
        Assert.False(level.startLocationParent.activeSelf);
        Assert.False(GameUtility.Instance.startLevelCanvas.gameObject.activeSelf);
        Assert.False(GameUtility.Instance.endLevelCanvas.gameObject.activeSelf);
    }

    [Fact]
    public void TouchingVirusesFinishTheLevelAndOnlyAFasterRunIsANewBest()
    {
        StartLevelCanvas start = GameUtility.Instance.startLevelCanvas;
        EndLevelCanvas end = GameUtility.Instance.endLevelCanvas;
        Engine.run(1.1f);
        playLevel(1);
        float best = manager.levelGOs[0].finalTime;
        // The run started at 0.7 s and the hands met within the following 0.1 s, so playLevel(1)
        // gives 1 to 1.1 s.
        Assert.InRange(best, 1, 1.1f);
        Assert.Equal(best, PlayerPrefs.GetFloat("lev0HS"));
        // Both texts use the same time format, differing only in the label word.
        Assert.Equal(start.yourTime.text.Replace("Your", "Best"), end.bestTime.text);
        Assert.Equal(start.yourTime.text, end.yourTime.text);
        Assert.True(start.newBestTime.gameObject.activeInHierarchy && end.newBestTime.gameObject.activeInHierarchy);
        // One second after a finish the game moves on to level 1.
        Engine.run(1);
        Assert.Equal(1, manager.currentLevel);
        Assert.True(manager.levelGOs[1].gameObject.activeSelf);

        // AlphaN selects level N−1 (Alpha3 gives level 2 below), so this returns to level 0.
        Input.keysDown.Add(KeyCode.Alpha1);
        Engine.run(4);
        playLevel(2);
        Assert.InRange(manager.levelGOs[0].finalTime, 2, 2.1f);
        // A 2 s run is slower than the saved best, so the stored value and the new-best badge stay
        // unchanged.
        Assert.Equal(best, PlayerPrefs.GetFloat("lev0HS"));
        Assert.False(end.newBestTime.gameObject.activeSelf);
        Assert.NotEqual(start.yourTime.text.Replace("Your", "Best"), start.bestTime.text);
    }

    static float frameUntil(System.Func<bool> done)
    {
        // The 9000-frame cap stops a condition that never becomes true from looping forever; the
        // time is returned either way.
        for (int i = 0; i < 9000 && !done(); i++)
        {
            Engine.frame();
        }
        return Time.time;
    }

    [Fact]
    public void AntibodiesSpawnHomeOnTheLeftVirusHurtItAndCanBeStoppedAndDestroyed()
    {
        AntibodySpawner spawner = Object.FindObjectOfType<AntibodySpawner>();
        Virus left = manager.player_SteamVR.leftVirus;
        Engine.run(1.1f);
        int count = spawner.antibodies.Count;
        float first = frameUntil(() => spawner.antibodies.Count > count);
        Antibody antibody = spawner.antibodies[count];
        // A new antibody appears 5 units from the spawner (squared distance 25, checked to 3
        // decimals).
        Assert.Equal(25, (antibody.transform.position - spawner.transform.position).sqrMagnitude, 3);
        // Consecutive spawns are 0.5 s apart, within 0.02 s.
        Assert.Equal(0.5, frameUntil(() => spawner.antibodies.Count > count + 1) - first, 0.02);

        Engine.frame();
        // After one frame the antibody moves straight at the left virus at exactly its speed.
        Assert.Equal((left.transform.position - antibody.transform.position).normalized * antibody.speed, antibody.GetComponent<Rigidbody>().velocity);
        int oofs = lines("LeftVirus/oof");
        float health = left.currentHealth;
        // The left virus follows the left hand, so this places it on the antibody: one hit costs
        // 0.5 health and logs one "LeftVirus/oof".
        manager.player_SteamVR.handLeft.position = antibody.transform.position;
        Engine.frame();
        Assert.Equal(health - 0.5f, left.currentHealth);
        Assert.Equal(oofs + 1, lines("LeftVirus/oof"));

        spawner.stopSpawning();
        // The extra 0.1 s lets any spawn already in progress settle before the count is taken.
        Engine.run(0.1f);
        count = spawner.antibodies.Count;
        Engine.run(1);
        Assert.Equal(count, spawner.antibodies.Count);
        // The list is copied first because destroyAllAntibodies empties it.
        Antibody[] all = spawner.antibodies.ToArray();
        spawner.destroyAllAntibodies();
        Assert.Empty(spawner.antibodies);
        // Unity's overloaded == reports destroyed objects as null.
        Assert.All(all, a => Assert.True(a == null));
    }

    [Fact]
    public void VirusesFollowTheirHandsAndRaiseOneHitWhenTheyTouch()
    {
        Player player = manager.player_SteamVR;
        int hits = 0;
        Engine.run(0.1f);
        // Subscribed after 0.1 s so the handler is attached to a virus that already exists.
        player.leftVirus.OnHitOtherVirus += () => hits++;
        player.handLeft.position = new Vector3(0, 1, 0);
        player.handRight.position = new Vector3(0.05f, 1, 0);
        Engine.run(0.5f);
        Assert.Equal(new Vector3(0, 1, 0), player.leftVirus.transform.position);
        // The viruses overlap for the whole 0.5 s but raise only one hit.
        Assert.Equal(1, hits);
    }

    void press(KeyCode key)
    {
        Input.keysDown.Add(key);
        Engine.run(1.1f);
    }

    [Fact]
    public void ArrowKeysStepWithWrapAroundAndNumberKeysJump()
    {
        Engine.run(1.1f);
        // From level 0, LeftArrow wraps to the last of the five levels.
        press(KeyCode.LeftArrow);
        Assert.Equal(4, manager.currentLevel);
        // Switching levels by key saves no time.
        Assert.Equal(0, PlayerPrefs.GetFloat("lev0HS"));
        press(KeyCode.RightArrow);
        Assert.Equal(0, manager.currentLevel);
        // Alpha2 is followed only 0.3 s later by Alpha3; the level ends on Alpha3's choice, index
        // 2.
        Input.keysDown.Add(KeyCode.Alpha2);
        Engine.run(0.3f);
        press(KeyCode.Alpha3);
        Assert.Equal(2, manager.currentLevel);
        Assert.Equal(new[] { false, false, true, false, false }, manager.levelGOs.Select(level => level.gameObject.activeSelf));
    }

    [Fact]
    public void CanvasesShowTimesAsMinutesAndSecondsToTheMillisecond()
    {
        StartLevelCanvas start = GameUtility.Instance.startLevelCanvas;
        EndLevelCanvas end = GameUtility.Instance.endLevelCanvas;
        // 75.4567 s is 1 min 15.4567 s, rounded to 15.457; 125.5 s becomes "2m 5.5s" with no
        // padding or trailing zeros.
        start.updateBestTime(75.4567f);
        end.updateBestTime(75.4567f);
        start.updateYourTime(125.5f);
        end.updateYourTime(125.5f);
        Assert.Equal("Best Time: 1m 15.457s", start.bestTime.text);
        Assert.Equal("Best Time: 1m 15.457s", end.bestTime.text);
        Assert.Equal("Your Time: 2m 5.5s", start.yourTime.text);
        Assert.Equal("Your Time: 2m 5.5s", end.yourTime.text);
    }

    [Fact]
    public void BothMenuButtonsRecenterAndSaveTheRigOnlyWhileTheMazeIsHidden()
    {
        Player rig = manager.player_SteamVR;
        Engine.run(1.1f);
        rig.head.position = new Vector3(0.5f, 1.5f, 0);
        rig.head.eulerAngles = new Vector3(0, 90, 0);
        // Both menu buttons are held together in a single frame.
        Input.buttonsHeld.UnionWith(new[] { "Left_Menu", "Right_Menu" });
        Engine.frame();
        // With the head at (0.5, 1.5, 0) turned 90°, recentring moves the rig to (1, 0, 0.5) and
        // leaves the head at (1, 1.5, 1).
        Assert.Equal(new Vector3(1, 0, 0.5f), rig.transform.position);
        Assert.InRange((rig.head.position - new Vector3(1, 1.5f, 1)).sqrMagnitude, 0, 1e-6f);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("zPos"));

        handsTo(leftPad, rightPad);
        // The pads are held 0.8 s, so the maze is showing and the buttons must be ignored.
        Engine.run(0.8f);
        rig.head.position = new Vector3(3, 1.5f, 3);
        Input.buttonsHeld.UnionWith(new[] { "Left_Menu", "Right_Menu" });
        Engine.frame();
        Assert.Equal(new Vector3(1, 0, 0.5f), rig.transform.position);

        // A rebuilt scene reads the saved position back from PlayerPrefs.
        Program.buildScene();
        Engine.run(0.1f);
        Assert.Equal(new Vector3(1, 0, 0.5f), GameUtility.Instance.player.transform.position);
    }

    [Fact]
    public void LowerHealthQuickensTheHeartbeatAndHostDeathStopsIt()
    {
        // The spawner is disabled so no antibody changes health during the heartbeat checks.
        Object.FindObjectOfType<AntibodySpawner>().gameObject.SetActive(false);
        Heartbeat heart = Object.FindObjectOfType<Heartbeat>();
        Engine.run(1.1f);
        manager.player_SteamVR.rightVirus.currentHealth = 1.5f;
        Engine.run(1.1f);
        // With the right virus at 1.5 health the rate is 150, and the shader's _Frequency global
        // matches it.
        Assert.Equal(150, heart.heartRate, 3);
        Assert.Equal(150, Shader.globals["_Frequency"], 3);
        int beats = lines("Heartbeat/Beat");
        Engine.run(2);
        // At 150 beats per minute, 2 s holds 5 beats; 4 is accepted for a beat falling on the
        // window edge.
        Assert.InRange(lines("Heartbeat/Beat") - beats, 4, 5);

        heart.HostDeath();
        // The 0.2 s pause lets a beat already scheduled finish before counting resumes.
        Engine.run(0.2f);
        beats = lines("Heartbeat/Beat");
        Engine.run(2);
        Assert.Equal(beats, lines("Heartbeat/Beat"));
        Assert.Equal(1, lines("Heartbeat/Death"));
    }

    [Fact]
    public void ABeatPlaysAfterItsDelayAndIsGoneAfterItsLifespan()
    {
        // The first frame creates a beat object.
        Engine.frame();
        BeatSoundPrefab beat = Object.FindObjectOfType<BeatSoundPrefab>();
        Engine.run(0.1f);
        Assert.Equal(0, lines("Heartbeat/Beat"));
        Engine.run(0.1f);
        // The beat sounds between 0.1 and 0.2 s, and the object is destroyed between 1.0 and 1.1
        // s.
        Assert.Equal(1, lines("Heartbeat/Beat"));
        Engine.run(0.8f);
        Assert.False(beat == null);
        Engine.run(0.1f);
        Assert.True(beat == null);
    }

    [Fact]
    public void HealthDrivesTheVirusesAndReinitsItsLevelOnceAtZero()
    {
        Engine.run(1.1f);
        Health health = Object.FindObjectOfType<Health>();
        Virus left = manager.player_SteamVR.leftVirus;
        // Even with following turned off, one frame places the virus at the hand, and the health
        // value feeds the material's _Progress.
        left.following = false;
        manager.player_SteamVR.handLeft.position = new Vector3(0, 2, 0);
        health.health[0] = 0.5f;
        Engine.frame();
        Assert.InRange((left.transform.position - new Vector3(0, 2, 0)).sqrMagnitude, 0, 1e-6f);
        Assert.Equal(0.5f, left.GetComponent<MeshRenderer>().material.floats["_Progress"]);

        left.currentHealth = 1;
        health.health[0] = 0;
        Engine.frame();
        // Health reaching 0 reinitialises the level and restores 3 health once; the next frame
        // leaves the lowered health alone.
        Assert.Equal(3, left.currentHealth);
        left.currentHealth = 1;
        Engine.frame();
        Assert.Equal(1, left.currentHealth);
    }

    [Fact]
    public void OrbitFacesItsTargetAndDriftsAlongWorldX()
    {
        orbit orbiter = Object.FindObjectOfType<orbit>();
        Vector3 start = orbiter.transform.position;
        Engine.run(1);
        // The orbiter moves one unit along world x per second.
        Assert.InRange((start + Vector3.right - orbiter.transform.position).sqrMagnitude, 0, 1e-6f);
        foreach (Transform facing in new[] { orbiter.transform, orbiter.child })
        {
            Vector3 d = orbiter.target.position - facing.position;
            // Yaw is atan2(dx, dz); pitch is negated because in Unity a positive x angle tilts
            // down. Both are checked to within 0.5°.
            Assert.Equal(System.Math.Atan2(d.x, d.z) * 180 / System.Math.PI, facing.eulerAngles.y, 0.5);
            Assert.Equal(-System.Math.Atan2(d.y, System.Math.Sqrt(d.x * d.x + d.z * d.z)) * 180 / System.Math.PI, facing.eulerAngles.x, 0.5);
        }
    }
}
