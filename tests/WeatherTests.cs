/*
 * Checks the weather system through its effects on the scene and on driving: light, exposure,
 * floor smoothness, sky, rain effects, puddles and ambience, plus grip and mud. Weather is
 * switched with call ChangeWeather and the tests wait through its fades, so each timing assertion
 * pins both the length of a fade and its end values. The lizard upgrade, taken with Cave.Take, is
 * checked as the exception to the grip and mud penalties.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Xunit;

public class WeatherTests
{
    [Fact]
    public void RainDimsAndWetsTheTrackThenRainsAndOnePuddlePatternComesOnUntilClearFadesIt()
    {
        var play = new Play();
        WeatherManager weather = Play.Find<WeatherManager>();
        weather.globalVolume.profile.TryGet(out ColorAdjustments exposure);
        // 2.5 s into the change the light lies between the clear 1.2 and the rain 0.72, and no
        // rain effect plays yet, though one puddle pattern is already on.
        play.Run("wait 0.5", "call ChangeWeather Rain", "wait 2.5");
        Assert.Equal(WeatherType.Rain, weather.currentWeather);
        Assert.InRange(weather.mainLight.intensity, 0.73f, 1.19f);
        Assert.DoesNotContain(weather.allRainVFX, v => v.isPlaying);
        GameObject[] on = weather.puddlePatterns.Where(p => p.activeSelf).ToArray();
        Assert.Single(on);
        play.Run("wait 2.6");
        // After 5.1 s in all the fade is done: light 1.2 × 0.6 = 0.72, exposure −0.5, floor
        // smoothness 0.8, and all rain effects play.
        Assert.Equal(1.2f * 0.6f, weather.mainLight.intensity, 3);
        Assert.Equal(-0.5f, exposure.postExposure.value, 3);
        Assert.Equal(0.8f, weather.floorMaterial.GetFloat("_Smoothness"), 3);
        Assert.Equal(180f, weather.skyObject.localEulerAngles.x + weather.skyObject.localEulerAngles.y, 0);
        Assert.Equal("SkyClearRain", weather.sphereRenderer.sharedMaterial.name);
        Assert.True(weather.allRainVFX.All(v => v.isPlaying));

        // Clear stops the rain effects and disables the puddle colliders within 0.1 s, hides the
        // puddles within 3 s more, and restores the light and smoothness within 2 s after that.
        play.Run("call ChangeWeather Clear", "wait 0.1");
        Assert.DoesNotContain(weather.allRainVFX, v => v.isPlaying);
        MudPuddle[] puddles = on[0].GetComponentsInChildren<MudPuddle>();
        Assert.All(puddles, p => Assert.False(p.GetComponent<Collider>().enabled));
        play.Run("wait 3");
        Assert.All(puddles, p => Assert.False(p.gameObject.activeSelf));
        play.Run("wait 2");
        Assert.Equal(1.2f, weather.mainLight.intensity, 3);
        Assert.Equal(0f, weather.floorMaterial.GetFloat("_Smoothness"), 3);
    }

    [Fact]
    public void ClearTurnsToRainOrNightWithinEightySeconds()
    {
        var play = new Play();
        WeatherManager weather = Play.Find<WeatherManager>();
        // Clear lasts longer than 39.9 s and less than 80.2 s.
        play.Run("wait 39.9");
        Assert.Equal(WeatherType.Clear, weather.currentWeather);
        play.Run("wait 40.3");
        Assert.NotEqual(WeatherType.Clear, weather.currentWeather);
    }

    [Fact]
    public void RainLowersThePlayersGripUnlessItHoldsTheLizard()
    {
        var play = new Play();
        Player kart = play.Kart;
        play.StartRace();
        play.Run("call ChangeWeather Rain", "wait 3");
        // Rain lowers normal grip to about 5 and drift grip to about 1; holding the lizard brings
        // normal grip back to about 15, and it stays there when the weather clears.
        Assert.InRange(kart.normal_grip, 4.9f, 5.3f);
        Assert.InRange(kart.drift_grip, 0.95f, 1.1f);
        Cave.Take(play, UpgradeType.Lizard);
        play.Run("wait 3");
        Assert.InRange(kart.normal_grip, 14.5f, 15f);
        play.Run("call ChangeWeather Clear", "wait 3");
        Assert.InRange(kart.normal_grip, 14.5f, 15f);
    }

    [Fact]
    public void MudSlowsACarInItAndTheSlipperyPatchLowersItsGrip()
    {
        var play = new Play();
        WeatherManager weather = Play.Find<WeatherManager>();
        play.StartRace();
        play.Run("call ChangeWeather Rain");
        Transform[] puddles = weather.puddlePatterns.Single(p => p.activeSelf).GetComponentsInChildren<MudPuddle>().Select(p => p.transform).ToArray();
        // Drive stops within 3 units of any puddle of the one active pattern; 0.3 s there leaves
        // the kart slower than 10.
        Assert.True(play.Drive(30f, () => puddles.Any(p => Vector3.Distance(p.position, play.Kart.transform.position) < 3f)));
        play.Run("wait 0.3");
        Assert.True(play.Kart.current_speed < 10f);
        Transform patch = Play.Find<KluzkaPlocha>().transform;
        Assert.True(play.Drive(30f, () => Vector3.Distance(patch.position, play.Kart.transform.position) < 5f));
        // On the slippery patch, grip falls to 2–3 and drift grip to 0.5–0.7; grip recovers above
        // 13 once the kart is 12 units away.
        Assert.InRange(play.Kart.normal_grip, 2f, 3f);
        Assert.InRange(play.Kart.drift_grip, 0.5f, 0.7f);
        Assert.True(play.Drive(5f, () => Vector3.Distance(patch.position, play.Kart.transform.position) > 12f));
        Assert.True(play.Kart.normal_grip > 13f);
    }

    [Fact]
    public void ACarHoldingTheLizardIsSparedByMudAndTheSlipperyPatch()
    {
        var play = new Play();
        WeatherManager weather = Play.Find<WeatherManager>();
        play.StartRace();
        Cave.Take(play, UpgradeType.Lizard);
        play.Run("call ChangeWeather Rain");
        Transform[] puddles = weather.puddlePatterns.Single(p => p.activeSelf).GetComponentsInChildren<MudPuddle>().Select(p => p.transform).ToArray();
        Assert.True(play.Drive(30f, () => puddles.Any(p => Vector3.Distance(p.position, play.Kart.transform.position) < 3f)));
        play.Run("wait 0.1");
        // With the lizard the kart stays faster than 50 in the mud and keeps grip above 14 on the
        // patch, and the lizard's mud message is logged.
        Assert.True(play.Kart.current_speed > 50f);
        Transform patch = Play.Find<KluzkaPlocha>().transform;
        Assert.True(play.Drive(30f, () => Vector3.Distance(patch.position, play.Kart.transform.position) < 5f));
        Assert.True(play.Kart.normal_grip > 14f);
        Assert.Contains("Ještěrka proklouzla bahnem", play.Log.ToString());
    }

    [Fact]
    public void TheCaveTurnsThePlayersRainOffInsideAndOnAgainOutsideWhileItRains()
    {
        var play = new Play();
        GameObject rain = Play.Named("PlayerRain");
        Transform cave = Play.Find<CaveTrigger>().transform;
        play.StartRace();
        play.Run("call ChangeWeather Rain");
        // Within 15 units of the cave the player's rain object is off; beyond 40 units it is on
        // again.
        Assert.True(play.Drive(10f, () => Vector3.Distance(cave.position, play.Kart.transform.position) < 15f));
        Assert.False(rain.activeSelf);
        Assert.True(play.Drive(10f, () => Vector3.Distance(cave.position, play.Kart.transform.position) > 40f));
        Assert.True(rain.activeSelf);
    }

    [Fact]
    public void AmbienceFadesOverToTheNewWeathersSound()
    {
        var play = new Play();
        AudioSource ambient = Play.Find<GameAudioManager>().ambientSource;
        Assert.Equal("ClearAmbient", ambient.clip.name);
        Assert.Equal(0.8f, ambient.volume);
        // The ambience crossfades: at 0.3 s the old clip still plays at 0.2–0.5 volume, by 0.8 s
        // the new clip is set, and by 1.4 s it plays at about 0.8 again.
        play.Run("call ChangeWeather Night", "wait 0.3");
        Assert.Equal("ClearAmbient", ambient.clip.name);
        Assert.InRange(ambient.volume, 0.2f, 0.5f);
        play.Run("wait 0.5");
        Assert.Equal("NightAmbient", ambient.clip.name);
        play.Run("wait 0.6");
        Assert.True(ambient.isPlaying);
        Assert.InRange(ambient.volume, 0.8f, 0.83f);
    }
}
