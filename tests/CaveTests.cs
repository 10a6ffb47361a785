/*
 * Tests the cave pickups and the three animal upgrades with xUnit. Each test makes a new Play and
 * finds objects with Play.Find and Play.Named. It then runs the game through Run scripts, Drive or
 * direct PlayerLoop.Frame calls and asserts on component fields. Cave.Holds reads which animal a
 * kart carries from the matching component's hasUpgrade flag. Cave.Take, always called after
 * StartRace, drives until the kart carries a forced animal.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CaveTests
{
    /// <summary>
    /// Stripping "Icon" lets a sprite named HoundIcon match Hound. After the pickup the model is
    /// still hidden once 2.9 has been waited and is back after 3.4 in all, so its return falls
    /// between.
    /// </summary>
    [Fact]
    public void TwoDifferentUpgradesAreRolledShownOnTheSignsAndThePickupHandsTheLeftOneThenShrinksAndReturns()
    {
        var play = new Play();
        CaveUpgradeManager cave = Play.Find<CaveUpgradeManager>();
        CaveSignManager signs = Play.Find<CaveSignManager>();
        UpgradePicker left = Play.Named("LeftCavePickup").GetComponent<UpgradePicker>();
        play.Run("wait 0.2");
        Assert.NotEqual(cave.leftCaveUpgrade, cave.rightCaveUpgrade);
        Assert.DoesNotContain(UpgradeType.None, new[] { cave.leftCaveUpgrade, cave.rightCaveUpgrade });
        Assert.Equal(cave.leftCaveUpgrade.ToString(), signs.leftSign.sprite.name.Replace("Icon", ""));
        Assert.Equal(cave.rightCaveUpgrade.ToString(), signs.rightSign.sprite.name.Replace("Icon", ""));
        play.StartRace();
        Assert.True(play.Drive(10f, () => !left.visualModel.gameObject.activeSelf));
        Assert.True(Cave.Holds(play.Kart, cave.leftCaveUpgrade));
        Assert.True(left.pickupParticles.isPlaying && left.pickupSound.isPlaying);
        play.Run("wait 2.9");
        Assert.False(left.visualModel.gameObject.activeSelf);
        play.Run("wait 0.5");
        Assert.True(left.visualModel.gameObject.activeSelf);
        // Assert.Equal goes through Equals, which compares components exactly, so the shrink must
        // end on exactly one, not merely close to it.
        Assert.Equal(Vector3.one, left.visualModel.localScale);
    }

    [Fact]
    public void TheRollNeverPutsOneUpgradeInBothCaves()
    {
        var play = new Play();
        CaveUpgradeManager cave = Play.Find<CaveUpgradeManager>();
        // Three weathers with 30 rolls each give 90 rolls; only the left cave is checked against
        // None.
        foreach (string weather in new[] { "Clear", "Rain", "Night" })
        {
            play.Run("call ChangeWeather " + weather);
            for (int i = 0; i < 30; i++)
            {
                play.Run("call RollNewUpgrades");
                Assert.NotEqual(cave.leftCaveUpgrade, cave.rightCaveUpgrade);
                Assert.NotEqual(UpgradeType.None, cave.leftCaveUpgrade);
            }
        }
    }

    [Fact]
    public void APickupGivesNothingWhileItIsCoolingDown()
    {
        var play = new Play();
        CaveUpgradeManager cave = Play.Find<CaveUpgradeManager>();
        Transform left = Play.Named("LeftCavePickup").transform;
        play.StartRace();
        Cave.Take(play, UpgradeType.Hound);
        cave.leftCaveUpgrade = UpgradeType.Boar;
        // The kart ends more than 9 units past the pickup, then reverses for at most 150 frames
        // until it is within 5 units; the Boar put in the left cave must not be given.
        play.Run("hold UpArrow 0.3");
        Assert.True(Vector3.Distance(left.position, play.Kart.transform.position) > 9f);
        Input.SetKey(KeyCode.DownArrow, true);
        for (int frame = 0; frame < 150 && Vector3.Distance(left.position, play.Kart.transform.position) > 5f; frame++) PlayerLoop.Frame();
        Assert.True(Vector3.Distance(left.position, play.Kart.transform.position) < 5f);
        Assert.True(Cave.Holds(play.Kart, UpgradeType.Hound));
        Assert.False(Cave.Holds(play.Kart, UpgradeType.Boar));
    }

    [Fact]
    public void EUsesTheHoundThenItCoolsDownAndCannotBeUsedUntilItHas()
    {
        var play = new Play();
        Player kart = play.Kart;
        Upgrade_Chrt hound = kart.GetComponent<Upgrade_Chrt>();
        play.StartRace();
        Cave.Take(play, UpgradeType.Hound);
        // Counting waits from the first press: the ability is on at 0.5 with 105 speed (75 × 1.4)
        // and 30 turn (60 × 0.5), and off and cooling at 3.1. A press then changes nothing, and by
        // 13.2 the cooldown is over.
        play.Run("press E", "wait 0.5");
        Assert.True(hound.isUpgradeActive);
        Assert.Equal(75f * 1.4f, kart.desiredMaxSpeed, 2);
        Assert.Equal(60f * 0.5f, kart.turn_speed, 2);
        play.Run("wait 2.6");
        Assert.False(hound.isUpgradeActive);
        Assert.True(hound.isCooldown);
        play.Run("press E", "wait 0.5");
        Assert.False(hound.isUpgradeActive);
        Assert.InRange(kart.desiredMaxSpeed, 75f, 77f);
        play.Run("wait 9.6");
        Assert.False(hound.isCooldown);
        play.Run("press E");
        Assert.True(hound.isUpgradeActive);
    }

    [Fact]
    public void TheLizardIsFasterAndDropsMudBehindTheCar()
    {
        var play = new Play();
        Upgrade_Jesterka lizard = play.Kart.GetComponent<Upgrade_Jesterka>();
        play.StartRace();
        Cave.Take(play, UpgradeType.Lizard);
        // The puddle must lie within 3 units of the point 5 units behind the kart, and 90 to 93.75
        // is 75 × 1.2 to 75 × 1.25. From the press: active at 1.9, cooling at 4.1, puddle gone at
        // 8.1.
        play.Run("call ChangeWeather Rain", "press E");
        MudPuddle dropped = UnityEngine.Object.FindObjectsByType<MudPuddle>(FindObjectsSortMode.None).Last();
        Assert.Equal("MudPuddle(Clone)", dropped.name);
        Assert.True(Vector3.Distance(play.Kart.transform.position - play.Kart.transform.forward * 5f, dropped.transform.position) < 3f);
        play.Run("wait 1.9");
        Assert.True(lizard.isUpgradeActive);
        Assert.InRange(play.Kart.desiredMaxSpeed, 75f * 1.2f, 75f * 1.25f);
        play.Run("wait 2.2");
        Assert.True(lizard.isCooldown);
        play.Run("wait 4");
        Assert.True(dropped == null);
    }

    [Fact]
    public void AnAnimalTakenWhileTheHeldOnesAbilityRunsPutsTheKartsOwnSpeedAndSteeringBack()
    {
        var play = new Play();
        CaveUpgradeManager cave = Play.Find<CaveUpgradeManager>();
        play.StartRace();
        Cave.Take(play, UpgradeType.Hound);
        cave.leftCaveUpgrade = UpgradeType.Lizard;
        // Stops past the pickup until it stands again, then uses the hound and backs through it.
        play.Run("hold UpArrow 0.3", "hold DownArrow 0.8", "wait 3", "press E", "hold DownArrow 1");
        // Taking the lizard while the hound's ability ran must leave the base 75 speed and 60
        // turn, not the hound's 105 and 30.
        Assert.True(Cave.Holds(play.Kart, UpgradeType.Lizard));
        Assert.Equal(75f, play.Kart.desiredMaxSpeed, 2);
        Assert.Equal(60f, play.Kart.turn_speed, 2);
        cave.leftCaveUpgrade = UpgradeType.Boar;
        play.Run("hold UpArrow 0.25", "wait 3", "press E", "hold UpArrow 1");
        Assert.True(Cave.Holds(play.Kart, UpgradeType.Boar));
        Assert.Equal(75f, play.Kart.desiredMaxSpeed, 2);
    }

    [Fact]
    public void TheBoarDashesAndStunsACarItHits()
    {
        var play = new Play();
        Upgrade_Kanec boar = play.Kart.GetComponent<Upgrade_Kanec>();
        play.StartRace();
        Cave.Take(play, UpgradeType.Boar);
        play.Run("press E");
        Assert.True(boar.isUpgradeActive);
        Player bot = play.Bot(0);
        // Set 2 units right of the first bot during the dash, the kart must stun it: the bot's
        // Player is disabled after 0.1 and enabled again by 1.6, while the kart's stays enabled.
        play.Kart.transform.position = bot.transform.position + Vector3.right * 2f;
        play.Run("wait 0.1");
        Assert.False(bot.enabled);
        Assert.True(play.Kart.enabled);
        play.Run("wait 1.5");
        Assert.True(bot.enabled);
    }
}

public static class Cave
{
    /// <summary>
    /// Any type other than Hound or Lizard, None included, reads the Upgrade_Kanec flag.
    /// </summary>
    public static bool Holds(Player kart, UpgradeType type) => type == UpgradeType.Hound ? kart.GetComponent<Upgrade_Chrt>().hasUpgrade
        : type == UpgradeType.Lizard ? kart.GetComponent<Upgrade_Jesterka>().hasUpgrade : kart.GetComponent<Upgrade_Kanec>().hasUpgrade;

    // Drives through the left cave, standing in for a roll that has put the wanted animal there.
    public static void Take(Play play, UpgradeType type)
    {
        CaveUpgradeManager cave = Play.Find<CaveUpgradeManager>();
        // The assignment runs at every check, so no roll during the drive leaves another animal in
        // the left cave. Its comparison is always true, so only Holds can end the drive before the
        // 30 given to it runs out.
        Assert.True(play.Drive(30f, () => (cave.leftCaveUpgrade = type) == type && Holds(play.Kart, type)));
    }
}
