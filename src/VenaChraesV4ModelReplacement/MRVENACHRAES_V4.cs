/*
 * Supplies the body-replacement model from the cached bundle and, every frame after the base
 * LateUpdate, animates tail sway, jaw movement and eye blinks. Each feature finds its bones by
 * name inside replacementModel the first time they are needed and caches them. If a bone is
 * missing, its field stays null, so the search runs again on every later frame and that feature
 * does nothing until the bone appears. Tail and jaw updates run before the blink code's own
 * replacementModel check, and each of them makes its own null checks.
 */
using UnityEngine;
using ModelReplacement;
using JigglePhysics;
using Dissonance;

namespace VenaChraesV4ModelReplacement
{
    public class MRVENACHRAES_V4 : BodyReplacementBase
    {
        /// <summary>
        /// Blink state: the eyelid bones, their rest rotations captured once, and the time when the
        /// next blink starts.
        /// </summary>
        private Transform blinkLeft; private Transform blinkRight; private Quaternion openLeft; private Quaternion openRight; private float nextBlinkTime; private bool blinkReady;
        /// <summary>
        /// The previous frame's player position; the flag lets the first frame only record a
        /// baseline.
        /// </summary>
        private Vector3 previousPlayerPosition;
        private bool hasPreviousPlayerPosition;
        /// <summary>
        /// A value from 0 to 1 that scales the tail wind; 1 means fully idle.
        /// </summary>
        private float tailIdleBlend;
        private JiggleRigBuilder tailJiggle;
        private Transform jawBone;
        /// <summary>
        /// The jaw's rest rotation, captured when the bone is found; each frame the open rotation
        /// is applied on top of it.
        /// </summary>
        private Quaternion jawClosedRotation;
        private VoicePlayerState jawVoice;
        /// <summary>
        /// The smoothed jaw opening, from 0 (closed) to 1 (fully open).
        /// </summary>
        private float jawOpenAmount;

        /// <summary>
        /// Logs and returns null if the bundle was never loaded or the prefab is missing from it.
        /// </summary>
        protected override GameObject LoadAssetsAndReturnModel()
        {
            const string modelName = "VenaChraes_Outfit4";

            if (Assets.MainAssetBundle == null)
            {
                Debug.LogError("[Vena V4] AssetBundle is not loaded.");
                return null;
            }

            GameObject model = Assets.MainAssetBundle.LoadAsset<GameObject>(modelName);
            if (model == null)
                Debug.LogError($"[Vena V4] Prefab not found in bundle: {modelName}. Contents: {string.Join(", ", Assets.MainAssetBundle.GetAllAssetNames())}");

            return model;
        }

        public override void LateUpdate()
        {
            base.LateUpdate();

            UpdateIdleTailSway();
            UpdateMouthMovement();

            if (replacementModel == null) return;
            if (!blinkReady)
            {
                // The search includes inactive children and does not stop early, so if a name
                // occurs twice, the last match wins.
                foreach (Transform t in replacementModel.GetComponentsInChildren<Transform>(true))
                {
                    if (t.name == "j_f_mabup_01_l") blinkLeft = t;
                    if (t.name == "j_f_mabup_01_r") blinkRight = t;
                }
                // blinkReady stays false here, so the search repeats next frame.
                if (blinkLeft == null || blinkRight == null) return;
                openLeft = blinkLeft.localRotation;
                openRight = blinkRight.localRotation;
                // The first blink comes 3 to 6 seconds after the bones are found.
                nextBlinkTime = Time.time + Random.Range(3f, 6f);
                blinkReady = true;
            }

            // The blink timeline runs from nextBlinkTime: 0 to 0.08 s closing, 0.08 to 0.11 s
            // shut, 0.11 to 0.23 s opening, then the next blink is scheduled. For example, elapsed
            // 0.04 gives 0.5, and elapsed 0.17 gives 1 - 0.06/0.12 = 0.5.
            float elapsed = Time.time - nextBlinkTime;
            // Between blinks the eyelids are not written at all. The final frame of each blink
            // sets closedAmount 0, which restores the open pose.
            if (elapsed < 0f) return;
            float closedAmount;
            if (elapsed < 0.08f) closedAmount = elapsed / 0.08f;
            else if (elapsed < 0.11f) closedAmount = 1f;
            else if (elapsed < 0.23f) closedAmount = 1f - ((elapsed - 0.11f) / 0.12f);
            else { closedAmount = 0f; nextBlinkTime = Time.time + Random.Range(3f, 6f); }

            // The closed pose is a fixed absolute local rotation, mirrored on Y between the eyes,
            // and does not depend on the captured open pose.
            Quaternion closedLeft = Quaternion.Euler(10.062f, -16.497f, 27.692f);
            Quaternion closedRight = Quaternion.Euler(10.062f, 16.497f, 27.692f);
            blinkLeft.localRotation = Quaternion.Slerp(openLeft, closedLeft, closedAmount);
            blinkRight.localRotation = Quaternion.Slerp(openRight, closedRight, closedAmount);
        }

        private void UpdateIdleTailSway()
        {
            if (replacementModel == null || controller == null) return;

            // The tail bone is driven by a JiggleRig, so it is moved by
            // feeding the rig gentle wind forces rather than rotating it.
            if (tailJiggle == null)
            {
                // Stops at the first bone with this name. If that bone has no JiggleRigBuilder,
                // tailJiggle stays null and the search runs again next frame.
                foreach (Transform t in replacementModel.GetComponentsInChildren<Transform>(true))
                {
                    if (t.name == "n_sippo_a")
                    {
                        tailJiggle = t.GetComponent<JiggleRigBuilder>();
                        break;
                    }
                }

                if (tailJiggle == null) return;
            }

            Vector3 currentPosition = controller.transform.position;
            if (!hasPreviousPlayerPosition)
            {
                previousPlayerPosition = currentPosition;
                hasPreviousPlayerPosition = true;
                return;
            }

            // Vertical motion is removed, so jumping or falling does not count as movement.
            Vector3 horizontalVelocity = currentPosition - previousPlayerPosition;
            horizontalVelocity.y = 0f;
            previousPlayerPosition = currentPosition;

            // Converts the frame displacement to units per second; the floor on deltaTime prevents
            // division by zero. For example, 0.001 units in 0.016 s gives 0.0625, which is below
            // 0.12 and so counts as idle.
            float speed = horizontalVelocity.magnitude / Mathf.Max(Time.deltaTime, 0.0001f);
            bool physicallyIdle = speed < 0.12f;

            // Smooth both entering and leaving the idle state so resuming movement
            // does not create a sudden tail snap.
            tailIdleBlend = Mathf.MoveTowards(tailIdleBlend, physicallyIdle ? 1f : 0f, Time.deltaTime * 2f);
            // The blend moves at 2 per second, so a full switch takes 0.5 s. The wind is a sine
            // wave with a 3-second period and peak 0.6, scaled by the blend, so it fades to zero
            // while the player moves. It is then applied along the player's right axis.
            float wind = Mathf.Sin(Time.time * Mathf.PI * 2f / 3f) * 0.6f * tailIdleBlend;

            // Lateral-only force relative to the player's facing.
            tailJiggle.wind = controller.transform.right * wind;
        }

        private void UpdateMouthMovement()
        {
            if (replacementModel == null || controller == null) return;

            // The rest rotation is captured only once, when the bone is first found.
            if (jawBone == null)
            {
                foreach (Transform t in replacementModel.GetComponentsInChildren<Transform>(true))
                {
                    if (t.name == "j_f_ago")
                    {
                        jawBone = t;
                        jawClosedRotation = t.localRotation;
                        break;
                    }
                }

                if (jawBone == null) return;
            }

            // The voice source is chosen once and then kept for good once it is non-null.
            if (jawVoice == null)
            {
                StartOfRound round = StartOfRound.Instance;
                // Only the local player is looked up through the Dissonance comms by local name.
                // Other players, or a failed lookup, fall back to the controller's
                // voicePlayerState.
                if (round != null && round.voiceChatModule != null && controller == round.localPlayerController)
                {
                    DissonanceComms comms = round.voiceChatModule;
                    if (!string.IsNullOrEmpty(comms.LocalPlayerName))
                        jawVoice = comms.FindPlayer(comms.LocalPlayerName);
                }

                if (jawVoice == null) jawVoice = controller.voicePlayerState;
            }

            float targetOpen = 0f;
            // The jaw target is closed when the player is silent or dead, and also when no voice
            // source exists.
            if (jawVoice != null && jawVoice.IsSpeaking && !controller.isPlayerDead)
            {
                // Maps amplitude 0.002 to 0.018 onto 0 to 1, clamped at both ends; for example,
                // 0.010 gives 0.5.
                targetOpen = Mathf.InverseLerp(0.002f, 0.018f, jawVoice.Amplitude);
            }

            // Opens at 15 per second and closes at 10, so a full open takes about 0.067 s and a
            // full close 0.1 s.
            float jawSpeed = targetOpen > jawOpenAmount ? 15f : 10f;
            jawOpenAmount = Mathf.MoveTowards(jawOpenAmount, targetOpen, Time.deltaTime * jawSpeed);
            // Rotates up to 6.285 degrees about local Z, relative to the captured rest rotation.
            jawBone.localRotation = jawClosedRotation * Quaternion.Euler(0f, 0f, 6.285f * jawOpenAmount);
        }
    }
}
