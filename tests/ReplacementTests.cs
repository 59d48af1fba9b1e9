/*
 * Drives the replacement through simulated frames and checks its effect on the bones of the rig
 * that Art builds: the model it takes, eyelid blinks, tail wind and jaw motion. Spawn builds a
 * fresh bundle, round, voice comms and player. Run advances the static clock by 0.01 s a frame and
 * calls LateUpdate. Time.time is never reset, so each test measures from the time at its own
 * start.
 */
using System;
using Dissonance;
using Example;
using GameNetcodeStuff;
using JigglePhysics;
using UnityEngine;
using VenaChraesV4ModelReplacement;
using Xunit;

public class ReplacementTests
{
    private GameObject model;
    private GameObject player;
    private PlayerControllerB controller;
    private StartOfRound round;

    private MRVENACHRAES_V4 Spawn(bool withModel = true)
    {
        // MainAssetBundle is static, so it is cleared first; otherwise the bundle from an earlier
        // spawn, still holding its model, would be kept.
        Assets.MainAssetBundle = null;
        Assets.PopulateAssets();
        // The model must be in the bundle before the replacement is added, because its Awake loads
        // the model during AddComponent.
        model = withModel ? Art.AddModel(Assets.MainAssetBundle) : null;
        round = new GameObject("StartOfRound").AddComponent<StartOfRound>();
        round.voiceChatModule = round.gameObject.AddComponent<DissonanceComms>();
        player = new GameObject("Player");
        controller = player.AddComponent<PlayerControllerB>();
        return player.AddComponent<MRVENACHRAES_V4>();
    }

    private static void Run(MRVENACHRAES_V4 replacement, float seconds, Action eachFrame = null)
    {
        // Rounding turns seconds into a whole frame count at 100 frames a second: 0.01 s is 1
        // frame and 6.5 s is 650.
        for (int frame = 0; frame < Math.Round(seconds * 100); frame++)
        {
            Time.deltaTime = 0.01f;
            Time.time += 0.01f;
            replacement.LateUpdate();
            eachFrame?.Invoke();
        }
    }

    [Fact]
    public void TheModelIsTheBundlesPrefabAndAMissingOneIsNull()
    {
        MRVENACHRAES_V4 replacement = Spawn();
        Assert.Same(model, replacement.replacementModel);
        MRVENACHRAES_V4 bare = Spawn(withModel: false);
        Assert.Null(bare.replacementModel);
        // Ten frames with no model must pass without an exception.
        Run(bare, 0.1f);
    }

    [Fact]
    public void TheEyelidsCloseWithinSixSecondsAndReopenToTheOpenPose()
    {
        MRVENACHRAES_V4 replacement = Spawn();
        Transform left = Art.Find(model, "j_f_mabup_01_l"), right = Art.Find(model, "j_f_mabup_01_r");
        // A non-identity open pose shows that the blink returns to the pose the eyelid had, not to
        // identity.
        left.localRotation = Quaternion.Euler(0f, 0f, 5f);
        Quaternion openLeft = left.localRotation, openRight = right.localRotation;
        float start = Time.time, closedAt = 0f, reopenedAt = 0f;
        Run(replacement, 6.5f, () =>
        {
            // The closed pose mirrors the y angle between the left and right eyelids; closedAt
            // keeps the first frame where both are closed.
            if (Quaternion.Angle(left.localRotation, Quaternion.Euler(10.062f, -16.497f, 27.692f)) < 0.1f &&
                Quaternion.Angle(right.localRotation, Quaternion.Euler(10.062f, 16.497f, 27.692f)) < 0.1f)
                closedAt = closedAt == 0f ? Time.time : closedAt;
            else if (closedAt > 0f && reopenedAt == 0f && Quaternion.Angle(left.localRotation, openLeft) < 0.1f && Quaternion.Angle(right.localRotation, openRight) < 0.1f)
                reopenedAt = Time.time;
        });
        Assert.InRange(closedAt - start, 3.07f, 6.09f);
        // At 100 frames a second, a reopening 0.15 s after closing is about 15 frames later.
        Assert.InRange(reopenedAt - closedAt, 0.13f, 0.17f);
    }

    [Fact]
    public void AnIdleTailSwaysAlongRightAndMovingBlendsItOut()
    {
        MRVENACHRAES_V4 replacement = Spawn();
        player.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        JiggleRigBuilder tail = Art.Find(model, "n_sippo_a").GetComponent<JiggleRigBuilder>();
        // Right is -z here, so a full sway is wind.z = -0.6 sin(2πt / 3), with x and y zero.
        void AssertFullSway()
        {
            Assert.Equal(0f, Math.Abs(tail.wind.x) + Math.Abs(tail.wind.y), 4);
            Assert.Equal(-0.6f * Math.Sin(Time.time * Math.PI * 2 / 3), tail.wind.z, 0.001);
        }

        Run(replacement, 1f);
        AssertFullSway();
        // Moving down at 5 units/s must leave the sway whole, so vertical speed is expected not to
        // count.
        Run(replacement, 0.6f, () => player.transform.position += new Vector3(0f, -0.05f, 0f));
        AssertFullSway();
        // Moving sideways at 2 units/s for 0.6 s must blend the wind fully out.
        Run(replacement, 0.6f, () => player.transform.position += new Vector3(0.02f, 0f, 0f));
        Assert.Equal(0f, tail.wind.magnitude, 5);
    }

    [Fact]
    public void TheJawFollowsTheRightVoiceAndClosesWhenDead()
    {
        MRVENACHRAES_V4 replacement = Spawn();
        Transform jaw = Art.Find(model, "j_f_ago");
        Quaternion closed = jaw.localRotation;
        round.localPlayerController = controller;
        round.voiceChatModule.LocalPlayerName = "Me";
        // This is the replaced player's own comms entry, found by the local name. It speaks while
        // the controller's own voicePlayerState stays silent, so any jaw motion shows the entry
        // was read by name.
        round.voiceChatModule.Players.Add(new VoicePlayerState { Name = "Me", IsSpeaking = true, Amplitude = 0.010f });
        controller.voicePlayerState = new VoicePlayerState { Name = "Me" };

        Run(replacement, 0.01f);
        // One frame of speech gives 6.285 × 0.15 ≈ 0.943°, and after 0.5 s the jaw settles at
        // 3.1425°, half of 6.285.
        Assert.Equal(6.285 * 0.15, Quaternion.Angle(closed, jaw.localRotation), 0.01);
        Run(replacement, 0.5f);
        Assert.Equal(3.1425, Quaternion.Angle(closed, jaw.localRotation), 0.01);
        controller.isPlayerDead = true;
        Run(replacement, 0.01f);
        // One frame after death the angle is 6.285 × 0.4 ≈ 2.514°, and within five more frames it
        // must be back within 0.1° of closed.
        Assert.Equal(6.285 * 0.4, Quaternion.Angle(closed, jaw.localRotation), 0.01);
        Run(replacement, 0.05f);
        Assert.Equal(0, Quaternion.Angle(closed, jaw.localRotation), 0.1);

        replacement = Spawn();
        jaw = Art.Find(model, "j_f_ago");
        closed = jaw.localRotation;
        // Another player is local now, so the silent "Me" entry must be ignored and the
        // replacement must read its controller's own speaking voicePlayerState.
        round.localPlayerController = new GameObject("Other").AddComponent<PlayerControllerB>();
        round.voiceChatModule.LocalPlayerName = "Me";
        round.voiceChatModule.Players.Add(new VoicePlayerState { Name = "Me" });
        controller.voicePlayerState = new VoicePlayerState { IsSpeaking = true, Amplitude = 0.010f };
        Run(replacement, 0.5f);
        Assert.Equal(3.1425, Quaternion.Angle(closed, jaw.localRotation), 0.01);
    }
}
