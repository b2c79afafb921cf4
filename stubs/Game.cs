// Stand-in for the game, which can't be had here: the character with its items, input and body
// parts, items and their instance data, the companion's ask action, the HUD with its emote wheel,
// localization, and GameScene.Build(), which lays out the scene that the plug-in runs in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zorro.Core;

namespace Zorro.Core
{
    public readonly struct Optionable<T>
    {
        private Optionable(T value)
        {
            IsSome = true;
            Value = value;
        }

        public bool IsSome { get; }
        public T Value { get; }
        public static Optionable<T> None => default;
        public static Optionable<T> Some(T value) => new(value);
    }
}

public enum BodypartType { Arm_L, Arm_R }

public sealed class Bodypart : MonoBehaviour
{
    public BodypartType partType;
}

public sealed class Character : MonoBehaviour
{
    public static Character localCharacter;
    public CharacterData data = new();
    public CharacterRefs refs = new();
    public CharacterInput input = new();
    public Bodypart[] bodyparts;

    public bool IsLocal => this == localCharacter;
    public Bodypart GetBodypart(BodypartType type) => bodyparts.First(b => b.partType == type);

    public sealed class CharacterData
    {
        public Item currentItem;
        public bool fullyConscious = true;
        public bool isClimbingAnything;
    }

    public sealed class CharacterRefs
    {
        public CharacterItems items;
    }

    public sealed class CharacterInput
    {
        public bool unselectSlotWasPressed;
        public bool dropWasReleased;
    }
}

public sealed class CharacterItems : MonoBehaviourPun
{
    public Character character;
    public Optionable<byte> currentSelectedSlot;
    public Optionable<byte> lastSelectedSlot;
    public bool pressedDrop;
    public float throwChargeLevel;
    public Item[] slots = new Item[3];

    // Selects a slot (None unselects) and equips what it holds.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EquipSlot(Optionable<byte> slot)
    {
        currentSelectedSlot = slot;
        photonView.RPC("EquipSlotRpc", RpcTarget.All, slot.IsSome ? slot.Value : -1, -1);
    }

    // Takes the object with that view into the hands, else the slot's item; -1 and -1 empty them.
    public void EquipSlotRpc(int slotID, int objectViewID)
    {
        character.data.currentItem = objectViewID >= 0 ? PhotonView.Find(objectViewID).GetComponent<Item>()
            : slotID >= 0 ? slots[slotID] : null;
    }

    public void DestroyHeldItemRpc()
    {
        Item item = character.data.currentItem;
        character.data.currentItem = null;
        if (item != null) UnityEngine.Object.DestroyImmediate(item.gameObject);
    }

    // On a released drop the held item leaves the hands and its slot, and stays on the ground.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DoDropping()
    {
        Item item = character.data.currentItem;
        if (!pressedDrop || !character.input.dropWasReleased || item == null) return;
        pressedDrop = false;
        character.data.currentItem = null;
        slots = slots.Select(s => s == item ? null : s).ToArray();
        item.transform.SetParent(null, true);
    }
}

public sealed class ItemInstanceData
{
    public ItemInstanceData(Guid guid) => this.guid = guid;
    public Guid guid;
}

public static class ItemInstanceDataHandler
{
    private static readonly Dictionary<Guid, ItemInstanceData> instances = new();
    public static void AddInstanceData(ItemInstanceData data) => instances[data.guid] = data;
}

public sealed class Item : MonoBehaviourPun
{
    public float progress;
    public ItemInstanceData instanceData;

    // A use has begun.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void StartUsePrimary() => progress = Math.Max(progress, 0.01f);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void StartUseSecondary() => progress = Math.Max(progress, 0.01f);

    public void SetItemInstanceDataRPC(ItemInstanceData data) => instanceData = data;
}

public sealed class Action_AskBingBong : MonoBehaviour
{
    public Response[] responses;
    public AudioSource source;
    public TextMeshProUGUI subtitles;

    // Plays the line and shows its text until it ends; a line without a voice does nothing.
    public void Ask(int index, bool option)
    {
        Response response = responses[index];
        if (response.clip == null) return;
        source.PlayOneShot(response.clip);
        subtitles.text = LocalizedText.GetText(response.subtitleID, true);
        subtitles.gameObject.SetActive(true);
    }

    private void Update()
    {
        if (subtitles.gameObject.activeSelf && !source.isPlaying) subtitles.gameObject.SetActive(false);
    }

    public sealed class Response
    {
        public string subtitleID;
        public AudioClip clip;
    }
}

public sealed class GUIManager : MonoBehaviour
{
    public static GUIManager instance;
    public GameObject emoteWheel;
    public bool windowBlockingInput;

    // The game's own emote wheel is open.
    public bool wheelActive
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get => emoteWheel != null && emoteWheel.activeSelf;
    }
}

public sealed class EmoteWheel : MonoBehaviour
{
    public TextMeshProUGUI selectedEmoteName;
    public Button nextButton;
    public Button prevButton;
    public EmoteWheelSlice[] slices;
}

public sealed class EmoteWheelSlice : MonoBehaviour
{
    public Button button;
    public Image image;
}

public static class LocalizedText
{
    public enum Language { EN, FR, IT, GE, SP, SP_LA, PT, RU, UKR, CH, TW, JP, KR, PL, TR }

    public static Language CURRENT_LANGUAGE;
    public static readonly Dictionary<string, string> texts = new();

    public static string GetText(string id, bool warnIfMissing) => texts.GetValueOrDefault(id, id);
}

/// <summary>The stand-in's own: builds the game's scene in one call.</summary>
public static class GameScene
{
    private static readonly TMP_FontAsset font = new() { name = "GameFont" };

    // A 1920x1080 overlay HUD with the emote wheel at its centre, the local character with a
    // right arm and a plain item in slot 0, in a room, and the two companion prefabs.
    public static void Build()
    {
        GameObject hud = Rect("HUD", null, 960f, 540f, 1920f, 1080f);
        hud.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
        GUIManager.instance = hud.AddComponent<GUIManager>();
        EventSystem.current = new GameObject("EventSystem").AddComponent<EventSystem>();

        GameObject wheelObject = Rect("EmoteWheel", hud.transform, 0f, 0f, 600f, 600f);
        EmoteWheel wheel = wheelObject.AddComponent<EmoteWheel>();
        wheel.selectedEmoteName = Text(Rect("Name", wheelObject.transform, 0f, 0f, 200f, 60f), "");
        wheel.nextButton = Text(Rect("Next", wheelObject.transform, 300f, 0f, 80f, 80f), ">").gameObject.AddComponent<Button>();
        wheel.prevButton = Text(Rect("Prev", wheelObject.transform, -300f, 0f, 80f, 80f), "<").gameObject.AddComponent<Button>();
        string[] compass = { "N", "NE", "E", "SE", "S", "SW", "W", "NW" };
        wheel.slices = compass.Select((name, i) =>
        {
            GameObject s = Rect(name, wheelObject.transform, 200f * MathF.Sin(i * MathF.PI / 4), 200f * MathF.Cos(i * MathF.PI / 4), 120f, 120f);
            EmoteWheelSlice slice = s.AddComponent<EmoteWheelSlice>();
            slice.button = s.AddComponent<Button>();
            slice.image = Rect("Icon", s.transform, 0f, 0f, 80f, 80f).AddComponent<Image>();
            return slice;
        }).ToArray();
        wheelObject.SetActive(false);
        GUIManager.instance.emoteWheel = wheelObject;

        var player = new GameObject("Player");
        Character character = Character.localCharacter = player.AddComponent<Character>();
        player.AddComponent<PhotonView>().ViewID = 1;
        CharacterItems items = character.refs.items = player.AddComponent<CharacterItems>();
        items.character = character;
        var arm = new GameObject("Arm_R");
        arm.transform.SetParent(player.transform, false);
        arm.transform.localPosition = new Vector3(0.3f, 1.2f, 0.2f);
        character.bodyparts = new[] { arm.AddComponent<Bodypart>() };
        character.bodyparts[0].partType = BodypartType.Arm_R;
        var flare = new GameObject("Flare");
        flare.transform.SetParent(arm.transform, false);
        items.slots[0] = flare.AddComponent<Item>();

        PhotonNetwork.InRoom = true;
        LocalizedText.CURRENT_LANGUAGE = LocalizedText.Language.EN;
        Companion("BingBong_Prop Variant");
        Companion("BingBong");
    }

    private static void Companion(string name)
    {
        var go = new GameObject(name);
        go.AddComponent<Item>();
        go.AddComponent<PhotonView>();
        Action_AskBingBong ask = go.AddComponent<Action_AskBingBong>();
        ask.source = go.AddComponent<AudioSource>();
        ask.subtitles = Text(Rect("Subtitles", go.transform, 0f, 0f, 600f, 60f), "");
        ask.subtitles.gameObject.SetActive(false);
        ask.responses = Enumerable.Range(0, 28).Select(i =>
        {
            LocalizedText.texts["BINGBONG_" + i] = "Line " + i;
            return new Action_AskBingBong.Response { subtitleID = "BINGBONG_" + i, clip = new AudioClip { length = 2f } };
        }).ToArray();
        Resources.Add("0_Items/" + name, go);
    }

    private static GameObject Rect(string name, Transform parent, float x, float y, float width, float height)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        var rect = (RectTransform)go.transform;
        rect.anchoredPosition = new Vector2(x, y);
        rect.sizeDelta = new Vector2(width, height);
        return go;
    }

    private static TextMeshProUGUI Text(GameObject go, string text)
    {
        TextMeshProUGUI t = go.AddComponent<TextMeshProUGUI>();
        t.text = text;
        t.font = font;
        return t;
    }
}
