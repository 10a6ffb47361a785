/*
 * Drives the race scene through Play and checks the presentation layer against the kart's state:
 * engine and drift audio, dust, drift trails, the blob shadow, the chase camera, grass billboards,
 * the analog clock, and the restart and quit commands. Each test builds a fresh Play, so no scene
 * state carries over. Values are read as soon as Run or PlayerLoop.Frame returns, so each
 * assertion describes the frame just simulated.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EffectsTests
{
    [Fact]
    public void EnginePitchFollowsSpeedAndTheScreechFadesInWhileDrifting()
    {
        var play = new Play();
        CarAudioManager sound = play.Kart.GetComponent<CarAudioManager>();
        play.Run("wait 1");
        Assert.True(sound.engineSource.isPlaying && sound.driftSource.isPlaying);
        // At rest the engine pitch sits at 0.8 and the screech is silent, though both sources are
        // already playing; the later asserts only check how pitch and volume move.
        Assert.Equal(0.8f, sound.engineSource.pitch, 2);
        Assert.Equal(0f, sound.driftSource.volume);
        play.StartRace();
        play.Run("hold UpArrow 1.2");
        Assert.InRange(sound.engineSource.pitch, 1.6f, 1.93f);
        play.Run("hold UpArrow RightArrow Space 0.5");
        // Half a second of right-steer drift fades the screech only partway in, so the 0.4 to 0.7
        // range checks a fade rather than a jump to full volume; the next half second without
        // Space fades it back below 0.01.
        Assert.InRange(sound.driftSource.volume, 0.4f, 0.7f);
        play.Run("hold UpArrow 0.5");
        Assert.True(sound.driftSource.volume < 0.01f);
    }

    [Fact]
    public void DustOnDirtDriftMarksShadowGrassCameraAndClock()
    {
        var play = new Play();
        Player kart = play.Kart;
        ParticleSystem dust = kart.GetComponent<DustController>().dustSystems[0];
        SimpleDriftMarks marks = kart.GetComponent<SimpleDriftMarks>();
        VehicleBlobShadow shadow = kart.GetComponent<VehicleBlobShadow>();
        Transform camera = Camera.main.transform;
        AnalogClock clock = Play.Find<AnalogClock>();
        play.Run("wait 1");
        Assert.False(dust.emission.enabled);
        Assert.Equal(0.05f, shadow.shadowVisual.position.y, 2);
        Assert.Equal(0.91f, shadow.shadowVisual.GetComponent<MeshRenderer>().sharedMaterial.color.a, 2);
        // The chase camera sits 8 units behind and 4 above the kart, to within half a unit.
        Assert.True(Vector3.Distance(kart.transform.position - kart.transform.forward * 8f + Vector3.up * 4f, camera.position) < 0.5f);
        Transform grass = Play.Find<GrassBillboard>().transform;
        Assert.True(Vector3.Angle(grass.forward, new Vector3(camera.forward.x, 0f, camera.forward.z)) < 1f);

        play.StartRace();
        play.Run("hold UpArrow 1");
        Assert.False(marks.leftTrail.emitting);
        bool marked = false;
        foreach (KeyCode key in new[] { KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.Space }) Input.SetKey(key, true);
        // The Frame call sits in the loop's increment, so each pass checks the trails before
        // advancing a frame; the flag is OR-ed because both trails only need to be emitting
        // together on some frame of the 30.
        for (int frame = 0; frame < 30; frame++, PlayerLoop.Frame()) marked |= marks.leftTrail.emitting && marks.rightTrail.emitting;
        Assert.True(marked);
        foreach (KeyCode key in new[] { KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.Space }) Input.SetKey(key, false);
        play.Run("press R", "wait 0.05");
        Assert.False(marks.leftTrail.emitting);
        // The reset after R leaves the kart above the ground, so the shadow grows past 1.4 and its
        // alpha falls below 0.8.
        Assert.True(shadow.shadowVisual.localScale.x > 1.4f);
        Assert.True(shadow.shadowVisual.GetComponent<MeshRenderer>().sharedMaterial.color.a < 0.8f);
        play.Run("wait 3");
        float seconds = float.Parse(clock.GetFormattedTime().Substring(3), System.Globalization.CultureInfo.InvariantCulture);
        // The seconds hand turns 6 degrees a second with z falling from 360: at 3 seconds it reads
        // 360 - 18 = 342.
        Assert.Equal(360f - 6f * seconds, clock.secondsHand.localEulerAngles.z, 0);
        Assert.NotEqual(clock.gears[0].localEulerAngles.z, clock.gears[1].localEulerAngles.z);
        Transform cave = Play.Find<CaveTrigger>().transform;
        Assert.True(play.Drive(10f, () => kart.transform.position.x - cave.position.x > 15f));
        Assert.True(camera.position.y < 3.5f);
        Transform dirt = Play.Named("DirtPatch").transform;
        Assert.True(play.Drive(30f, () => Vector3.Distance(dirt.position, kart.transform.position) < 8f));
        play.Run("wait 0.05");
        Assert.True(dust.emission.enabled);
    }

    [Fact]
    public void EscapeQuitsAndRestartReloadsTheRace()
    {
        var play = new Play();
        StartManager first = Play.Find<StartManager>();
        play.StartRace();
        play.Run("hold UpArrow 1", "call OnRestart", "wait 0.1");
        // OnRestart reloads the scene, so the StartManager captured earlier is destroyed and
        // Unity's overloaded == reports it as null.
        Assert.True(first == null);
        Assert.Equal("RaceScene", SceneManager.GetActiveScene().name);
        Assert.True(Play.Find<StartManager>().startScreenPanel.activeSelf);
        Assert.Equal(Scenes.Grid, play.Kart.transform.position);
        Assert.False(Application.isQuitting);
        play.Run("press Escape");
        Assert.True(Application.isQuitting);
    }
}
