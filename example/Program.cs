using System;
using System.Globalization;
using System.Linq;
using System.Text;
using BingBongCommunication;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Zorro.Core;

/// <summary>
/// The start: does the host's part. Builds the game's scene, loads the plug-in as the mod loader
/// does, then reads the player's actions from standard input, one a line, runs a frame after each
/// (60 a second) and prints what the screen shows.
/// </summary>
public static class Host
{
    public static void Main()
    {
        Start();
        Console.Write(Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Blank lines and lines whose first non-blank character is '#' are skipped with no
            // echo and no frame, so a script can carry comments.
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith('#')) continue;
            Console.WriteLine("> " + line.Trim());
            try
            {
                Do(line);
                Console.Write(Screen());
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.WriteLine($"cannot read '{line.Trim()}': {e.Message}");
            }
        }
    }

    public static void Start()
    {
        GameScene.Build();
        // AddComponent runs the plug-in's Awake at once; the frame after it runs the first round
        // of Updates.
        new GameObject("BepInEx_Manager").AddComponent<Plugin>();
        Engine.Frame();
    }

    public static void Do(string command)
    {
        string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A missing argument becomes an empty string, which Number and Enum.Parse reject with
        // exceptions that Main catches.
        string arg = words.Length > 1 ? words[1] : "";
        Character me = Character.localCharacter;
        CharacterItems items = me.refs.items;
        switch (words[0])
        {
            case "press": Keyboard.current[Enum.Parse<Key>(arg)].Press(); break;
            case "release": Keyboard.current[Enum.Parse<Key>(arg)].Release(); break;
            case "mouse": Mouse.current.position.value = new Vector2(Number(arg), Number(words[2])); break;
            case "click":
                // The button is held for one frame and released before the closing frame of Do, so
                // the release is seen one frame after the press.
                ButtonControl button = arg == "left" ? Mouse.current.leftButton : arg == "right" ? Mouse.current.rightButton : throw new ArgumentException("left or right");
                button.Press();
                Engine.Frame();
                button.Release();
                break;
            case "drop":
                // Both flags are raised so the guard in DoDropping passes; dropWasReleased is
                // cleared afterwards so later frames see no release.
                items.pressedDrop = true;
                me.input.dropWasReleased = true;
                items.DoDropping();
                me.input.dropWasReleased = false;
                break;
            case "slot": items.EquipSlot(Optionable<byte>.Some(byte.Parse(arg))); break;
            case "unselect":
                // The flag is up only while EquipSlot runs, so code reached from that call sees
                // the unselect press and later frames do not.
                me.input.unselectSlotWasPressed = true;
                items.EquipSlot(Optionable<byte>.None);
                me.input.unselectSlotWasPressed = false;
                break;
            case "use":
                if (me.data.currentItem != null) me.data.currentItem.StartUsePrimary();
                break;
            case "faint": me.data.fullyConscious = false; break;
            case "climb": me.data.isClimbingAnything = true; break;
            case "leave": PhotonNetwork.InRoom = false; break;
            case "wall":
                // A wall on the Terrain layer whose face is D metres in front of the right arm.
                var wall = new GameObject("Wall") { layer = LayerMask.NameToLayer("Terrain") };
                BoxCollider box = wall.AddComponent<BoxCollider>();
                box.size = new Vector3(4f, 4f, 0.2f);
                // Forward is fixed at +z, so the box's centre sits D + 0.1 ahead, which is half
                // its 0.2 depth past the face. With the arm at z 0.2, 'wall 2' puts the centre at
                // z 2.3 and the face at z 2.2.
                wall.transform.position = me.GetBodypart(BodypartType.Arm_R).transform.position + (Number(arg) + 0.1f) * wall.transform.forward;
                break;
            case "language":
                // A number is cast with no range check, so 'language 3' gives GE and 99 gives an
                // unnamed value; otherwise the text must match a name exactly.
                LocalizedText.CURRENT_LANGUAGE = int.TryParse(arg, out int n) ? (LocalizedText.Language)n : Enum.Parse<LocalizedText.Language>(arg);
                break;
            case "wait":
                // Seconds are rounded to 60 Hz frames and one fewer is run here, because the frame
                // at the end of Do completes the count. 'wait 0.5' runs 29 frames here plus 1, and
                // 'wait 0' still runs one.
                for (int i = (int)Math.Round(Number(arg) * 60f); i > 1; i--) Engine.Frame();
                break;
            default: throw new ArgumentException("unknown command");
        }
        Engine.Frame();
    }

    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    // What is in the hands and where, whether the HUD is held up, each visible text with its
    // path (and its alpha when below 1), and the selected object.
    public static string Screen()
    {
        var screen = new StringBuilder();
        Character me = Character.localCharacter;
        Item held = me.data.currentItem;
        string hands = held == null ? "empty"
            : $"{held.gameObject.name} at {held.transform.position - me.GetBodypart(BodypartType.Arm_R).transform.position} from the right arm";
        screen.AppendLine($"hands: {hands}; HUD held up: {GUIManager.instance.wheelActive}");
        foreach (Transform root in Engine.All<Transform>().Where(t => t.parent is null))
        {
            Texts(root, root.gameObject.name, 1f, screen);
        }
        GameObject selected = EventSystem.current.currentSelectedGameObject;
        screen.AppendLine($"selected: {(selected == null ? "none" : selected.name)}");
        return screen.ToString();
    }

    private static void Texts(Transform t, string path, float alpha, StringBuilder screen)
    {
        if (!t.gameObject.activeSelf) return;
        CanvasGroup group = t.GetComponent<CanvasGroup>();
        // A group that ignores parent groups resets the inherited alpha; any other group
        // multiplies into it, so 0.5 inside 0.5 gives 0.25.
        if (group != null && group.enabled) alpha = group.ignoreParentGroups ? group.alpha : alpha * group.alpha;
        TextMeshProUGUI text = t.GetComponent<TextMeshProUGUI>();
        float shown = text == null ? 0f : alpha * text.alpha;
        if (text != null && text.enabled && text.text.Length > 0 && shown > 0f)
        {
            screen.AppendLine($"  {path}: {text.text}{(shown < 1f ? $" (alpha {shown:0.00})" : "")}");
        }
        foreach (Transform child in t)
        {
            Texts(child, path + "/" + child.gameObject.name, alpha, screen);
        }
    }
}
