/*
 * Plays whole races through Play and checks the race rules: the countdown, kart handling,
 * checkpoint order, lap counting, race position, resets, the results list and bot behaviour. Rolls
 * counts the cave command messages in the captured console log, and the tests compare that count
 * before and after a lap. Play.Drive steers round the track until a condition holds and returns
 * whether it did, so each Drive is wrapped in Assert.True to fail if the kart never arrives in
 * time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests
{
    [Fact]
    public void ReturnCountsDownWithBeepsThenGoStartsRacersMusicAndClock()
    {
        var play = new Play();
        StartManager start = Play.Find<StartManager>();
        GameAudioManager audio = Play.Find<GameAudioManager>();
        play.Run("hold UpArrow 1");
        Assert.True(start.startScreenPanel.activeSelf);
        Assert.False(play.Kart.enabled);
        Assert.All(start.botScripts, b => Assert.False(b.enabled));
        // Before Return the racers are disabled, so holding Up leaves the kart at speed 0.
        Assert.Equal(0f, play.Kart.current_speed);

        play.Run("press Return");
        Assert.False(start.startScreenPanel.activeSelf);
        Assert.Equal("3", start.countdownText.text);
        play.Run("wait 1");
        Assert.Equal("2", start.countdownText.text);
        play.Run("wait 1");
        Assert.Equal("1", start.countdownText.text);
        Assert.False(audio.musicSource.isPlaying);
        Assert.False(start.analogClock.isRunning);
        play.Run("wait 1");
        Assert.Equal("GO!", start.countdownText.text);
        // The countdown plays one beep per number and then one go sound, in that order; music and
        // the analog clock wait for GO.
        Assert.Equal(new[] { "Beep", "Beep", "Beep", "Go" }, audio.sfxSource.oneShots.Select(c => c.name));
        Assert.True(audio.musicSource.isPlaying);
        Assert.True(play.Kart.enabled && start.botScripts.All(b => b.enabled));
        Assert.True(start.analogClock.isRunning);
        play.Run("wait 1");
        Assert.False(start.countdownText.gameObject.activeSelf);
        Assert.Equal("00:01", start.analogClock.GetFormattedTime().Substring(0, 5));

        var withoutCountdownText = new Play();
        // A second Play with the countdown text removed must still enable the kart and start the
        // clock, so the countdown cannot depend on that text.
        Play.Find<StartManager>().countdownText = null;
        withoutCountdownText.StartRace();
        Assert.True(withoutCountdownText.Kart.enabled && Play.Find<StartManager>().analogClock.isRunning);
    }

    [Fact]
    public void KartAcceleratesReversesSteersDriftsAndIsFrozenByKnockout()
    {
        var play = new Play();
        Player kart = play.Kart;
        play.StartRace();
        play.Run("hold UpArrow 1");
        Assert.InRange(kart.current_speed, 40f, kart.desiredMaxSpeed);
        Assert.Equal(0.5f, kart.transform.position.y, 1);
        Assert.True(kart.isGrounded);
        Input.SetKey(KeyCode.UpArrow, true);
        play.Run("hold RightArrow 0.5");
        Assert.InRange(kart.transform.eulerAngles.y, 20f, 40f);
        Assert.True(kart.kartBody.localEulerAngles.z > 340f);
        Input.SetKey(KeyCode.RightArrow, true);
        play.Run("wait 0.1");
        Assert.Equal(30f, kart.steerHubs[0].localEulerAngles.z, 1);
        Assert.False(kart.isDrifting);
        Input.SetKey(KeyCode.Space, true);
        play.Run("wait 0.2");
        Assert.True(kart.isDrifting);
        Input.SetKey(KeyCode.Space, false);
        Input.SetKey(KeyCode.RightArrow, false);
        play.Run("hold UpArrow 0.1");
        Assert.False(kart.isDrifting);

        // Knockout lasts between 1.9 and 2.4 seconds: speed stays 0 while Up is held for 1.9, and
        // half a second later the kart is free and going faster than 5.
        play.Run("call ApplyKnockout", "hold UpArrow 1.9");
        Assert.True(kart.isKnockedOut);
        Assert.Equal(0f, kart.current_speed);
        play.Run("hold UpArrow 0.5");
        Assert.False(kart.isKnockedOut);
        Assert.True(kart.current_speed > 5f);

        // Four seconds of DownArrow take the speed below -20, so reverse is shown as negative
        // speed.
        play.Run("hold DownArrow 4");
        Assert.True(kart.current_speed < -20f);
    }

    [Fact]
    public void ThreeLapsFinishTheRaceAndTheResultsListEveryRacerByFinish()
    {
        var play = new Play();
        StartManager start = Play.Find<StartManager>();
        play.StartRace();
        int rolls = Rolls(play);
        Assert.True(play.Drive(40f, () => play.Kart.currentLap > 1));
        // Each completed lap adds exactly one cave command line to the log.
        Assert.Equal(rolls + 1, Rolls(play));
        Assert.True(play.Drive(40f, () => play.Kart.currentLap > start.maxLaps));
        Assert.Equal(rolls + 2, Rolls(play));
        Assert.False(play.Kart.enabled);
        Assert.False(start.resultsPanel.activeSelf);
        play.Run("wait 2.1");
        Assert.True(start.resultsPanel.activeSelf);
        string[] rows = start.resultsListText.text.Split("\n\n", System.StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(4, rows.Length);
        string playerRow = rows.Single(r => r.Contains(play.Kart.playerName));
        // The player's row ends with its finish time, placed by the pos rich-text tag.
        Assert.Matches(@"<pos=70%>0\d:\d\d\.\d\d$", playerRow);
        play.Run("wait 30");
        rows = start.resultsListText.text.Split("\n\n", System.StringSplitOptions.RemoveEmptyEntries);
        Assert.DoesNotContain("--:--.--", start.resultsListText.text);
        // After 30 more seconds every racer has a time, and the rows are ordered by raceScore,
        // highest first; each name is read between a three-character prefix and the pos tag.
        Assert.Equal(start.botScripts.Concat(new[] { play.Kart }).OrderByDescending(r => r.raceScore).Select(r => r.playerName), rows.Select(r => r.Substring(3, r.IndexOf(" <pos") - 3)));
    }

    [Fact]
    public void CheckpointsCountOnlyInOrderAndTheFinishOnlyAfterAllOfThem()
    {
        var play = new Play();
        play.StartRace();
        // Reversing for 3.5 s takes the kart behind the start, and lastCheckpoint stays 0.
        play.Run("hold DownArrow 3.5");
        Assert.True(play.Kart.transform.position.z < -36f);
        Assert.Equal(0, play.Kart.lastCheckpoint);
        Assert.True(play.Drive(20f, () => play.Kart.lastCheckpoint == 1));
        Assert.Equal(1, play.Kart.currentLap);
        Assert.True(play.Drive(20f, () => play.Kart.lastCheckpoint == 3));
        Assert.True(play.Drive(20f, () => play.Kart.currentLap == 2));
        // Crossing the finish starts lap 2 and resets lastCheckpoint to 0.
        Assert.Equal(0, play.Kart.lastCheckpoint);
    }

    [Fact]
    public void PositionComesFromLapCheckpointAndDistanceToTheNextCheckpoint()
    {
        var play = new Play();
        StartManager start = Play.Find<StartManager>();
        play.Run("wait 0.1");
        Assert.Equal("1st", start.positionText.text);
        play.Run("press Return", "wait 6");
        // With the player left still through the countdown and three seconds more, it is last of
        // four.
        Assert.Equal("4th", start.positionText.text);
        Player[] racers = start.botScripts.Append(play.Kart).ToArray();
        // Score = lap × 10000 + lastCheckpoint × 1000 − the distance to the checkpoint position at
        // index lastCheckpoint. For example, lap 2 at checkpoint 1, 40 units away, gives 20000 +
        // 1000 − 40 = 20960.
        Assert.All(racers, r => Assert.Equal(r.currentLap * 10000f + r.lastCheckpoint * 1000f - Vector3.Distance(r.transform.position, start.checkpointPositions[r.lastCheckpoint].position), r.raceScore, 1));
    }

    [Fact]
    public void RPutsThePlayerBackStoppedAtItsLastCheckpointAndAStuckBotIsPutBack()
    {
        var play = new Play();
        Transform finish = Play.Named("Finish").transform;
        Player bot = play.Bot(2);
        Vector3 grid = bot.transform.position;
        var wall = new GameObject("Wall");
        // A wall 24 units wide, 8 ahead of bot 2's grid spot, blocks that bot so its stuck check
        // fires.
        wall.transform.position = grid + new Vector3(0f, 1f, 8f);
        wall.AddComponent<BoxCollider>().size = new Vector3(24f, 3f, 1f);
        play.StartRace();
        play.Run("hold UpArrow 1.2", "press R");
        // With no checkpoint passed, R puts the kart 1.5 above the finish, facing the finish's
        // yaw, with speed 0.
        Assert.True(Vector3.Distance(finish.position + Vector3.up * 1.5f, play.Kart.transform.position) < 0.1f);
        Assert.Equal(finish.eulerAngles.y, play.Kart.transform.eulerAngles.y, 1);
        Assert.Equal(0f, play.Kart.current_speed);

        // Advances frames until the reset message appears, at most 300, which is five seconds at
        // the 60 frames per second that Drive assumes.
        for (int frame = 0; frame < 300 && !play.Log.ToString().Contains("Bot Mlynář se resetuje"); frame++) PlayerLoop.Frame();
        Assert.Contains("Bot Mlynář se resetuje! Důvod: Fyzicky zaseknutý o překážku", play.Log.ToString());
        Assert.True(Vector3.Distance(grid + Vector3.up * 1.5f, bot.transform.position) < 0.1f);
        Assert.Equal(0f, bot.current_speed);
    }

    [Fact]
    public void BotsFollowTheWaypointsTakeBothBranchesDriftRubberBandAndUseUpgrades()
    {
        var play = new Play();
        StartManager start = Play.Find<StartManager>();
        BotBrain[] brains = start.botScripts.Select(b => b.GetComponent<BotBrain>()).ToArray();
        var targets = new System.Collections.Generic.HashSet<string>();
        bool drifted = false, usedUpgrade = false;
        play.StartRace();
        for (int frame = 0; frame < 60 * 25; frame++)
        {
            PlayerLoop.Frame();
            foreach (BotBrain b in brains) targets.Add(b.currentTargetNode.name);
            drifted |= start.botScripts.Any(b => b.isDrifting);
            usedUpgrade |= start.botScripts.Any(b => b.GetComponent<Upgrade_Chrt>().isUpgradeActive || b.GetComponent<Upgrade_Jesterka>().isUpgradeActive || b.GetComponent<Upgrade_Kanec>().isUpgradeActive);
        }
        Assert.All(start.botScripts, b => Assert.True(b.currentLap >= 2));
        Assert.Contains("Waypoint90", targets);
        Assert.Contains("Waypoint90Outer", targets);
        Assert.True(drifted);
        Assert.True(usedUpgrade);
        // With the player never moving, every bot leads by more than 600 score and its throttle is
        // capped at letPlayerCatchUp.
        Assert.All(start.botScripts, b => Assert.True(b.raceScore - play.Kart.raceScore > 600f && b.vInput <= brains[0].letPlayerCatchUp));
    }

    /// <summary>
    /// Split yields one more piece than there are matches, hence the minus one.
    /// </summary>
    static int Rolls(Play play) => play.Log.ToString().Split("[JESKYNĚ] Posílám").Length - 1;
}
