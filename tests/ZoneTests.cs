/*
 * Drives a kart through a scripted race and checks what leaving the 2D zone does with a pending
 * upgrade. Each test builds a fresh Play and calls StartRace before it feeds input commands. It
 * then checks the UpgradeManager fields, the upgrade components on the kart, the UI text and the
 * objects left in the scene.
 */
using UnityEngine;
using Xunit;

public class ZoneTests
{
    [Fact]
    public void LeavingThe2DZoneGivesThePendingDragonWhoseBarrelDestroysTheObstacle()
    {
        var play = new Play();
        UpgradeManager upgrades = play.Kart.GetComponent<UpgradeManager>();
        GameObject obstacle = Play.Named("Prekazka");
        play.StartRace();
        play.Run("hold UpArrow 1.5");
        // After 1.5 s of throttle the kart is out of the zone: the pending Drak has become active,
        // and pending has gone back to Nic.
        Assert.Equal(UpgradeManager.UpgradeType.Drak, upgrades.activeUpgrade);
        Assert.Equal(UpgradeManager.UpgradeType.Nic, upgrades.pendingUpgrade);
        Assert.Equal("Drak", upgrades.uiUpgradeText.text);
        Assert.NotNull(play.Kart.GetComponent<Upgrade_Drak>());
        float speed = play.Kart.current_speed;
        play.Run("press F");
        // Firing costs between 30 and 38 speed; for example, from 60 the speed must end between 22
        // and 30.
        Assert.InRange(play.Kart.current_speed, speed - 38f, speed - 30f);
        play.Run("wait 0.3");
        // Unity overloads == so that a destroyed object equals null, which Assert.Null would not
        // detect.
        Assert.True(obstacle == null);
        Assert.Null(Play.Named("DrakBarrel(Clone)"));
    }

    [Fact]
    public void TheBarrelKnocksOutTheRacerItHitsAndDestroysNothingButAnObstacle()
    {
        var play = new Play();
        play.StartRace();
        play.Run("hold UpArrow 1.5");
        Player bot = play.Bot(0);
        // With its Player disabled and its velocity zeroed, the bot stays 8 units ahead of the
        // kart, in the line of fire.
        bot.enabled = false;
        bot.GetComponent<Rigidbody>().linearVelocity = Vector3.zero;
        bot.transform.position = play.Kart.transform.position + play.Kart.transform.forward * 8f;
        play.Run("press F", "wait 0.1");
        Assert.True(bot.isKnockedOut);
        play.Run("wait 1");
        // The bot != null check covers a destroyed bot, so this needs the bot to survive and still
        // be knocked out 1.1 s after firing.
        Assert.True(bot != null && bot.isKnockedOut);
        Assert.NotNull(Play.Named("Prekazka"));
        play.Run("wait 1.1");
        // Knocked out at 1.1 s and recovered by 2.1 s, so the knockout ends within that window.
        Assert.False(bot.isKnockedOut);
        Assert.Null(Play.Named("DrakBarrel(Clone)"));
    }

    [Fact]
    public void AnAnimalFromThe2DZoneIsHeldSoEUsesIt()
    {
        var play = new Play();
        play.StartRace();
        play.Run("call SetPendingUpgrade Chrt", "hold UpArrow 1.2", "press E");
        // Index 1 is used because the kart already has one Upgrade_Chrt (the Nic test expects
        // exactly one), so the zone adds a second.
        Upgrade_Chrt hound = play.Kart.GetComponents<Upgrade_Chrt>()[1];
        Assert.True(hound.hasUpgrade && hound.isUpgradeActive);
        Assert.Equal("Chrt", play.Kart.GetComponent<UpgradeManager>().uiUpgradeText.text);
    }

    [Fact]
    public void LeavingThe2DZoneWithNothingPendingChangesNoUpgrade()
    {
        var play = new Play();
        UpgradeManager upgrades = play.Kart.GetComponent<UpgradeManager>();
        play.StartRace();
        play.Run("call SetPendingUpgrade Nic", "hold UpArrow 1.5");
        Assert.Equal(UpgradeManager.UpgradeType.Nic, upgrades.activeUpgrade);
        Assert.Equal("", upgrades.uiUpgradeText.text);
        Assert.Null(play.Kart.GetComponent<Upgrade_Drak>());
        Assert.Single(play.Kart.GetComponents<Upgrade_Chrt>());
    }

    [Fact]
    public void TheBirdGlidesFartherOffTheLedgeThanAKartWithout()
    {
        // Glide divides the fall by 10, so these thresholds mean more than 6 units of fall without
        // the upgrade and less than 4 with Ptak.
        Assert.True(Glide("Nic") > 0.6f);
        Assert.True(Glide("Ptak") < 0.4f);
    }

    // Drives through the 2D zone, past the obstacle and off the ledge; gives the height fallen 0.6 s after leaving it.
    static float Glide(string upgrade)
    {
        var play = new Play();
        play.StartRace();
        play.Run("call SetPendingUpgrade " + upgrade, "hold UpArrow LeftArrow 0.3");
        Input.SetKey(KeyCode.UpArrow, true);
        // The 300-frame cap keeps the loop from hanging if the kart never passes Ledge + 1.25.
        for (int frame = 0; frame < 300 && play.Kart.transform.position.z < Scenes.Ledge + 1.25f; frame++) PlayerLoop.Frame();
        Assert.Equal(upgrade == "Ptak", play.Kart.GetComponent<Upgrade_Ptak>() != null);
        play.Run("hold UpArrow 0.6");
        Assert.False(play.Kart.isGrounded);
        // For example, a kart at y = -5 gives 0.5.
        return -play.Kart.transform.position.y / 10f;
    }
}
