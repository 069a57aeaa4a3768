// The engine's part: builds scene 0, starts the runner for the local player, and turns each typed
// command into the input of a frame, then runs frames until what it started is over. The second
// player's peer is played by the network stand-in: their character and RPCs arrive from here.
using System;
using System.Globalization;
using System.Linq;
using Fusion;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    /// <summary>
    /// Player 1 is the local peer that StartGame joins first, so the runner treats it as scene
    /// authority; player 2 joins only through the join command.
    /// </summary>
    public static readonly PlayerRef Local = new(1), Other = new(2);
    public static NetworkRunner Runner => TheScene.Runner;

    /// <summary>
    /// Engine.Reset destroys every root, the runner's object included, so TheScene.Build finds a
    /// dead Runner and remakes it with the assets. The seed is applied after the reset and before
    /// the scene is built, so one seed gives one Random.Range sequence from the start.
    /// </summary>
    public static void Start(int? seed = null)
    {
        Engine.Reset();
        if (seed is int s) UnityEngine.Random.InitState(s);
        SceneManager.Builders.Clear();
        SceneManager.Builders.Add(TheScene.Build);
        SceneManager.LoadScene(0);
        // This call must follow the scene load, because StartGame attaches the network objects it
        // finds in the scene and only then joins the local player.
        Runner.StartGame(Local);
        Settle();
    }

    /// <summary>
    /// Returns false when the first word is unknown or the line is blank, since FirstOrDefault then
    /// gives null. A missing or unparsable argument throws instead, and Program reports it with the
    /// line.
    /// </summary>
    public static bool Do(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words.FirstOrDefault())
        {
            case "ui":
                // The button's onClick is called directly rather than found by position, and the
                // Mouse0 press that follows runs with pointerOverUI still set.
                EventSystem.current.pointerOverUI = true;
                GameObject.Find(words[1]).GetComponent<Button>().onClick.Invoke();
                Press(KeyCode.Mouse0);
                break;
            case "hover":
                EventSystem.current.pointerOverUI = words.Length > 1;
                // With no name, hover clears both the flag and the pointed object. It runs a
                // single frame and no Settle.
                EventSystem.current.Point(words.Length > 1 ? GameObject.Find(words[1]) : null);
                Engine.Frame();
                break;
            case "click":
                EventSystem.current.pointerOverUI = false;
                // Maps world x, y to screen pixels through the main camera. With the camera at (0,
                // 0, -10), orthographicSize 5 and a 720-pixel height, one unit is 72 pixels, so
                // "click 2 1" puts the mouse at (784, 432).
                Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(Number(1), Number(2)));
                Press(KeyCode.Mouse0);
                break;
            case "rclick":
                // Keeps the mouse position left by the last click.
                Press(KeyCode.Mouse1);
                break;
            case "key":
                Press(Enum.Parse<KeyCode>(words[1]));
                break;
            case "join":
                // First throws when no class has that name. Join tells the IPlayerJoined listeners
                // before the character exists; Spawn then makes player 2 the clone's authority,
                // and the spawned object is handed to the turn order.
                var chosen = TheScene.Classes.First(c => c.name == words[1]);
                Runner.Join(Other);
                TurnbasedManager.Instance.AddPlayerToTurnOrderRpc(Runner.Spawn(chosen.playerObj, chosen.spawnPosition, Quaternion.identity, Other));
                break;
            case "pass":
                TurnbasedManager.Instance.NextTurnRpc();
                break;
            case "wait":
                // Runs exactly the given number of frames and skips the closing Settle; a count of
                // zero or less runs none.
                for (int i = int.Parse(words[1]); i > 0; i--) Engine.Frame();
                return true;
            case "state":
                Console.Write(State());
                return true;
            default:
                return false;
        }
        Settle();
        return true;
    }

    static void Press(KeyCode key)
    {
        // Frame clears Input.Down and Input.Up at its end, so the key reads as down for exactly
        // one frame and as up for the next.
        Input.Down.Add(key);
        Engine.Frame();
        Input.Up.Add(key);
        Engine.Frame();
    }

    /// <summary>Runs frames while something walks or a spell object lives.</summary>
    static void Settle()
    {
        // Capped at 600 frames, ten seconds at 1/60 s each, so a walker that never arrives cannot
        // hold the command forever; it also stops once the application has quit.
        for (int i = 0; i < 600 && !Application.HasQuit && (Object.FindObjectsOfType<MoveGameObject>().Any(m => m.TargetToMove)
                 || Object.FindObjectsOfType<SpellAttack>().Any()); i++)
            Engine.Frame();
        // One more frame always runs, so even a command that starts no motion gets a frame after
        // it.
        Engine.Frame();
    }

    /// <summary>What the screen shows.</summary>
    public static string State()
    {
        var lines = Object.FindObjectsOfType<PlayerManager>()
            .Select(p => $"{p.tag} {p.SpriteOfMe.name} at {(Vector2)p.transform.position} hp {p.MyHealth.Hp?.text}").ToList();
        lines.Add($"movement {Text("MovementBar")}");
        // Counts Image components in active children only, so hidden points are not counted.
        lines.Add($"action points {GameObject.Find("ActionPoints").GetComponentsInChildren<Image>().Length}");
        lines.Add("spell bar: " + string.Join(", ", GameObject.Find("SpellBar").GetComponent<SpellbarManager>().spellHolderList.Select(h =>
            !h.Spell ? "empty" : $"{h.Spell.Name} Lvl {h.Spell.Lvl}" + (h.currentCooldown > 0 ? $" cooldown {h.currentCooldown}" : ""))));
        // Find sees active objects only, so an inactive EndTurn reads as hidden.
        lines.Add("end turn " + (GameObject.Find("EndTurn") ? "shown" : "hidden"));
        lines.Add("turn order: " + string.Join(", ", GameObject.Find("TurnOrder").GetComponentsInChildren<GetImageFromChildObject>()
            .Select(p => p.GetImage().sprite.name + (p.transform.localScale.y > 1 ? " (current)" : ""))));
        if (GameObject.Find("PowerUpMenu"))
            lines.Add("power-ups: " + string.Join(", ", GameObject.Find("PowerUpMenu").GetComponent<PowerUpMenu>().PowerUpList
                .Select(p => $"{Text(p.gameObject.name + "/Name")} ({Text(p.gameObject.name + "/Lvl")})")));
        if (GameObject.Find("DamagePopUp").GetComponent<Animation>().isPlaying) lines.Add($"pop-up {Text("DamagePopUp")}");
        if (GameObject.Find("SpellInfo"))
            lines.Add($"spell info: {Text("SpellInfo/SpellName")}: {Text("SpellInfo/SpellDescription")} cooldown {Text("SpellInfo/CooldownValue")}"
                      + $" cost {GameObject.Find("SpellInfo").GetComponentsInChildren<Image>().Length}");
        if (GameObject.Find("TreasureChest") is { } chest) lines.Add($"chest at {(Vector2)chest.transform.position}");
        if (GameObject.Find("WaitingForPlayers")) lines.Add(Text("WaitingForPlayers"));
        return string.Join("\n", lines) + "\n";
    }

    /// <summary>
    /// Takes a Find path such as "SpellInfo/SpellName" and reads the first TMP_Text in that
    /// object's active subtree.
    /// </summary>
    static string Text(string path) => GameObject.Find(path).GetComponentInChildren<TMP_Text>().text;
}
