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
        Assert.Equal(new[] { "Beep", "Beep", "Beep", "Go" }, audio.sfxSource.oneShots.Select(c => c.name));
        Assert.True(audio.musicSource.isPlaying);
        Assert.True(play.Kart.enabled && start.botScripts.All(b => b.enabled));
        Assert.True(start.analogClock.isRunning);
        play.Run("wait 1");
        Assert.False(start.countdownText.gameObject.activeSelf);
        Assert.Equal("00:01", start.analogClock.GetFormattedTime().Substring(0, 5));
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

        play.Run("call ApplyKnockout", "hold UpArrow 1.9");
        Assert.True(kart.isKnockedOut);
        Assert.Equal(0f, kart.current_speed);
        play.Run("hold UpArrow 0.5");
        Assert.False(kart.isKnockedOut);
        Assert.True(kart.current_speed > 5f);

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
        Assert.Matches(@"<pos=70%>0\d:\d\d\.\d\d$", playerRow);
        Assert.True(play.Drive(0f) || true);
        play.Run("wait 30");
        rows = start.resultsListText.text.Split("\n\n", System.StringSplitOptions.RemoveEmptyEntries);
        Assert.DoesNotContain("--:--.--", start.resultsListText.text);
        Assert.Equal(start.botScripts.Concat(new[] { play.Kart }).OrderByDescending(r => r.raceScore).Select(r => r.playerName), rows.Select(r => r.Substring(3, r.IndexOf(" <pos") - 3)));
    }

    static int Rolls(Play play) => play.Log.ToString().Split("[JESKYNĚ] Posílám").Length - 1;
}
