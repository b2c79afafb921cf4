using System;
using System.Collections;
using Photon.Pun;
using UnityEngine;

namespace BingBongCommunication
{
    /// <summary>
    /// Drives the summoned companion's lifecycle each frame: spawn on opening the wheel, speak the
    /// chosen line, then despawn when speech ends, on cancel, drop, slot switch or losing
    /// consciousness.
    /// </summary>
    internal sealed class BingBongController : MonoBehaviour
    {
        internal static BingBongController Instance { get; private set; }

        private readonly BingBongWheel wheel = new();

        private Toast toast;
        private Item held;
        private Coroutine pendingDestroy;

        private void Awake()
        {
            // The last component to wake becomes the one the static hooks reach; only one is
            // expected per session.
            Instance = this;
            toast = gameObject.AddComponent<Toast>();
        }

        private void Update()
        {
            Character local = Character.localCharacter;
            if (local == null)
            {
                CloseWheel();
                Forget();
                return;
            }

            // "is not null" bypasses Unity's overloaded equality, so this is true even for a
            // destroyed item, and the next check then catches it via the overloaded "==".
            if (held is not null)
            {
                // Gone from the hands (dropped, destroyed, ...): forget it.
                if (held == null || local.data.currentItem != held)
                {
                    Debug("BingBong left the hands.");
                    CloseWheel();
                    Forget();
                }
            }

            // Runs after the hands check, so the item is only destroyed while it is still the
            // current item; DestroyHeld forgets it either way.
            if (held != null && !local.data.fullyConscious) // fallen unconscious
            {
                CloseWheel();
                DestroyHeld(local);
                return;
            }

            if (BingBongWheel.IsOpen)
            {
                UpdateWheel(local);
            }
            else if (InputCompat.GetKeyDown(PluginConfig.WheelKey.Value))
            {
                TryOpen(local);
            }
        }

        private void TryOpen(Character character)
        {
            GUIManager gui = GUIManager.instance;
            // Spawning uses PhotonNetwork.Instantiate and RPCs, so nothing opens outside a room or
            // while another wheel or window has the input.
            if (gui == null || gui.wheelActive || gui.windowBlockingInput || !character.data.fullyConscious || !PhotonNetwork.InRoom)
            {
                return;
            }

            // When the companion is already in hand, the wheel reopens on it without a second
            // spawn, and the hand checks below are skipped.
            bool holding = held != null && character.data.currentItem == held;
            if (!holding)
            {
                // Spawning needs a free, grabbable hand.
                if (character.data.currentItem != null)
                {
                    toast.Show(Messages.HandsFull);
                    return;
                }
                if (character.data.isClimbingAnything)
                {
                    toast.Show(Messages.Climbing);
                    return;
                }
            }

            (int[] indices, string[] lines) = BingBongSource.GetLines();
            if (lines.Length == 0)
            {
                toast.Show(Messages.NotFound);
                return;
            }

            // Reopening must stop a pending despawn first, or the item being talked to could
            // vanish under the open wheel.
            CancelPendingDestroy();
            if (!wheel.Open(indices, lines))
            {
                return;
            }

            // Spawns only after the wheel opened, so a missing vanilla wheel never leaves a stray
            // item in the hands.
            if (!holding)
            {
                SpawnInHands(character);
            }
        }

        private void UpdateWheel(Character character)
        {
            if (held == null) // the scene changed out from under us
            {
                CloseWheel();
                return;
            }

            // Right-click pages forward; left-click follows the arrow under the
            // cursor, or pages back.
            if (InputCompat.RightClickDown())
            {
                wheel.Tab(1);
            }
            else if (InputCompat.LeftClickDown())
            {
                int arrow = wheel.ArrowUnderMouse();
                // An arrow result of 0 means the click missed both arrows, which then counts as
                // paging back.
                wheel.Tab(arrow != 0 ? arrow : -1);
            }

            wheel.UpdateHover();

            // Choosing happens on key release: while the key is held the wheel stays up and only
            // hover and paging update.
            if (InputCompat.GetKey(PluginConfig.WheelKey.Value))
            {
                return; // hold the key to keep the wheel open
            }

            int line = wheel.Hovered;
            CloseWheel();

            // Releasing with nothing hovered (inside the dead zone or on an empty slice) cancels
            // by despawning the companion instead of speaking.
            if (line < 0)
            {
                DestroyHeld(character);
            }
            else
            {
                Speak(character, line);
            }
        }

        private void CloseWheel()
        {
            if (BingBongWheel.IsOpen)
            {
                wheel.Close();
            }
        }

        private void SpawnInHands(Character character)
        {
            Transform arm = character.GetBodypart(BodypartType.Arm_R).transform;
            // Stop short of a wall rather than pushing the item through it.
            Vector3 offset = 0.6f * arm.forward;
            if (Physics.Raycast(arm.position, arm.forward, out RaycastHit hit, 0.6f,
                                LayerMask.GetMask("Terrain", "Map")))
            {
                // Example: a wall hit at 0.5 gives max(0.1, 0.1) = 0.1 along the arm; a hit at 0.3
                // still clamps to 0.1, never behind the hand.
                offset = Mathf.Max(hit.distance - 0.4f, 0.1f) * arm.forward;
            }

            GameObject instance = PhotonNetwork.Instantiate(BingBongSource.PrefabPath, arm.position + offset, Quaternion.identity);
            PhotonView view = instance.GetComponent<PhotonView>();
            // Register the spawned item's instance data first.
            view.RPC("SetItemInstanceDataRPC", RpcTarget.All, NewInstanceData());

            // Clear the selected backpack slot, then let the game's EquipSlotRpc
            // take the spawned object into the hands.
            CharacterItems items = character.refs.items;
            if (items.currentSelectedSlot.IsSome)
            {
                // The previous slot is kept in lastSelectedSlot, and no slot stays selected, so
                // OnEquipSlot sees this as the empty-slot equip and lets it through.
                items.lastSelectedSlot = items.currentSelectedSlot;
                items.currentSelectedSlot = Zorro.Core.Optionable<byte>.None;
            }

            // Set before the equip RPC so the hooks that fire during it already know which item is
            // ours.
            held = instance.GetComponent<Item>();
            items.photonView.RPC("EquipSlotRpc", RpcTarget.All, -1, view.ViewID);
            Debug($"Spawned BingBong (view {view.ViewID}).");
        }

        private void Speak(Character character, int index)
        {
            Action_AskBingBong ask = BingBongSource.GetAsk(held);
            if (ask == null)
            {
                DestroyHeld(character);
                return;
            }

            held.photonView.RPC("Ask", RpcTarget.All, index, false);
            Debug($"Ask line #{index}.");
            // The item and ask are captured now so the coroutine can tell whether a newer spawn
            // replaced this one.
            pendingDestroy = StartCoroutine(DestroyAfterTalking(character, held, ask));
        }

        private IEnumerator DestroyAfterTalking(Character character, Item item, Action_AskBingBong ask)
        {
            // Give the voice a second to start, then wait until the audio and its
            // subtitle are done (or never began).
            float voiceStart = Time.time + 1f;
            bool started = false;
            // Example: with speech from 1.0 s to 4.0 s the loop exits at 4.0 s; if speech never
            // starts it exits just after 3.0 s.
            while (true)
            {
                if (Time.time >= voiceStart)
                {
                    bool speaking = ask.source.isPlaying || ask.subtitles.gameObject.activeSelf;
                    if (speaking)
                    {
                        started = true;
                    }
                    else if (started || Time.time > voiceStart + 2f)
                    {
                        break;
                    }
                }
                yield return null;
            }

            yield return new WaitForSeconds(PluginConfig.DestroyDelay.Value);

            pendingDestroy = null;
            // held may have been reset or replaced during the wait; only the same item, still in
            // hand, is destroyed.
            if (held == item && character.data.currentItem == item) // don't yank a new spawn
            {
                DestroyHeld(character);
            }
        }

        private void DestroyHeld(Character character)
        {
            // Only the item this controller spawned is destroyed, and only while it is in hand;
            // otherwise the reference is simply dropped.
            if (held != null && character.data.currentItem == held)
            {
                character.refs.items.photonView.RPC("DestroyHeldItemRpc", RpcTarget.All);
                Debug("Destroyed BingBong.");
            }
            Forget();
        }

        internal void CancelPendingDestroy()
        {
            if (pendingDestroy != null)
            {
                StopCoroutine(pendingDestroy);
                pendingDestroy = null;
                Debug("Pending destroy cancelled.");
            }
        }

        private void Forget()
        {
            CancelPendingDestroy();
            held = null;
        }

        // --- Vanilla hooks ---

        // Bing Bong is being used: the interaction is in progress, so the
        // despawn-when-done timer must not fire mid-dialogue.
        internal void OnItemUsed(Item item)
        {
            if (held != null && item == held)
            {
                CancelPendingDestroy();
            }
        }

        // CharacterItems.EquipSlot is about to run. Returns false to swallow it.
        internal bool OnEquipSlot(CharacterItems items)
        {
            Character character = items.character;
            // An empty selected slot means the equip targets the hands-only state used by the
            // spawn itself, which must pass.
            if (!character.IsLocal || held == null || character.data.currentItem != held || items.currentSelectedSlot.IsSome)
            {
                return true; // not about Bing Bong
            }

            // Switching slots while Bing Bong is held despawns it; the unselect
            // press itself is swallowed.
            CloseWheel();
            DestroyHeld(character);
            // With the spawn's own equip excluded above, any other slot change despawns the
            // companion; only the unselect press is also swallowed, other equips go on.
            return !character.input.unselectSlotWasPressed;
        }

        // CharacterItems.DoDropping: intercept the drop while Bing Bong is
        // held, treating it like a tap so no charge ever builds up.
        // Returns false to swallow the drop entirely.
        internal bool HandleDropping(CharacterItems items)
        {
            Character character = items.character;
            if (!character.IsLocal || held == null || character.data.currentItem != held
                || !items.pressedDrop || !character.input.dropWasReleased || held.progress > 0f) // still talking
            {
                return true; // vanilla handling
            }

            items.throwChargeLevel = 0f;   // drop, not toss - no distance boost
            items.pressedDrop = false;     // no "fake pick-up" on release
            DestroyHeld(character);
            return false;
        }

        private static ItemInstanceData NewInstanceData()
        {
            ItemInstanceData data = new(Guid.NewGuid());
            // Registered locally before being sent so this client resolves the data by its new
            // GUID too.
            ItemInstanceDataHandler.AddInstanceData(data);
            return data;
        }

        private static void Debug(string message)
        {
            if (PluginConfig.DebugLogging.Value)
            {
                Plugin.Log.LogInfo(message);
            }
        }
    }
}
