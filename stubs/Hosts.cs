// Stand-ins for the other hosts of the plug-in: the model replacement API (another plug-in),
// JigglePhysics, Dissonance voice chat and the game's own types. Only the members that this
// project calls; the host sets what the game, the physics and the voice pipeline would.
using System;
using System.Collections.Generic;
using Dissonance;
using GameNetcodeStuff;
using UnityEngine;

namespace ModelReplacement
{
    /// <summary>Records what is registered, for the host that picks a player's replacement.</summary>
    public static class ModelReplacementAPI
    {
        public static Type OverrideType;
        public static Type DefaultType;
        public static readonly Dictionary<string, Type> SuitTypes = new Dictionary<string, Type>();
        public static void RegisterModelReplacementOverride(Type type) => OverrideType = type;
        public static void RegisterModelReplacementDefault(Type type) => DefaultType = type;
        public static void RegisterSuitModelReplacement(string suitName, Type type) => SuitTypes[suitName] = type;
    }

    /// <summary>
    /// The real base also moves the model's skeleton with the player's each frame, a renderer's
    /// work, so its LateUpdate here is empty.
    /// </summary>
    public abstract class BodyReplacementBase : MonoBehaviour
    {
        public PlayerControllerB controller;
        public GameObject replacementModel;

        private void Awake()
        {
            controller = GetComponent<PlayerControllerB>();
            replacementModel = LoadAssetsAndReturnModel();
        }

        protected abstract GameObject LoadAssetsAndReturnModel();
        public virtual void LateUpdate() { }
    }
}

namespace JigglePhysics
{
    public class JiggleRigBuilder : MonoBehaviour
    {
        public Vector3 wind;
    }
}

namespace Dissonance
{
    public class VoicePlayerState
    {
        public string Name { get; set; }
        public bool IsSpeaking { get; set; }
        public float Amplitude { get; set; }
    }

    public class DissonanceComms : MonoBehaviour
    {
        public string LocalPlayerName { get; set; }
        public readonly List<VoicePlayerState> Players = new List<VoicePlayerState>();
        public VoicePlayerState FindPlayer(string playerId) => Players.Find(p => p.Name == playerId);
    }
}

namespace GameNetcodeStuff
{
    public class PlayerControllerB : MonoBehaviour
    {
        public VoicePlayerState voicePlayerState;
        public bool isPlayerDead;
    }
}

public class StartOfRound : MonoBehaviour
{
    public static StartOfRound Instance;
    public DissonanceComms voiceChatModule;
    public PlayerControllerB localPlayerController;
    private void Awake() => Instance = this;
}
