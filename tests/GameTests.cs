/*
 * Drives the game through Program.Start and Program.Command, the same calls the console host
 * makes, and checks both the printed lines and the fields of the players' components. Each test
 * gets a new instance, whose constructor sends the console to a buffer and resets the game, so
 * every test begins on the start screen. Do then empties the buffer, runs the commands and returns
 * only their lines. Most tests open with Round, which loads the map, adds two players and runs two
 * frames. Parallel runs are turned off because the scene, the connections and the console are
 * shared static state.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/**
 * One short test for each thing the game does, then the rules they rest on, each driven through
 * the example's own start and commands from a fresh start.
 */
public class GameTests
{
    /// <summary>
    /// Collects every printed line: sounds, script logs, caught script exceptions and "Cannot do"
    /// lines.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // The console is redirected before Start, so nothing from the reset reaches the real
        // console.
        Console.SetOut(output);
        Program.Start();
    }

    /** Runs the commands and returns what they printed. */
    string Do(params string[] commands)
    {
        // Cleared first so the result holds only these commands' lines; Do() with no commands only
        // clears.
        output.GetStringBuilder().Clear();
        foreach (var command in commands)
            Program.Command(command);
        return output.ToString();
    }

    /** Start, host, join and two frames: the round runs and the bomb is out. */
    string Round() => Do("click Start", "host", "join", "wait 0.04");

    /// <summary>
    /// Throws when no active player has the id, which fails the test.
    /// </summary>
    static GameObject P(int id) => Program.Player(id);

    static T Of<T>(int id) => P(id).GetComponent<T>();

    /// <summary>
    /// Holds only while exactly one of the two players has the bomb: player 1 if it does, otherwise
    /// player 2.
    /// </summary>
    static int Holder() => Of<BallMover>(1).hasBomb ? 1 : 2;

    static string TextOf(string name) => GameObject.Find(name).GetComponent<Text>().text;

    /// <summary>
    /// Found by name, so it fails once the manager's object is gone or inactive.
    /// </summary>
    static GameManagerScript Manager => GameObject.Find("NetManager").GetComponent<GameManagerScript>();

    /// <summary>
    /// The bomb must sit 2 units above the holder, to 3 decimal places; the prefab is outside the
    /// scene, so the tag finds only the clone.
    /// </summary>
    static void AssertBombAbove(int id) =>
        Assert.Equal(0, Vector3.Distance(P(id).transform.position + new Vector3(0, 2, 0), GameObject.FindGameObjectWithTag("Bombe").transform.position), 3);

    [Fact]
    public void StartPlaysClickAndLoadsMap()
    {
        // The click is played on the Start button's own source before the map loads.
        Assert.Contains("Start: play click", Do("click Start"));
        Assert.Equal("AudioOnlyMap", SceneManager.active);
    }

    [Fact]
    public void QuitButtonAndExitGameActionQuit()
    {
        Assert.Contains("Quit: play click", Do("click Quit"));
        Assert.True(Application.quit);
        // Start resets Application.quit, so the exit game action is checked on its own.
        Program.Start();
        Do("exitgame");
        Assert.True(Application.quit);
    }

    [Fact]
    public void JoinGivesIdsInOrderAndKeepsOwnListeners()
    {
        // Ids are given in joining order, and the scene camera's listener is off once players are
        // in.
        Round();
        Assert.Equal(new[] { 1, 2 }, Manager.players);
        Assert.False(GameObject.Find("Main Camera").GetComponent<AudioListener>().enabled);
        foreach (var player in new[] { P(1), P(2) })
        {
            // Each spawn lies within x -7 to 7 and z -6 to 5, never at x 0.
            Assert.InRange(player.transform.position.x, -7, 7);
            Assert.InRange(player.transform.position.z, -6, 5);
            Assert.NotEqual(0, player.transform.position.x);
            // The camera and listener are found through the child linked by its parent.
            Assert.True(player.GetComponentInChildren<Camera>().enabled);
            Assert.True(player.GetComponentInChildren<AudioListener>().enabled);
        }
    }

    [Fact]
    public void LeaveDropsIdAndLabelAndBringsBackSceneListener()
    {
        Round();
        var own = P(1).GetComponentInChildren<AudioListener>();
        // Player 2 leaves: its id and the label go, the listener of player 1 is off and the scene
        // camera's listener is back on.
        Do("disconnect 2");
        Assert.Equal(new[] { 1 }, Manager.players);
        Assert.Equal("", TextOf("PlayerText"));
        Assert.False(own.enabled);
        Assert.True(GameObject.Find("Main Camera").GetComponent<AudioListener>().enabled);
    }

    [Fact]
    public void WalksAlongFacingAndTurns()
    {
        Round();
        var from = P(1).transform.position;
        // Speed 5 for 50 frames of 0.02 s gives 5 units along z.
        Assert.Contains("Player 1: play steps", Do("move 1 0 1", "wait 1"));
        Assert.Equal(5, P(1).transform.position.z - from.z, 1);
        Assert.Contains("Player 1: play breathing", Do("move 1 0 0", "look 1 9 0", "wait 1"));
        // After the look input, the player faces 90 degrees about Y.
        Assert.Equal(90, P(1).transform.rotation.eulerAngles.y, 1);
        from = P(1).transform.position;
        Do("look 1 0 0", "move 1 0 1", "wait 1");
        // Facing 90 degrees, forward (0, 0, 1) turns into (sin 90, 0, cos 90) = (1, 0, 0), so the
        // same 5 units go along x.
        Assert.Equal(5, P(1).transform.position.x - from.x, 1);
    }

    [Fact]
    public void RunTogglesSpeedAndPitchAndStoppingEndsIt()
    {
        Round();
        var mover = Of<BallMover>(1);
        var steps = Of<AudioController>(1).sourceSteps;
        Do("run 1");
        // Running raises speed to 9 and step pitch to 1.2; a second run sets 5 and 1 again.
        Assert.Equal((9, 1.2f), (mover.speed, steps.pitch));
        Do("run 1");
        Assert.Equal((5, 1f), (mover.speed, steps.pitch));
        // A move of magnitude 0.1 ends the run, so the next run turns running on rather than off.
        Do("run 1", "move 1 0 0.1");
        Assert.Equal((5, 1f), (mover.speed, steps.pitch));
        Do("run 1");
        Assert.True(mover.isRunning);
    }

    [Fact]
    public void SoundsPlayOnTheirOwnPlayerAndOthersStepsAreRaised()
    {
        Round();
        // Player 2's steps play on its own object, not player 1's.
        Assert.Contains("Player 2: play steps", Do("move 2 1 0"));
        foreach (var id in new[] { 1, 2 })
            Assert.Equal((230, 0.72f), (Of<AudioController>(id).sourceSteps.priority, Of<AudioController>(id).sourceSteps.volume));
    }

    [Fact]
    public void BumpsCountAndSound()
    {
        Round();
        // A wall bump starts the "edge" sound on the player and ending the bump stops it.
        Assert.Contains("Player 1: play edge", Do("hit 1 wall"));
        Assert.Contains("Player 1: stop edge", Do("unhit 1 wall"));
        foreach (var tag in new[] { "obstacle", "cow", "chicken", "tractor", "well", "ducks", "radio", "anvil", "house" })
        {
            var said = Do("hit 1 " + tag);
            // Each object plays its own tag-named clip on itself, and the player plays clip4.
            Assert.Contains(tag + ": one shot " + tag, said);
            Assert.Contains("Player 1: one shot clip4", said);
        }
        // The ground makes no sound at all.
        Assert.Equal("", Do("hit 1 ground"));
        // Bumping a player gives clip0 for player 1 but clip6 when player 2 bumps player 1.
        Assert.Contains("Player 1: one shot clip0", Do("hit 1 player 2"));
        Assert.Contains("Player 2: one shot clip6", Do("hit 2 player 1"));
        // One wall and nine object bumps; bumps into players and the ground are not counted.
        Assert.Equal((1, 9), (Of<CollisionControl>(1).outerWallsCollisions, Of<CollisionControl>(1).objectCollisions));
    }

    [Fact]
    public void SandAndWaterChangeTheSteps()
    {
        Round();
        var steps = Of<AudioController>(1).sourceSteps;
        // A frame is run after entering, so OnTriggerStay also reaches the sand trigger.
        Do("enter 1 sand", "wait 0.02");
        Assert.True(Of<BallMover>(1).onSand);
        Assert.Equal("sand", steps.outputAudioMixerGroup.name);
        Do("exit 1 sand");
        Assert.False(Of<BallMover>(1).onSand);
        Assert.Null(steps.outputAudioMixerGroup);
        // Running and moving, entering water starts the splash and lowers step pitch to 0.7;
        // leaving restores the running pitch of 1.2.
        Assert.Contains("Player 1: play splash", Do("run 1", "move 1 0 1", "enter 1 water"));
        Assert.Equal(0.7f, steps.pitch);
        Assert.Contains("Player 1: stop splash", Do("exit 1 water"));
        Assert.Equal(1.2f, steps.pitch);
        // Entering an obstacle's trigger counts like bumping it.
        Do("enter 1 obstacle");
        Assert.Equal(1, Of<CollisionControl>(1).objectCollisions);
    }

    [Fact]
    public void ClockWaitsForTwoThenRunsAndEndsTheRound()
    {
        // With only the host in, a second passes and the clock stays at -1 with the cursor shown.
        Do("click Start", "host", "wait 1");
        var host = Of<TimerScript>(1);
        Assert.Equal(-1, host.timer);
        Assert.True(Cursor.visible);
        Do("join", "wait 1");
        // After the join the round length is 60 to 89 seconds, and both players read the same
        // clock.
        Assert.InRange(host.timeToGo, 60, 89);
        Assert.InRange(host.timer, 0.9, 1);
        Assert.Equal(host.timer, Of<TimerScript>(2).timer);
        Assert.False(Cursor.visible);
        // 90 seconds is past the longest round of 89, so both clocks read -2 and both players are
        // game over.
        Do("wait 90");
        Assert.Equal(-2, Of<TimerScript>(2).timer);
        Assert.True(Of<BallMover>(1).gameOver && Of<BallMover>(2).gameOver);
    }

    [Fact]
    public void OnePlayerGetsTheTickingBomb()
    {
        var said = Round();
        // The bomb is a clone of the prefab, ticking, with no warning yet.
        Assert.Contains("Bombe(Clone): play tick", said);
        Assert.DoesNotContain("warning", said);
        Assert.NotEqual(Of<BallMover>(1).hasBomb, Of<BallMover>(2).hasBomb);
        AssertBombAbove(Holder());
    }

    [Fact]
    public void SwitchHandsTheBombOverWithinFiveUnits()
    {
        Round();
        int from = Holder(), to = 3 - from;
        // 4 units apart is inside the hand over range of five.
        P(to).transform.position = P(from).transform.position + new Vector3(4, 0, 0);
        Do("switch " + from, "wait 0.02");
        Assert.True(Of<BallMover>(to).hasBomb);
        Assert.False(Of<BallMover>(from).hasBomb);
        Assert.Equal(1, Of<Switcher>(from).switchesCount);
        // Only one bomb is in the scene after the hand over, counted once for the giver.
        Assert.Single(GameObject.FindGameObjectsWithTag("Bombe"));
        AssertBombAbove(to);
    }

    [Fact]
    public void BombFollowsWarnsAndExplodesOnce()
    {
        Round();
        int from = Holder(), to = 3 - from;
        // The holder walks along x for 3 seconds, 150 frames, then stops, and the bomb stays
        // above.
        Do("move " + from + " 1 0", "wait 3", "move " + from + " 0 0");
        AssertBombAbove(from);
        P(to).transform.position = P(from).transform.position;
        // Both players on one spot, the switch plays the warning on the bomb.
        Assert.Contains("Bombe(Clone): one shot warning", Do("switch " + from, "wait 0.02"));
        var timer = Of<TimerScript>(1);
        // Up to 5.1 seconds before the end no explosion plays; the next 0.2 seconds plays it once,
        // and 10 more seconds add none.
        Assert.DoesNotContain("explosion", Do("wait " + (timer.timeToGo - timer.timer - 5.1f)));
        Assert.Contains("Bombe(Clone): one shot explosion", Do("wait 0.2"));
        Assert.DoesNotContain("explosion", Do("wait 10"));
    }

    [Fact]
    public void HudShowsPlayerTimeAndBombIcon()
    {
        Round();
        // The HUD is player 2's: its label, and a timer still empty after two frames.
        Assert.Equal("Player 2", TextOf("PlayerText"));
        Assert.Equal("", TextOf("Timer"));
        Do("wait 3.1");
        var timer = Of<TimerScript>(1);
        // After 3.1 seconds the timer shows the rounded time left, and the bomb icon shows only
        // while player 2 holds the bomb.
        Assert.Equal("Time left: " + Mathf.RoundToInt(timer.timeToGo - timer.timer) + "s", TextOf("Timer"));
        Assert.Equal(Of<BallMover>(2).hasBomb, GameObject.Find("bombimage").GetComponent<RawImage>().enabled);
    }

    [Fact]
    public void EndOfRoundShowsResultAndExitReturnsToStart()
    {
        Round();
        // Player 2 bumps one wall and two objects; player 1 keeps walking through the end of the
        // round.
        Do("hit 2 wall", "hit 2 cow", "hit 2 well", "move 1 0 1", "wait 90");
        var at = P(1).transform.position;
        Do("move 1 1 0", "wait 1");
        // After the end, input no longer moves the player and the steps stay silent.
        Assert.Equal(at, P(1).transform.position);
        Assert.False(Of<AudioController>(1).sourceSteps.isPlaying);
        Assert.True(GameObject.Find("PanelBack").GetComponent<Image>().enabled && GameObject.Find("Exit").GetComponent<Button>().enabled);
        Assert.Equal(Of<BallMover>(2).hasBomb ? "Loser!" : "Winner!", TextOf("WinnerText"));
        // The stats start with player 2's wall and object bumps, then its rounded time holding the
        // bomb, then 0.
        Assert.Equal("Stats: 1   2   " + Mathf.RoundToInt(Of<CollisionControl>(2).timeHeldBomb) + "   0", TextOf("StatsEnd"));
        // Exit works only now, with its Button enabled, and the start screen is built with a
        // single NetManager.
        Do("click Exit");
        Assert.Equal("StartScreen", SceneManager.active);
        Assert.Single(GameObject.scene, o => o.name == "NetManager");
    }

    [Fact]
    public void WallsLowerTheRadioInsideMaxDistanceOnly()
    {
        // One frame on the map: camera at z -20 and radio at z 20, with the wall and house between
        // them.
        Do("click Start", "wait 0.02");
        var radio = GameObject.Find("radio").GetComponent<AudioSource>();
        Assert.Equal(0.85, radio.volume, 3);
        Assert.Equal(0.999, radio.pitch, 4);
        // The radio is 40 units from the camera, past a maxDistance of 30, so the walls no longer
        // change its volume.
        radio.maxDistance = 30;
        radio.volume = 1;
        Do("wait 0.02");
        Assert.Equal(1, radio.volume);
    }

    [Fact]
    public void GateOpensAndCloses()
    {
        // The gate has no ButtonHandler, so the click reaches it as OnMouseDown.
        Do("click Start", "click Gate");
        Assert.Equal(90, GameObject.Find("Gate").transform.rotation.eulerAngles.y);
        Do("click Gate");
        Assert.Equal(0, GameObject.Find("Gate").transform.rotation.eulerAngles.y);
    }

    [Fact]
    public void PlayAudioDropsIdsPastTheClips()
    {
        Round();
        Do();
        // The player has clips 0 to 7, so id 8 prints nothing and id 6 plays clip6.
        Of<AudioController>(1).PlayAudio(8);
        Assert.Equal("", output.ToString());
        Of<AudioController>(1).PlayAudio(6);
        Assert.Contains("Player 1: one shot clip6", output.ToString());
    }

    [Fact]
    public void HandOverIsRefusedTooFarByAnotherOrToAHolder()
    {
        Round();
        int from = Holder(), to = 3 - from;
        P(to).transform.position = P(from).transform.position + new Vector3(6, 0, 0);
        // 6 units apart is past the range, and the refusal is logged.
        Assert.Contains("Too far away.", Do("switch " + from));
        // A direct call at that range is refused as well.
        Of<Switcher>(from).SwitchOwner(P(from), P(to));
        P(to).transform.position = P(from).transform.position;
        // The player without the bomb cannot hand it over.
        Do("switch " + to);
        // A call from the other player's Switcher, or one giving from a non-holder, changes
        // nothing.
        Of<Switcher>(to).SwitchOwner(P(from), P(to));
        Of<Switcher>(to).SwitchOwner(P(to), P(from));
        Assert.True(Of<BallMover>(from).hasBomb && !Of<BallMover>(to).hasBomb);
        Of<BallMover>(to).hasBomb = true;
        // A hand over to a player already marked as holder is refused, and no switch is counted
        // anywhere.
        Of<Switcher>(from).SwitchOwner(P(from), P(to));
        Assert.True(Of<BallMover>(from).hasBomb);
        Assert.Equal(0, Of<Switcher>(from).switchesCount + Of<Switcher>(to).switchesCount);
    }

    [Fact]
    public void WaterSplashFollowsMovementInside()
    {
        Round();
        // Standing still in water gives no splash; moving starts it and stopping ends it, with
        // step pitch left at 1.
        Assert.DoesNotContain("splash", Do("enter 1 water", "wait 0.02"));
        Assert.Contains("Player 1: play splash", Do("move 1 1 0", "wait 0.02"));
        Assert.Contains("Player 1: stop splash", Do("move 1 0 0", "wait 0.02"));
        Assert.Equal(1f, Of<AudioController>(1).sourceSteps.pitch);
    }
}
