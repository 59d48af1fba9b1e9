// Does the hosts' part: loads the plug-in as BepInEx would, picks the replacement for a suit as the
// model replacement API would, and runs the frames of a local player as the game and engine would.
using System;
using Dissonance;
using Example;
using GameNetcodeStuff;
using JigglePhysics;
using ModelReplacement;
using UnityEngine;
using VenaChraesV4ModelReplacement;

// The config is BepInEx/config/com.lorviria.venachraesv4.cfg under the current folder.
new GameObject("BepInEx_Manager").AddComponent<Plugin>();
Console.WriteLine($"Override: {ModelReplacementAPI.OverrideType?.Name ?? "none"}; default: {ModelReplacementAPI.DefaultType?.Name ?? "none"}; " +
    $"suits: {string.Join(", ", ModelReplacementAPI.SuitTypes.Keys)}");

string suit = args.Length > 0 ? args[0] : "";
Type type = ModelReplacementAPI.OverrideType
    ?? (ModelReplacementAPI.SuitTypes.TryGetValue(suit, out Type suitType) ? suitType : ModelReplacementAPI.DefaultType);
if (type == null)
{
    Console.WriteLine($"No replacement is registered for the suit \"{suit}\".");
    return;
}

GameObject model = Art.AddModel(Assets.MainAssetBundle);
StartOfRound round = new GameObject("StartOfRound").AddComponent<StartOfRound>();
round.voiceChatModule = round.gameObject.AddComponent<DissonanceComms>();
round.voiceChatModule.LocalPlayerName = "Player";
var voice = new VoicePlayerState { Name = "Player" };
round.voiceChatModule.Players.Add(voice);
var player = new GameObject("Player");
round.localPlayerController = player.AddComponent<PlayerControllerB>();
var replacement = (BodyReplacementBase)player.AddComponent(type);
Console.WriteLine($"Suit \"{suit}\" gets {type.Name}.");

Transform eyelid = Art.Find(model, "j_f_mabup_01_l"), jaw = Art.Find(model, "j_f_ago");
Quaternion eyelidOpen = eyelid.localRotation, jawClosed = jaw.localRotation;
JiggleRigBuilder tail = Art.Find(model, "n_sippo_a").GetComponent<JiggleRigBuilder>();
// 50 frames a second for 8 s: silent until 4 s, speaking until 6 s, then walking at 2 units/s.
for (int frame = 1; frame <= 400; frame++)
{
    Time.deltaTime = 0.02f;
    Time.time = frame * 0.02f;
    voice.IsSpeaking = frame > 200 && frame <= 300;
    voice.Amplitude = voice.IsSpeaking ? 0.010f : 0f;
    if (frame > 300) player.transform.position += new Vector3(0f, 0f, 2f * Time.deltaTime);
    replacement.LateUpdate();
    if (frame % 5 == 0)
        Console.WriteLine($"{Time.time,4:F1} s  eyelid {Quaternion.Angle(eyelidOpen, eyelid.localRotation),6:F2}°  " +
            $"jaw {Quaternion.Angle(jawClosed, jaw.localRotation),5:F2}°  wind {tail.wind}");
}
