/*
 * Checks what the HUD and the race manager show as state changes: the weather and upgrade icons,
 * the activation glow, sound, icon pop and speed lines, the cooldown pie, and the speed, time and
 * lap texts. The lap tests call the checkpoint and finish handlers by name, so they exercise the
 * ordering rule without steering the kart. The same rule shows in the lap text, the log and
 * StartManager's own lap count.
 */
using UnityEngine;
using Xunit;

public class HudTests
{
    [Fact]
    public void HudShowsWeatherHeldUpgradeActivationGlowSoundPopSpeedLinesAndCooldownPie()
    {
        var play = new Play();
        HUDManager hud = Play.Find<HUDManager>();
        play.Run("wait 0.1");
        Assert.Equal("ClearIcon", hud.weatherImage.sprite.name);
        Assert.False(hud.upgradeImage.enabled);
        Assert.False(hud.cooldownImage.gameObject.activeSelf);
        play.Run("call ChangeWeather Night", "wait 0.1");
        Assert.Equal("NightIcon", hud.weatherImage.sprite.name);
        play.StartRace();
        Cave.Take(play, UpgradeType.Hound);
        play.Run("wait 0.1");
        Assert.True(hud.upgradeImage.enabled);
        Assert.Equal("HoundIcon", hud.upgradeImage.sprite.name);
        Assert.False(hud.glowBackground.activeSelf);
        // E is held across two frames and then released; glow, speed lines, the single activation
        // sound and the icon pop are all checked with no wait, so they must appear within those
        // frames.
        Input.SetKey(KeyCode.E, true);
        PlayerLoop.Frame();
        PlayerLoop.Frame();
        Input.SetKey(KeyCode.E, false);
        Assert.True(hud.glowBackground.activeSelf);
        Assert.True(hud.speedLinesUI.activeSelf);
        Assert.Equal("Activation", Assert.Single(hud.activationAudioSource.oneShots).name);
        Assert.True(hud.upgradeImage.transform.localScale.x > 1.2f);
        play.Run("wait 0.3");
        Assert.Equal(Vector3.one, hud.upgradeImage.transform.localScale);
        play.Run("wait 3");
        Assert.False(hud.glowBackground.activeSelf || hud.speedLinesUI.activeSelf);
        Assert.True(hud.cooldownImage.gameObject.activeSelf);
        // The pie starts nearly full when the effect ends and empties over about ten seconds:
        // roughly half after 5 seconds, hidden after 10.
        Assert.InRange(hud.cooldownImage.fillAmount, 0.9f, 1f);
        play.Run("wait 5");
        Assert.InRange(hud.cooldownImage.fillAmount, 0.4f, 0.55f);
        play.Run("wait 5");
        Assert.False(hud.cooldownImage.gameObject.activeSelf);
    }

    [Fact]
    public void RaceHudShowsSpeedTimeAndLapsCountedFromCheckpointMessagesUntilTheFinish()
    {
        var play = new Play();
        RaceManager race = play.Kart.GetComponent<RaceManager>();
        play.StartRace();
        play.Run("hold UpArrow 1");
        Assert.Equal(Mathf.RoundToInt(play.Kart.current_speed) + " km/h", race.speedText.text);
        // Four seconds have passed: the three-second countdown plus one second held, so this timer
        // counts through the countdown.
        Assert.Matches(@"^00:04:\d\d\d$", race.timeText.text);
        Assert.Equal("Kolo: 1 / 3", race.lapText.text);
        play.Run("call HitCheckpoint 1", "call HitCheckpoint 2", "call HitCheckpoint 3", "call HitFinishLine", "wait 0.1");
        Assert.Equal("Kolo: 2 / 3", race.lapText.text);
        Assert.Contains("Nové kolo! Kolo: 2", play.Log.ToString());
        play.Run("call HitCheckpoint 1", "call HitCheckpoint 2", "call HitCheckpoint 3", "call HitFinishLine");
        play.Run("call HitCheckpoint 1", "call HitCheckpoint 2", "call HitCheckpoint 3", "call HitFinishLine", "wait 0.1");
        // The third full round ends the race, and the time text then stays frozen for the next
        // second.
        Assert.Equal("CÍL!", race.lapText.text);
        string time = race.timeText.text;
        play.Run("wait 1");
        Assert.Equal(time, race.timeText.text);
    }

    [Fact]
    public void RaceHudFinishNeedsEveryCheckpointInOrder()
    {
        var play = new Play();
        RaceManager race = play.Kart.GetComponent<RaceManager>();
        // Trace: 2 is ignored while 1 is expected, 1 counts, 3 is ignored while 2 is expected, and
        // the finish is refused, so the lap stays 1; then 2, 3 and the finish complete lap 2.
        play.Run("call HitCheckpoint 2", "call HitCheckpoint 1", "call HitCheckpoint 3", "call HitFinishLine", "wait 0.1");
        Assert.Equal("Kolo: 1 / 3", race.lapText.text);
        play.Run("call HitCheckpoint 2", "call HitCheckpoint 3", "call HitFinishLine", "wait 0.1");
        Assert.Equal("Kolo: 2 / 3", race.lapText.text);
    }

    [Fact]
    public void PlayerOnlyPathUnlocksTheFinishWithCheckpointsInOrderAndFinishLineCountsEachEntry()
    {
        var play = new Play();
        StartManager start = Play.Find<StartManager>();
        play.Run("call HitFinishLine");
        Assert.Equal(1, start.currentLap);
        Assert.Contains("Podvodníku!", play.Log.ToString());
        play.Run("call HitCheckpoint 1", "call HitCheckpoint 3", "call HitCheckpoint 2", "call HitFinishLine");
        Assert.Equal(1, start.currentLap);
        // Splitting the log on the command message gives a baseline count; completing a lap must
        // add at least one more.
        int rolls = play.Log.ToString().Split("Posílám povel").Length;
        play.Run("call HitCheckpoint 3", "call HitFinishLine");
        Assert.Equal(2, start.currentLap);
        Assert.True(play.Log.ToString().Split("Posílám povel").Length > rolls);
        play.StartRace();
        // No checkpoints are hit here: driving from the grid into the finish line raises
        // StartManager's lap to 3, so this counter counts each entry on the finish line.
        play.Run("hold UpArrow 0.8");
        Assert.Equal(3, start.currentLap);
        Assert.Contains("Kolo dokončeno! Aktuální kolo: 3", play.Log.ToString());
    }
}
