/*
 * Builds the game's two scenes in code. Register names layers 8 and 9 and adds MainMenu and
 * RaceScene to SceneManager under those names as builder methods. MainMenu makes one text panel
 * per menu screen and hands them to MainMenuManager. RaceScene places everything on a circle of
 * radius 72 through OnTrack, then builds ground, weather, puddles, waypoints, gates, UI, audio,
 * four karts, the cave, race managers, two extra vehicles and the camera. Each component's fields
 * are filled with objects made earlier in the method. Small helpers create and configure
 * GameObjects, so most steps are one line.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.VFX;
using TMPro;

// The two scenes of the build, made in code from the game's own scripts as the scene files would wire them.
// Art is a blank placeholder: a named Sprite, AudioClip or Material.
public static class Scenes
{
    /// <summary>
    /// Register gives these numbers their names, "Ground" and "Prekazka"; LayerMask.GetMask and
    /// NameToLayer elsewhere find the layers only by those names.
    /// </summary>
    public const int GroundLayer = 8, ObstacleLayer = 9;
    // The round track: racers go clockwise past the finish at 40 degrees, the cave at 90 and checkpoints at 135, 225 and 315.
    public static readonly Vector3 Centre = new Vector3(0f, 0f, 0f);
    /// <summary>
    /// Every OnTrack position, waypoint, gate and puddle defaults to this radius.
    /// </summary>
    public const float Radius = 72f;
    // The player's place on the grid: holding Up and Right from here settles on the track's circle.
    public static readonly Vector3 Grid = new Vector3(-52.1f, 0.5f, 27.8f);
    // Straight ahead of the grid, past the obstacle, the ground ends in a drop of 10.
    public const float Ledge = 160f;

    /// <summary>
    /// Must run before RaceScene is built, since RaceScene gets its masks by layer name; Game calls
    /// it once per process.
    /// </summary>
    public static void Register()
    {
        LayerMask.SetLayerName(GroundLayer, "Ground");
        LayerMask.SetLayerName(ObstacleLayer, "Prekazka");
        SceneManager.AddScene("MainMenu", MainMenu);
        SceneManager.AddScene("RaceScene", RaceScene);
    }

    public static Vector3 OnTrack(float angle, float radius = Radius, float height = 0f)
    {
        float a = angle * Mathf.Deg2Rad;
        // Angle 0 gives Centre + (-72, h, 0), 90 gives about (0, h, 72) and 180 gives (72, h, 0);
        // the radius argument moves the point outward, as for the outer waypoint at 90.
        return Centre + new Vector3(-radius * Mathf.Cos(a), height, radius * Mathf.Sin(a));
    }

    static GameObject Make(string name, Vector3 position, Transform parent = null, float yaw = 0f)
    {
        var g = new GameObject(name);
        // The parent is set before the position, so the given position is in world space even for
        // children.
        if (parent != null) g.transform.parent = parent;
        g.transform.position = position;
        // Only yaw about Y is set; gates use it to turn their boxes along the track.
        g.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
        return g;
    }

    /// <summary>
    /// Unlike Make, the position is local to the parent. Passing active false creates hidden parts,
    /// such as upgrade visuals.
    /// </summary>
    static Transform Child(string name, GameObject parent, Vector3 local, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.parent = parent.transform;
        g.transform.localPosition = local;
        g.transform.localRotation = Quaternion.identity;
        // Deactivating here also hides anything later parented under this object.
        g.SetActive(active);
        return g.transform;
    }

    static BoxCollider Box(GameObject g, Vector3 size, bool trigger = false, Vector3 center = default)
    {
        BoxCollider box = g.AddComponent<BoxCollider>();
        box.size = size;
        box.center = center;
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// The RectTransform is created with the object, so asking for RectTransform returns that
    /// transform instead of adding a second one.
    /// </summary>
    static T Ui<T>(string name, Transform parent, bool active = true) where T : Component
    {
        var g = new GameObject(name, typeof(RectTransform));
        g.transform.parent = parent;
        g.SetActive(active);
        return typeof(T) == typeof(RectTransform) ? (T)(Component)g.transform : g.AddComponent<T>();
    }

    static Material Paint(string name, string property, Color color)
    {
        var m = new Material(name);
        m.SetColor(property, color);
        return m;
    }

    static AudioSource Sound(string name, GameObject parent, AudioClip clip = null, bool loop = false)
    {
        // Each sound gets its own child object at the parent's origin, so one object can hold
        // several sources.
        AudioSource s = Child(name, parent, Vector3.zero).gameObject.AddComponent<AudioSource>();
        s.clip = clip;
        s.loop = loop;
        return s;
    }

    static Sprite Art(string name) => new Sprite { name = name };
    static AudioClip Clip(string name) => new AudioClip { name = name };

    static void MainMenu()
    {
        Transform canvas = new GameObject("Canvas", typeof(RectTransform)).transform;
        // Every menu screen is a text panel under the same canvas, with its caption as its only
        // content.
        GameObject Panel(string name, string caption) => Ui<TextMeshProUGUI>(name, canvas).gameObject.Also(p => p.GetComponent<TextMeshProUGUI>().text = caption);
        MainMenuManager menu = new GameObject("MenuManager").AddComponent<MainMenuManager>();
        menu.splashStudioPanel = Panel("SplashStudio", "Studio");
        menu.splashSchoolPanel = Panel("SplashSchool", "Škola");
        menu.pressAnyKeyPanel = Panel("PressAnyKey", "Stiskni cokoliv");
        menu.mainMenuPanel = Panel("MainMenu", "Hrát | Konec");
        menu.modeSelectPanel = Panel("ModeSelect", "1 hráč | Co-op");
        menu.trackSelectPanel = Panel("TrackSelect", "Trať 1-5");
        menu.characterSelectPanel = Panel("CharacterSelect", "Postava");
    }

    /// <summary>
    /// Runs the action on the value and returns that value, so setup can sit inside an expression
    /// such as a field assignment.
    /// </summary>
    static T Also<T>(this T value, Action<T> action)
    {
        action(value);
        return value;
    }

    static void RaceScene()
    {
        // Resolves only after Register has named layer 8.
        LayerMask ground = LayerMask.GetMask("Ground");

        // Ground with a drop at the ledge, the dirt patch and the obstacle on "Prekazka", straight ahead of the grid.
        var floor = Make("Ground", new Vector3(0f, -0.5f, (Ledge - 200f) / 2f));
        // The floor's centre z is (160 - 200) / 2 = -20 and its depth is 360, so it spans z -200
        // to 160 with its top at y 0. The pit below has its top at -10, which gives the drop of 10
        // past the ledge.
        floor.layer = GroundLayer;
        Box(floor, new Vector3(400f, 1f, Ledge + 200f));
        var pit = Make("Pit", new Vector3(0f, -10.5f, 0f));
        pit.layer = GroundLayer;
        Box(pit, new Vector3(2000f, 1f, 2000f));
        Material floorMaterial = new Material("TrackFloor");
        // The floor starts fully matte at smoothness 0; Show prints this value as the wet floor.
        floorMaterial.SetFloat("_Smoothness", 0f);
        floor.AddComponent<MeshRenderer>().sharedMaterial = floorMaterial;
        // The dirt box is centred at -0.25 and 0.6 tall, so it spans y -0.55 to 0.05, just above
        // the floor's surface. It is a trigger tagged Ground_Dirt.
        var dirt = Make("DirtPatch", OnTrack(200f, Radius, -0.25f));
        dirt.layer = GroundLayer;
        dirt.tag = "Ground_Dirt";
        Box(dirt, new Vector3(30f, 0.6f, 30f), true);
        // At the grid's x and z 120, which is ahead of the grid at z 27.8 and short of the ledge
        // at 160; the box spans y 0 to 3.
        var obstacle = Make("Prekazka", new Vector3(Grid.x, 1.5f, 120f));
        obstacle.layer = ObstacleLayer;
        Box(obstacle, new Vector3(4f, 3f, 4f));

        // Sky, light, volume, rain and the weather.
        var sky = Make("Sky", Vector3.zero);
        MeshRenderer skyRenderer = sky.AddComponent<MeshRenderer>();
        Light sun = Make("Sun", new Vector3(0f, 50f, 0f)).AddComponent<Light>();
        sun.intensity = 1.2f;
        Volume volume = Make("GlobalVolume", Vector3.zero).AddComponent<Volume>();
        volume.profile = new VolumeProfile();
        // Adds ColorAdjustments so that a lookup of it through the profile's TryGet finds one.
        volume.profile.Add<ColorAdjustments>();
        WeatherManager weather = Make("WeatherManager", Vector3.zero).AddComponent<WeatherManager>();
        weather.skyObject = sky.transform;
        weather.sphereRenderer = skyRenderer;
        weather.clearRainMat = new Material("SkyClearRain");
        weather.clearNightMat = new Material("SkyClearNight");
        weather.axisOfRotation = RotationAxis.X;
        weather.mainLight = sun;
        weather.floorMaterial = floorMaterial;
        weather.globalVolume = volume;
        VisualEffect trackRain = Make("TrackRain", new Vector3(0f, 30f, 0f)).AddComponent<VisualEffect>();

        // Two mud-puddle patterns on the track; rain turns one of them on.
        Material mud = Paint("Mud", "_BaseColor", new Color(0.35f, 0.22f, 0.1f, 1f));
        GameObject Puddle(string name, Vector3 position, Transform parent, float size, bool prefab = false)
        {
            var p = new GameObject(name, prefab);
            if (parent != null) p.transform.parent = parent;
            p.transform.position = position;
            Box(p, new Vector3(size, 2f, size), true);
            p.AddComponent<MeshRenderer>().sharedMaterial = mud;
            p.AddComponent<MudPuddle>();
            return p;
        }
        // Two patterns, each with three puddles of size 6 at 10-degree steps. Each pattern parent
        // sits at the origin, so the puddles keep their world positions.
        weather.puddlePatterns = new[] { new[] { 155f, 165f, 175f }, new[] { 245f, 255f, 265f } }.Select((angles, i) =>
        {
            var pattern = Make("PuddlePattern" + (i + 1), Vector3.zero);
            foreach (float a in angles) Puddle("Puddle" + a, OnTrack(a), pattern.transform, 6f);
            return pattern;
        }).ToArray();
        // A single size-3 puddle at the origin, handed to each kart's Jesterka upgrade as the
        // template it drops.
        GameObject puddlePrefab = Puddle("MudPuddle", Vector3.zero, null, 3f, true);

        // Waypoints every 30 degrees; after 60 the way splits past the two cave entrances and meets again at 120.
        WaypointNode Node(string name, Vector3 position) => Make(name, position).AddComponent<WaypointNode>();
        // Twelve nodes, Waypoint0 to Waypoint330, every 30 degrees on the track circle.
        WaypointNode[] loop = Enumerable.Range(0, 12).Select(i => Node("Waypoint" + i * 30, OnTrack(i * 30f))).ToArray();
        WaypointNode outer = Node("Waypoint90Outer", OnTrack(90f, Radius + 18f));
        // Each node links to the next one, and the modulo wraps Waypoint330 back to Waypoint0.
        for (int i = 0; i < loop.Length; i++) loop[i].nextNodes.Add(loop[(i + 1) % loop.Length]);
        // loop[2] is at 60 degrees. Its second link leads to the outer node at 90 degrees and
        // radius 90, which rejoins at loop[4], 120 degrees, skipping loop[3].
        loop[2].nextNodes.Add(outer);
        outer.nextNodes.Add(loop[4]);

        // Checkpoints 1 to 3 and the finish: trigger boxes across the track, the transform on the ground for respawns.
        TrackTrigger Gate(string name, float angle, int index, TrackTrigger.TriggerType type)
        {
            var g = Make(name, OnTrack(angle), null, angle);
            // Each trigger is 30 by 8 by 30, raised 2 so that it stands on the ground, and turned
            // by the gate's yaw.
            Box(g, new Vector3(30f, 8f, 30f), true, new Vector3(0f, 2f, 0f));
            TrackTrigger t = g.AddComponent<TrackTrigger>();
            t.checkpointIndex = index;
            t.type = type;
            return t;
        }
        // The literal 0 is the first TriggerType value, used for the three checkpoints. The finish
        // is last, so gates[3] is the finish line used later.
        TrackTrigger[] gates = { Gate("Checkpoint1", 135f, 1, 0), Gate("Checkpoint2", 225f, 2, 0), Gate("Checkpoint3", 315f, 3, 0), Gate("Finish", 40f, 0, TrackTrigger.TriggerType.FinishLine) };

        // UI.
        Transform canvas = new GameObject("Canvas", typeof(RectTransform)).transform;
        // Creates a text element under the race canvas with the given starting text.
        TextMeshProUGUI Text(string name, string value = "", bool active = true) => Ui<TextMeshProUGUI>(name, canvas, active).Also(t => t.text = value);
        GameObject startScreen = Text("StartScreen", "Stiskni Enter").gameObject;
        TextMeshProUGUI countdown = Text("Countdown");
        TextMeshProUGUI position = Text("Position");
        // The results panel starts inactive, and its list is a child of it, so both stay hidden
        // until the panel is activated.
        GameObject results = Text("ResultsPanel", "Výsledky", false).gameObject;
        TextMeshProUGUI resultsList = Ui<TextMeshProUGUI>("ResultsList", results.transform);

        // Sound.
        GameAudioManager audio = Make("AudioManager", Vector3.zero).AddComponent<GameAudioManager>();
        audio.weatherManager = weather;
        audio.musicSource = Sound("Music", audio.gameObject, Clip("Theme"));
        audio.ambientSource = Sound("Ambient", audio.gameObject);
        audio.sfxSource = Sound("Sfx", audio.gameObject);
        audio.beepSound = Clip("Beep");
        audio.goSound = Clip("Go");
        audio.clearAmbient = Clip("ClearAmbient");
        audio.nightAmbient = Clip("NightAmbient");
        audio.rainAmbient = Clip("RainAmbient");

        // Karts: the player and, behind it on the grid, three bots, each able to carry the three cave animals.
        Player Kart(string name, string tag, Vector3 offset)
        {
            var kart = Make(name, Grid + offset);
            kart.tag = tag;
            Box(kart, new Vector3(2.5f, 1f, 2.5f));
            Player p = kart.AddComponent<Player>();
            p.playerName = name;
            p.raycastPos = Child("RaycastPos", kart, new Vector3(0f, -0.4f, 0f));
            p.groundMask = ground;
            p.kartBody = Child("KartBody", kart, Vector3.zero);
            p.steerHubs = new[] { Child("HubLeft", kart, new Vector3(-1f, 0f, 1f)), Child("HubRight", kart, new Vector3(1f, 0f, 1f)) };
            // The front wheels are children of the steer hubs, so turning a hub turns its wheel.
            p.frontRollingWheels = new[] { Child("WheelFL", p.steerHubs[0].gameObject, Vector3.zero), Child("WheelFR", p.steerHubs[1].gameObject, Vector3.zero) };
            p.rearRollingWheels = new[] { Child("WheelRL", kart, new Vector3(-1f, 0f, -1f)), Child("WheelRR", kart, new Vector3(1f, 0f, -1f)) };
            kart.AddComponent<Reset>();
            kart.AddComponent<Upgrade_Chrt>().houndVisuals = new[] { Child("HoundEars", kart, Vector3.up, false).gameObject };
            Upgrade_Jesterka lizard = kart.AddComponent<Upgrade_Jesterka>();
            lizard.weatherManager = weather;
            lizard.wheelSpikes = new[] { Child("WheelSpikes", kart, Vector3.zero, false).gameObject };
            lizard.puddlePrefab = puddlePrefab;
            // The point where lizard puddles are dropped, 5 behind the kart's centre and 0.5 below
            // it.
            lizard.dropPoint = Child("DropPoint", kart, new Vector3(0f, -0.5f, -5f));
            kart.AddComponent<Upgrade_Kanec>().boarVisuals = new[] { Child("BoarTusks", kart, Vector3.forward, false).gameObject };
            return p;
        }
        Player player = Kart("Rytíř Bezejmenný", "Player", Vector3.zero);
        // The bots sit diagonally behind the grid spot, at x and z offsets of -7/-6, -13/-12 and
        // -19/-18.
        Player[] bots = new[] { ("Dřevorubec", new Vector3(-7f, 0f, -6f)), ("Kovář", new Vector3(-13f, 0f, -12f)), ("Mlynář", new Vector3(-19f, 0f, -18f)) }.Select(b =>
        {
            Player bot = Kart(b.Item1, "Bot", b.Item2);
            BotBrain brain = bot.gameObject.AddComponent<BotBrain>();
            // All three bots start heading for the 60-degree node, where the way splits.
            brain.currentTargetNode = loop[2];
            brain.groundMask = ground;
            brain.raycastPos = bot.raycastPos;
            brain.weatherManager = weather;
            return bot;
        }).ToArray();
        // The player's rain hangs 10 above the kart and moves with it. Together with the track
        // rain it makes up the list that Show prints.
        GameObject playerRain = Child("PlayerRain", player.gameObject, new Vector3(0f, 10f, 0f)).gameObject;
        weather.allRainVFX = new[] { playerRain.AddComponent<VisualEffect>(), trackRain };
        // Only the player's kart gets WeatherPhysicsHandler; the bots' BotBrain is given the
        // weather directly.
        WeatherPhysicsHandler grip = player.gameObject.AddComponent<WeatherPhysicsHandler>();
        grip.weatherManager = weather;

        // The cave: the roll and its signs, a pickup at each entrance, its roof and the zone that keeps the rain out.
        var cave = Make("Cave", OnTrack(90f, Radius + 9f));
        CaveUpgradeManager caveManager = cave.AddComponent<CaveUpgradeManager>();
        caveManager.weatherManager = weather;
        CaveSignManager signs = cave.AddComponent<CaveSignManager>();
        signs.leftSign = Child("LeftSign", cave, new Vector3(-10f, 5f, 0f)).gameObject.AddComponent<SpriteRenderer>();
        signs.rightSign = Child("RightSign", cave, new Vector3(10f, 5f, 0f)).gameObject.AddComponent<SpriteRenderer>();
        Sprite hound = Art("HoundIcon"), lizardIcon = Art("LizardIcon"), boar = Art("BoarIcon");
        signs.houndSprite = hound;
        signs.lizardSprite = lizardIcon;
        signs.boarSprite = boar;
        void Pickup(string name, Vector3 at, float size, bool left)
        {
            var g = Make(name, at);
            Box(g, new Vector3(size, 6f, size), true, new Vector3(0f, 2f, 0f));
            UpgradePicker picker = g.AddComponent<UpgradePicker>();
            picker.upgradeManager = caveManager;
            picker.isLeftCave = left;
            picker.visualModel = Child("Model", g, Vector3.up);
            picker.pickupParticles = Child("Sparks", g, Vector3.up).gameObject.AddComponent<ParticleSystem>();
            picker.pickupSound = Sound("PickupSound", g, Clip("Pickup"));
        }
        Pickup("LeftCavePickup", OnTrack(90f), 14f, true);
        Pickup("RightCavePickup", OnTrack(90f, Radius + 18f), 10f, false);
        // A 44-wide trigger around the cave centre reaches both pickups, at 9 units on either side
        // of it.
        Box(cave, new Vector3(44f, 10f, 44f), true);
        CaveTrigger caveZone = cave.AddComponent<CaveTrigger>();
        caveZone.weatherManager = weather;
        // The cave zone is given the player's rain object, not the track rain.
        caveZone.rainParticles = playerRain;
        // The roof is a solid ground-layer slab from y 3.5 to 4.5 above the cave centre.
        var roof = Make("CaveRoof", cave.transform.position + new Vector3(0f, 4f, 0f));
        roof.layer = GroundLayer;
        Box(roof, new Vector3(44f, 1f, 44f));

        // The slippery patch is a 14-wide trigger at 290 degrees.
        KluzkaPlocha slippery = Make("KluzkaPlocha", OnTrack(290f)).AddComponent<KluzkaPlocha>();
        Box(slippery.gameObject, new Vector3(14f, 4f, 14f), true);

        // The race: start, countdown, clock, positions and results.
        StartManager start = Make("StartManager", Vector3.zero).AddComponent<StartManager>();
        // Three checkpoints and three laps; this checkpoint count matches race.totalCheckpoints
        // further down.
        start.totalCheckpointsOnTrack = 3;
        start.maxLaps = 3;
        // Positions in gate order: Checkpoint1 to Checkpoint3, then the finish.
        start.checkpointPositions = gates.Select(g => g.transform).ToArray();
        start.startScreenPanel = startScreen;
        start.countdownText = countdown;
        start.positionText = position;
        start.resultsPanel = results;
        start.resultsListText = resultsList;
        start.playerScript = player;
        start.botScripts = bots;
        start.audioManager = audio;
        start.caveManager = caveManager;
        AnalogClock clock = Ui<AnalogClock>("Clock", canvas);
        clock.raceManager = start;
        clock.minutesHand = Ui<RectTransform>("MinutesHand", clock.transform);
        clock.secondsHand = Ui<RectTransform>("SecondsHand", clock.transform);
        clock.lapsHand = Ui<RectTransform>("LapsHand", clock.transform);
        // Three gears, Gear1 to Gear3. Like the hands, they are bare RectTransforms, so Show
        // prints them with their rotation.
        clock.gears = Enumerable.Range(1, 3).Select(i => Ui<RectTransform>("Gear" + i, clock.transform)).ToArray();
        start.analogClock = clock;

        // The HUD of weather, held upgrade and cooldown.
        HUDManager hud = Ui<HUDManager>("HUD", canvas);
        hud.weatherManager = weather;
        hud.playerCar = player.gameObject;
        hud.upgradeImage = Ui<Image>("UpgradeIcon", hud.transform);
        hud.weatherImage = Ui<Image>("WeatherIcon", hud.transform);
        hud.cooldownImage = Ui<Image>("CooldownPie", hud.transform);
        hud.glowBackground = Ui<RectTransform>("Glow", hud.transform).gameObject;
        // The speed lines start hidden.
        hud.speedLinesUI = Ui<RectTransform>("SpeedLines", hud.transform, false).gameObject;
        hud.iconClear = Art("ClearIcon");
        hud.iconRain = Art("RainIcon");
        hud.iconNight = Art("NightIcon");
        hud.iconHound = hound;
        hud.iconLizard = lizardIcon;
        hud.iconBoar = boar;
        hud.activationAudioSource = Sound("ActivationSound", hud.gameObject);
        hud.activationSound = Clip("Activation");

        // The 2D zone after the finish, and the pending upgrade that leaving it puts on the player's kart.
        var zone = Make("2DZone", OnTrack(55f));
        zone.tag = "2DZone";
        Box(zone, new Vector3(30f, 8f, 30f), true, new Vector3(0f, 2f, 0f));
        UpgradeManager upgrades = player.gameObject.AddComponent<UpgradeManager>();
        // The player starts with Drak already pending, so leaving the zone can apply it without
        // any pickup.
        upgrades.pendingUpgrade = UpgradeManager.UpgradeType.Drak;
        upgrades.uiUpgradeText = Text("UpgradeName");
        // The barrel is a template the upgrade shoots; it has a Rigidbody and a 0.6 box.
        var barrel = new GameObject("DrakBarrel", true);
        barrel.AddComponent<Rigidbody>();
        Box(barrel, new Vector3(0.6f, 0.6f, 0.6f));
        barrel.AddComponent<DrakBarrel>();
        upgrades.barrelPrefab = barrel;
        // The shoot point is 2.5 ahead of the kart's centre, just past the front of its 2.5-deep
        // box.
        upgrades.shootPoint = Child("ShootPoint", player.gameObject, new Vector3(0f, 0.5f, 2.5f));

        // The race HUD and the player-only lap count on the finish.
        RaceManager race = player.gameObject.AddComponent<RaceManager>();
        race.totalCheckpoints = 3;
        race.speedText = Text("Speed");
        race.timeText = Text("Time");
        race.lapText = Text("Lap");
        race.caveManager = caveManager;
        // Only the finish gate gets FinishLine, tied to StartManager for counting the player's
        // laps.
        gates[3].gameObject.AddComponent<FinishLine>().startManager = start;

        // The player's kart: engine and skid sound, dust on dirt, drift marks and a blob shadow.
        CarAudioManager carAudio = player.gameObject.AddComponent<CarAudioManager>();
        carAudio.engineSource = Sound("Engine", player.gameObject, Clip("Engine"), true);
        carAudio.driftSource = Sound("Drift", player.gameObject, Clip("Skid"), true);
        DustController dust = player.gameObject.AddComponent<DustController>();
        // Two dust systems at the same spot, 1.2 behind the kart's centre and 0.4 below it.
        dust.dustSystems = new[] { "DustLeft", "DustRight" }.Select(n => Child(n, player.gameObject, new Vector3(0f, -0.4f, -1.2f)).gameObject.AddComponent<ParticleSystem>()).ToArray();
        dust.trackLayer = ground;
        dust.raycastOrigin = Child("DustRay", player.gameObject, Vector3.zero);
        SimpleDriftMarks marks = player.gameObject.AddComponent<SimpleDriftMarks>();
        marks.leftTrail = Child("TrailLeft", player.gameObject, new Vector3(-1f, -0.45f, -1f)).gameObject.AddComponent<TrailRenderer>();
        marks.rightTrail = Child("TrailRight", player.gameObject, new Vector3(1f, -0.45f, -1f)).gameObject.AddComponent<TrailRenderer>();
        marks.groundCheckPoint = Child("GroundCheck", player.gameObject, new Vector3(0f, -0.45f, 0f));
        marks.trackLayer = ground;
        VehicleBlobShadow shadow = player.gameObject.AddComponent<VehicleBlobShadow>();
        shadow.shadowVisual = Child("Shadow", player.gameObject, new Vector3(0f, -0.45f, 0f));
        // Color.black has alpha 1, which is the shadow alpha Show prints.
        shadow.shadowVisual.gameObject.AddComponent<MeshRenderer>().sharedMaterial = Paint("BlobShadow", "_Color", Color.black);
        shadow.castPoint = Child("ShadowCast", player.gameObject, Vector3.zero);
        shadow.groundMask = ground;

        // A standalone bot across the track, and an arcade kart in the infield on the same keys.
        var driver = Make("Drozd", OnTrack(180f, Radius, 0.5f), null, 180f);
        Box(driver, new Vector3(2.5f, 1f, 2.5f));
        BotDriver botDriver = driver.AddComponent<BotDriver>();
        botDriver.rb = driver.AddComponent<Rigidbody>();
        botDriver.raycastPoint = Child("RaycastPoint", driver, new Vector3(0f, -0.4f, 0f));
        botDriver.groundMask = ground;
        botDriver.currentTargetNode = loop[7];
        botDriver.weatherManager = weather;
        // The arcade kart's physics lives on the Sphere child's Rigidbody, and its visual is a
        // separate child.
        var arcade = Make("ArcadeCar", Centre + new Vector3(0f, 0.75f, 0f));
        ArcadeCarController car = arcade.AddComponent<ArcadeCarController>();
        GameObject sphere = Child("Sphere", arcade, Vector3.zero).gameObject;
        car.sphereRB = sphere.AddComponent<Rigidbody>();
        Box(sphere, new Vector3(1.5f, 1.5f, 1.5f));
        car.carVisual = Child("Visual", arcade, Vector3.zero);
        car.carBody = Child("Body", car.carVisual.gameObject, Vector3.zero);
        car.steeringParents = new[] { Child("SteerLeft", car.carVisual.gameObject, new Vector3(-1f, 0f, 1f)), Child("SteerRight", car.carVisual.gameObject, new Vector3(1f, 0f, 1f)) };
        // The wheel order is the two front wheels under the steering parents, then the rear wheels
        // at x -1 and 1.
        car.rollingMeshes = car.steeringParents.Select(s => Child("Wheel", s.gameObject, Vector3.zero)).Concat(new[] { -1f, 1f }.Select(x => Child("RearWheel", car.carVisual.gameObject, new Vector3(x, 0f, -1f)))).ToArray();
        car.groundLayer = ground;
        car.raycastPoint = Child("RaycastPoint", car.carVisual.gameObject, Vector3.zero);

        // Grass, the chase camera, and the controls for quitting and restarting.
        foreach (Vector3 at in new[] { new Vector3(-30f, 0f, 10f), new Vector3(-25f, 0f, 30f), new Vector3(-35f, 0f, 40f) }) Make("Grass", at).AddComponent<GrassBillboard>();
        // The camera starts 4 above and 8 behind the grid. The MainCamera tag is what lets
        // Camera.main find it.
        var cameraObject = Make("Main Camera", Grid + new Vector3(0f, 4f, -8f));
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();
        RacingCamera chase = cameraObject.AddComponent<RacingCamera>();
        chase.target = player.transform;
        // The camera's collision mask covers both the ground and the obstacle layer.
        chase.collisionMask = LayerMask.GetMask("Ground", "Prekazka");
        Make("GameControls", Vector3.zero).AddComponent<QuitGame>();
        Ui<Restart>("RestartButton", canvas);
    }
}
