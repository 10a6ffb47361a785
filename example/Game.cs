/*
 * Drives the game without a window: the constructor registers the scenes once per process and
 * resets the shared loop, input, random seed and quitting flag. It then loads a scene and plays
 * one frame. Run splits each text command into words. It turns them into frames of PlayerLoop with
 * keys set through Input, into reflection calls on the scene's behaviours, or into a text dump
 * from Show. Show reads the live scene through FindObjectsByType and prints its UI, weather, cave
 * signs, obstacles, karts, bots and sounds. Only heardOneShots carries over between calls, so each
 * Show lists just the one-shot clips played since the previous one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.VFX;
using TMPro;

// The host's part of the game: it loads a scene and runs frames on typed commands, as Unity's player would.
public class Game
{
    /// <summary>
    /// Static, so only the first Game made in the process calls Scenes.Register; later instances
    /// reuse the scenes it added.
    /// </summary>
    static bool registered;
    /// <summary>
    /// For each AudioSource, how many entries of its oneShots list Show has already printed; a
    /// source not seen yet counts as 0.
    /// </summary>
    readonly Dictionary<AudioSource, int> heardOneShots = new Dictionary<AudioSource, int>();

    /// <summary>
    /// The default seed of 1 gives repeatable runs, while Program passes Environment.TickCount. A
    /// null scene loads build index 0.
    /// </summary>
    public Game(string scene = null, int seed = 1)
    {
        if (!registered)
        {
            Scenes.Register();
            registered = true;
        }
        // Application, PlayerLoop, Input and Random are static. Without these resets, a new Game
        // would start with whatever the previous one left, such as a key still down or quitting
        // already set.
        Application.isQuitting = false;
        PlayerLoop.Reset();
        foreach (KeyCode key in Enum.GetValues(typeof(KeyCode))) Input.SetKey(key, false);
        UnityEngine.Random.InitState(seed);
        if (scene == null) SceneManager.LoadScene(0);
        else SceneManager.LoadScene(scene);
        // One frame is played right after loading, so even a show before any wait reports a scene
        // that has run once.
        PlayerLoop.Frame();
    }

    public void Wait(float seconds)
    {
        // The frame count is seconds divided by Time.frameDeltaTime, rounded to the nearest
        // integer: with a 0.02 s step, "wait 1" plays 50 frames and "wait 0.01" plays none. The
        // loop stops early once a frame sets isQuitting.
        for (int i = 0; i < Mathf.RoundToInt(seconds / Time.frameDeltaTime) && !Application.isQuitting; i++) PlayerLoop.Frame();
    }

    // One command a line: wait S, press KEY..., hold KEY... S, call NAME [ARG], show.
    public string Run(string line)
    {
        // Empty entries are dropped so that repeated spaces do not make empty words; a blank line
        // returns "" without playing a frame.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        switch (words[0])
        {
            case "wait":
                // A missing number throws IndexOutOfRangeException and a bad one throws
                // FormatException, and Program reports both as an unreadable line.
                Wait(Number(words[1]));
                return "";
            case "press":
            case "hold":
                // For hold, the last word is the duration, so Take leaves it out: "hold Up Right
                // 2" has 4 words and takes 2 keys, Up and Right. Key names are matched without
                // regard to case, and an unknown one throws ArgumentException before any key is
                // set.
                KeyCode[] keys = words.Skip(1).Take(words.Length - (words[0] == "hold" ? 2 : 1)).Select(k => Enum.Parse<KeyCode>(k, true)).ToArray();
                float seconds = words[0] == "hold" ? Number(words[^1]) : 0f;
                // The keys stay down for the whole hold, or for exactly one frame on press.
                foreach (KeyCode key in keys) Input.SetKey(key, true);
                if (words[0] == "hold") Wait(seconds);
                else PlayerLoop.Frame();
                foreach (KeyCode key in keys) Input.SetKey(key, false);
                // One more frame after the release, so scripts see the keys go up before the next
                // command.
                PlayerLoop.Frame();
                return "";
            case "call":
                // Only the third word is passed as the argument; any further words are ignored.
                return Call(words[1], words.Length > 2 ? words[2] : null);
            case "show":
                return Show();
            default:
                return $"unknown command: {words[0]} (wait S, press KEY..., hold KEY... S, call NAME [ARG], show)\n";
        }
    }

    /// <summary>
    /// The invariant culture makes "." the decimal point whatever the machine's locale.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    // Sends the message to every active object that has such a method, as a UI button or a UnityEvent would.
    static string Call(string name, string arg)
    {
        int count = 0;
        foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None))
        {
            // Instance methods only, public or not, looked up on each behaviour's runtime type.
            MethodInfo m = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null) continue;
            // Only the first parameter's type is used; a method without parameters is invoked with
            // no arguments.
            Type type = m.GetParameters().FirstOrDefault()?.ParameterType;
            // An enum argument is parsed by name without regard to case, and any other type goes
            // through Convert.ChangeType, so "2" becomes 2 for an int parameter.
            object value = type == null ? null : type.IsEnum ? Enum.Parse(type, arg, true) : Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
            object result = m.Invoke(b, type == null ? null : new[] { value });
            // A method returning IEnumerator is started as a coroutine on its own behaviour, so
            // its body runs over later frames rather than just building the iterator.
            if (result is IEnumerator routine) b.StartCoroutine(routine);
            count++;
        }
        // Returns a message only when no behaviour had the method; a successful call prints
        // nothing.
        return count == 0 ? $"nothing has {name}\n" : "";
    }

    public string Show()
    {
        var text = new StringBuilder($"== {SceneManager.GetActiveScene().name}, {Time.time:F2} s ==\n");
        foreach (RectTransform ui in UnityEngine.Object.FindObjectsByType<RectTransform>(FindObjectsSortMode.None))
        {
            TextMeshProUGUI label = ui.GetComponent<TextMeshProUGUI>();
            Image image = ui.GetComponent<Image>();
            // Skips pure containers that have children but neither text nor image; a leaf with
            // neither, such as a clock hand, is printed with its Z rotation.
            if (label == null && image == null && ui.childCount > 0) continue;
            text.Append($"  [{ui.name}]");
            // Paragraph breaks become " | " and trailing separators are trimmed, so "A\n\nB"
            // prints as "A | B" on one line.
            if (label != null) text.Append($" \"{label.text.Replace("\n\n", " | ").TrimEnd(' ', '|')}\"");
            if (image != null && image.enabled) text.Append($" image={image.sprite?.name ?? "none"} fill={image.fillAmount:F2}");
            if (label == null && image == null) text.Append($" turned {ui.localEulerAngles.z:F0}");
            text.Append('\n');
        }
        WeatherManager weather = UnityEngine.Object.FindFirstObjectByType<WeatherManager>();
        if (weather != null)
        {
            text.Append($"  weather {weather.currentWeather}, light {weather.mainLight.intensity:F2}, wet floor {weather.floorMaterial.GetFloat("_Smoothness"):F2}");
            // A rain effect counts as on only when it is playing and its object is active in the
            // hierarchy.
            text.Append($", rain {string.Join(", ", weather.allRainVFX.Select(v => v.name + (v.isPlaying && v.gameObject.activeInHierarchy ? " on" : " off")))}\n");
        }
        CaveSignManager signs = UnityEngine.Object.FindFirstObjectByType<CaveSignManager>();
        if (signs != null) text.Append($"  cave signs: {signs.leftSign.sprite?.name ?? "none"} | {signs.rightSign.sprite?.name ?? "none"}\n");
        // Obstacles are found by layer name, which resolves only after Scenes.Register has named
        // layer 9.
        foreach (Transform t in UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).Where(t => t.gameObject.layer == LayerMask.NameToLayer("Prekazka")))
        {
            text.Append($"  obstacle {t.name} at {t.position}\n");
        }
        foreach (Player p in UnityEngine.Object.FindObjectsByType<Player>(FindObjectsSortMode.None))
        {
            var held = new List<string>();
            foreach (MonoBehaviour u in p.GetComponents<MonoBehaviour>())
            {
                // Chrt, Jesterka and Kanec report their own hasUpgrade flag, while Ptak and Drak
                // count as held whenever their component is present.
                bool has = u is Upgrade_Chrt c ? c.hasUpgrade : u is Upgrade_Jesterka j ? j.hasUpgrade : u is Upgrade_Kanec k ? k.hasUpgrade : u is Upgrade_Ptak || u is Upgrade_Drak;
                bool active = u is Upgrade_Chrt c2 ? c2.isUpgradeActive : u is Upgrade_Jesterka j2 ? j2.isUpgradeActive : u is Upgrade_Kanec k2 && k2.isUpgradeActive;
                if (has) held.Add(u.GetType().Name.Replace("Upgrade_", "") + (active ? " (active)" : ""));
            }
            text.Append($"  {p.playerName}: at {p.transform.position}, speed {p.current_speed:F1}, lap {p.currentLap}, checkpoint {p.lastCheckpoint}");
            text.Append($", grip {p.normal_grip:F1}{(p.isDrifting ? ", drifting" : "")}{(held.Count > 0 ? ", holds " + string.Join(", ", held) : "")}");
            text.Append($"{(p.isKnockedOut ? ", knocked out" : "")}{(p.enabled ? "" : ", frozen")}\n");
            DustController dust = p.GetComponent<DustController>();
            if (dust != null)
            {
                // Uses only the first dust system, and it needs the same kart to also carry
                // SimpleDriftMarks and VehicleBlobShadow.
                text.Append($"    dust {(dust.dustSystems[0].emission.enabled ? "on" : "off")}, drift marks {(p.GetComponent<SimpleDriftMarks>().leftTrail.emitting ? "on" : "off")}");
                text.Append($", shadow alpha {p.GetComponent<VehicleBlobShadow>().shadowVisual.GetComponent<Renderer>().sharedMaterial.color.a:F2}, camera at {Camera.main.transform.position}\n");
            }
        }
        foreach (BotDriver d in UnityEngine.Object.FindObjectsByType<BotDriver>(FindObjectsSortMode.None))
        {
            text.Append($"  {d.name}: at {d.transform.position}, speed {d.rb.linearVelocity.magnitude:F1}\n");
        }
        foreach (ArcadeCarController a in UnityEngine.Object.FindObjectsByType<ArcadeCarController>(FindObjectsSortMode.None))
        {
            text.Append($"  {a.name}: at {a.transform.position}, speed {a.sphereRB.linearVelocity.magnitude:F1}\n");
        }
        foreach (AudioSource s in UnityEngine.Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None))
        {
            heardOneShots.TryGetValue(s, out int heard);
            // Prints only clips added since the last Show: a source with 3 one-shots, of which 1
            // was already seen, prints the 2nd and 3rd and then stores 3.
            string shots = string.Join(", ", s.oneShots.Skip(heard).Select(c => c.name));
            heardOneShots[s] = s.oneShots.Count;
            // Looping or still-running clips are listed on every Show, unlike one-shots.
            if (s.isPlaying) text.Append($"  sound {s.name}: {s.clip.name}, pitch {s.pitch:F2}, volume {s.volume:F2}\n");
            if (shots.Length > 0) text.Append($"  sound {s.name} played {shots}\n");
        }
        return text.ToString();
    }
}
