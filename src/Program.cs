/*
 * Runs the game without a headset: it builds one fixed scene in code, then reads standard input
 * one line at a time until input ends or a line is just "quit". Each line is split on spaces and
 * passed to command, which moves a hand of GameUtility's player, queues keys and buttons into
 * Input, or advances game time through Engine.run. Any other line is reported as unknown. No frame
 * runs between commands, so queued keys and a moved hand only have an effect once a later wait
 * runs at least one frame, and Engine empties the key and button sets after each frame.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the host's part. It builds the scene in code, runs its frames and reads one
/// command a line in place of the VR controllers and the keyboard.
/// </summary>
public static class Program
{
    public static void Main()
    {
        buildScene();
        string line;
        while ((line = System.Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // RemoveEmptyEntries makes repeated spaces act as one separator, so a blank or
            // spaces-only line gives an empty array, which command rejects and which is then
            // reported as unknown.
            if (!command(line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries)))
            {
                System.Console.WriteLine("unknown command: " + line);
            }
        }
    }

    /// <summary>
    /// left X Y Z, right X Y Z: moves a hand of the active rig; press NAME...: keys down and buttons
    /// held during the next frame; wait SECONDS: runs that much game time.
    /// </summary>
    static bool command(string[] words)
    {
        if (words.Length == 0)
        {
            return false;
        }
        // Every word after the first is parsed with the invariant culture, so "1.5" reads the same
        // on any machine; a word that is not a number becomes NaN, which lets the next line test
        // them all at once, e.g. "left 0 1.2 x" gives [0, 1.2, NaN] and is refused.
        float[] numbers = words.Skip(1).Select(word => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : float.NaN).ToArray();
        bool allNumbers = !numbers.Any(float.IsNaN);
        if ((words[0] == "left" || words[0] == "right") && allNumbers && numbers.Length == 3)
        {
            // The hand moved belongs to whichever Player GameUtility.Instance.player holds at this
            // moment. Only the hand's transform is set; its virus is a sibling, not a child, so it
            // catches up in its own Update during the next frame that runs.
            Player player = GameUtility.Instance.player;
            (words[0] == "left" ? player.handLeft : player.handRight).position = new Vector3(numbers[0], numbers[1], numbers[2]);
            return true;
        }
        if (words[0] == "wait" && allNumbers && numbers.Length == 1)
        {
            // Seconds become a whole number of 1/90 s frames: "wait 0.5" runs 45 frames, while a
            // value below about 0.0056 s, or a negative one, runs none.
            Engine.run(numbers[0]);
            return true;
        }
        // Only needs at least one name; numbers has one entry per word after the first, so its
        // length counts the names whether or not they parse.
        if (words[0] == "press" && numbers.Length > 0)
        {
            foreach (string name in words.Skip(1))
            {
                // Enum.IsDefined is case-sensitive: "Alpha1" becomes a key pressed in the next
                // frame, while "alpha1" or any other word, numbers included, becomes a held button
                // name.
                if (System.Enum.IsDefined(typeof(KeyCode), name))
                {
                    Input.keysDown.Add(System.Enum.Parse<KeyCode>(name));
                }
                else
                {
                    Input.buttonsHeld.Add(name);
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds the scene that the engine would load, as a new scene. GameUtility and GameManager come
    /// first, so that their Start runs before the others'.
    /// </summary>
    public static void buildScene()
    {
        // reset destroys the previous scene's objects and sets time back to 0; UnitySingleton's
        // cached instances from that scene then compare equal to null, so Instance looks up the
        // new ones.
        Engine.reset();
        GameUtility utility = make("GameUtility", null).AddComponent<GameUtility>();
        GameManager manager = make("GameManager", null).AddComponent<GameManager>();
        utility.gameManager = manager;
        Transform headStartPos = make("HeadStartPos", null, 1, 1.5f, 1).transform;
        manager.player_SteamVR = rig("Rig_SteamVR", headStartPos);
        manager.player_Rift = rig("Rig_Rift", headStartPos);
        // Levels 0 to 4 are each given a Health that watches the SteamVR rig's viruses and hands;
        // the Rift rig is never passed in here.
        for (int i = 0; i < 5; i++)
        {
            manager.levelGOs.Add(level(i, manager.player_SteamVR));
        }

        utility.startLevelCanvas = make("StartLevelCanvas", null).AddComponent<StartLevelCanvas>();
        utility.startLevelCanvas.yourTime = text("YourTime", utility.startLevelCanvas);
        utility.startLevelCanvas.bestTime = text("BestTime", utility.startLevelCanvas);
        utility.startLevelCanvas.newBestTime = text("NewBestTime", utility.startLevelCanvas);
        utility.endLevelCanvas = make("EndLevelCanvas", null).AddComponent<EndLevelCanvas>();
        utility.endLevelCanvas.returnToStart = text("ReturnToStart", utility.endLevelCanvas);
        utility.endLevelCanvas.yourTime = text("YourTime", utility.endLevelCanvas);
        utility.endLevelCanvas.bestTime = text("BestTime", utility.endLevelCanvas);
        utility.endLevelCanvas.newBestTime = text("NewBestTime", utility.endLevelCanvas);

        Heartbeat heartbeat = make("Heartbeat", null, 0, 1, 3).AddComponent<Heartbeat>();
        heartbeat.alive = true;
        heartbeat.death = make("Death", heartbeat.transform).AddComponent<AudioSource>();
        // The Beat object leaves the scene through Engine.prefab before its components are added,
        // so it never gets Start or Update itself and serves only as a template carrying a 0.1
        // delay and a lifespan of 1.
        heartbeat.beatAudioPrefab = Engine.prefab(new GameObject("Beat"));
        BeatSoundPrefab beat = heartbeat.beatAudioPrefab.AddComponent<BeatSoundPrefab>();
        beat.delayedAudio = heartbeat.beatAudioPrefab.AddComponent<AudioSource>();
        beat.delay = 0.1f;
        heartbeat.beatAudioPrefab.AddComponent<AutoDelete>().lifespan = 1;

        AntibodySpawner spawner = make("AntibodySpawner", null, 0, 1, 4).AddComponent<AntibodySpawner>();
        // The Antibody template is likewise out of the scene; its 0.05 collider matches a virus's
        // 0.05, so the engine reports a collision once their centres come within 0.1 of each
        // other.
        spawner.antibodyPrefab = Engine.prefab(new GameObject("Antibody")).AddComponent<Antibody>();
        spawner.antibodyPrefab.followVirus = true;
        spawner.antibodyPrefab.gameObject.AddComponent<Rigidbody>();
        spawner.antibodyPrefab.gameObject.AddComponent<Collider>().radius = 0.05f;

        orbit orbiter = make("Orbit", null, -2, 1, 3).AddComponent<orbit>();
        orbiter.target = heartbeat.transform;
        orbiter.child = make("OrbitChild", orbiter.transform, -2, 2, 3).transform;
    }

    static GameObject make(string name, Transform parent, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        // The parent is set before the position, and Transform.position is in world coordinates,
        // so the numbers passed to make are world positions, not offsets from the parent.
        go.transform.position = new Vector3(x, y, z);
        return go;
    }

    static Text text(string name, Component canvas) => make(name, canvas.transform).AddComponent<Text>();

    static Player rig(string name, Transform headStartPos)
    {
        Player player = make(name, null).AddComponent<Player>();
        player.headStartPos = headStartPos;
        player.head = make("Head", player.transform, 0, 1.5f, 0).transform;
        player.handLeft = make("LeftHand", player.transform, -0.5f, 1, 0).transform;
        player.handRight = make("RightHand", player.transform, 0.5f, 1, 0).transform;
        player.leftVirus = virus("LeftVirus", player.handLeft);
        player.rightVirus = virus("RightVirus", player.handRight);
        return player;
    }

    static Virus virus(string name, Transform hand)
    {
        // The virus sits under the rig beside its hand rather than under it, and starts at the
        // hand's world position; its Rigidbody and 0.05 collider let the engine report its
        // contacts.
        GameObject go = make(name, hand.parent);
        go.transform.position = hand.position;
        go.AddComponent<MeshRenderer>().material = new Material(name);
        go.AddComponent<Rigidbody>();
        go.AddComponent<Collider>().radius = 0.05f;
        Virus virus = go.AddComponent<Virus>();
        virus.hand = hand;
        virus.oof = make("oof", go.transform).AddComponent<AudioSource>();
        return virus;
    }

    /// <summary>
    /// Every level's pads stand at the same place: the left one at (-0.3, 1, 0.5), the right one at
    /// (0.3, 1, 0.5).
    /// </summary>
    static GameLevel level(int number, Player player)
    {
        GameLevel level = make("Level_" + number, null).AddComponent<GameLevel>();
        level.maze = make("Maze", level.transform);
        level.startLocationParent = make("Pads", level.transform);
        level.leftStartLocationMaterial = new Material("LeftPad");
        level.rightStartLocationMaterial = new Material("RightPad");
        level.inStartLocationMaterial = new Material("InStart");
        level.leftStartLocation = pad("LeftPad", level, -0.3f, level.leftStartLocationMaterial);
        level.rightStartLocation = pad("RightPad", level, 0.3f, level.rightStartLocationMaterial);
        level.startCanvasLocation = make("StartCanvasLocation", level.transform, -1, 1.5f, 1).transform;
        level.endCanvasLocation = make("EndCanvasLocation", level.transform, 1, 1.5f, 1).transform;

        Health health = make("Health", level.transform).AddComponent<Health>();
        // The arrays pair by index: entry 0 holds the left virus, the left hand and a health of 1,
        // and entry 1 holds the right ones.
        health.hands = new[] { player.leftVirus, player.rightVirus };
        health.goal = new[] { player.handLeft, player.handRight };
        health.health = new float[] { 1, 1 };
        health.gl = level;
        return level;
    }

    static MeshRenderer pad(string name, GameLevel level, float x, Material material)
    {
        GameObject go = make(name, level.startLocationParent.transform, x, 1, 0.5f);
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        renderer.material = material;
        // A trigger sphere of 0.1 around the pad; with a virus's 0.05 it fires once the centres
        // are within 0.15, e.g. a left virus at (-0.3, 1, 0.6) is 0.1 away and enters.
        Collider trigger = go.AddComponent<Collider>();
        trigger.isTrigger = true;
        trigger.radius = 0.1f;
        StartLocation startLocation = go.AddComponent<StartLocation>();
        startLocation.level = level;
        // The side follows the sign of x: -0.3 gives left and 0.3 gives right; a pad at x = 0
        // would count as right.
        startLocation.left = x < 0;
        return renderer;
    }
}
