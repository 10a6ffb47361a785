/*
 * Checks two car controllers other than the player's kart. One is a waypoint bot whose horizontal
 * speed scales with the weather; the other is an arcade car driven by a rolling sphere, whose
 * visual steers and leans.
 */
using UnityEngine;
using Xunit;

public class OtherCarsTests
{
    [Fact]
    public void StandaloneBotDrivesTheWaypointsSlowerAtNightAndInRain()
    {
        var play = new Play();
        BotDriver driver = Play.Find<BotDriver>();
        WaypointNode first = driver.currentTargetNode;
        play.Run("wait 3");
        Assert.NotEqual(first, driver.currentTargetNode);
        Assert.Equal(45f, Flat(driver.rb.linearVelocity), 0);
        play.Run("call ChangeWeather Night", "wait 3");
        // Night gives 36, which is 0.8 of the clear 45; rain gives 27, which is 0.6 of it.
        Assert.Equal(36f, Flat(driver.rb.linearVelocity), 0);
        play.Run("call ChangeWeather Rain", "wait 3");
        Assert.Equal(27f, Flat(driver.rb.linearVelocity), 0);
        Assert.True(Vector3.Distance(Scenes.Centre, driver.transform.position) < Scenes.Radius + 10f);
    }

    /// <summary>
    /// Measures horizontal speed only, so slopes and bumps do not change the value.
    /// </summary>
    static float Flat(Vector3 v) => new Vector2(v.x, v.z).magnitude;

    [Fact]
    public void ArcadeKartRollsOnItsSphereAndSteersOnlyWhileMoving()
    {
        var play = new Play();
        ArcadeCarController car = Play.Find<ArcadeCarController>();
        Vector3 start = car.transform.position;
        play.Run("hold RightArrow 0.5");
        // Without throttle, steering neither turns the visual nor moves the car.
        Assert.Equal(0f, car.carVisual.eulerAngles.y, 1);
        Assert.Equal(start, car.transform.position);
        play.Run("hold UpArrow 1");
        Assert.True(car.transform.position.z - start.z > 5f);
        // The car's transform follows the sphere's position exactly.
        Assert.Equal(car.sphereRB.transform.position, car.transform.position);
        Input.SetKey(KeyCode.UpArrow, true);
        Input.SetKey(KeyCode.RightArrow, true);
        float wheel = car.rollingMeshes[2].localEulerAngles.x;
        play.Run("wait 0.5");
        Assert.InRange(car.carVisual.eulerAngles.y, 20f, 90f);
        Assert.InRange(car.carBody.localEulerAngles.z, 345f, 359f);
        Assert.Equal(30f, car.steeringParents[0].localEulerAngles.y, 1);
        Assert.NotEqual(wheel, car.rollingMeshes[2].localEulerAngles.x);
        Input.SetKey(KeyCode.UpArrow, false);
        Input.SetKey(KeyCode.RightArrow, false);
    }
}
