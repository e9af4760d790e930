/*
 * Runs its input only on the registered local instance. Each frame it copies dash stamina into the
 * HUD mana bar. When input is unlocked, the ram is idle and the game is running, it steers and
 * then handles the dash; otherwise it drops any charge. Keyboard turning takes the frame over the
 * joystick, and SwapButtons mirrors both.
 */
using UnityEngine;

namespace CommandPattern
{
    /// <summary>
    /// The local ram's controls, on human players: Left/Right arrows or A/D turn it through
    /// SimpleRotate commands, the joystick (VJoy) steers its movementVector, and holding Space
    /// charges the dash (dashAbility) that releasing it performs. Input stays locked from the dash
    /// until dashAbility.InterruptDash unlocks it.
    /// </summary>
    public class InputHandler : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake only for the owned, non-bot ram, so every other copy of this component
        /// returns at the top of Update and only one handler reads the keyboard.
        /// </summary>
        public static InputHandler Instance;

        /// <summary>
        /// Cleared by HandleDash when a dash fires; nothing in this class sets it back to true.
        /// </summary>
        public bool isUnlocked = true;

        bool swapped;
        /// <summary>
        /// Becomes true on the first Space frame where a dash is possible and then survives canDash
        /// turning false while Space stays held.
        /// </summary>
        bool charging;
        VJoy joystick;
        PlayerManager player;
        DashCommandReceiver dashReceiver;
        dashAbility dash;
        SimpleRotate rotateLeft, rotateRight;

        void Awake()
        {
            player = GetComponent<PlayerManager>();
            dashReceiver = GetComponent<DashCommandReceiver>();
            dash = GetComponent<dashAbility>();
            // Both commands are built once and reused; Steer copies player.rotationSpeed into them
            // on every turning frame, so later changes to rotationSpeed still apply.
            rotateLeft = new SimpleRotate(gameObject, SimpleRotate.Direction.left, player.rotationSpeed);
            rotateRight = new SimpleRotate(gameObject, SimpleRotate.Direction.right, player.rotationSpeed);

            if (player.photonView.isMine && !player.isBot)
                Instance = this;
        }

        void OnDestroy()
        {
            // Clears only its own registration, so a destroyed bot's handler cannot wipe the local
            // player's Instance.
            if (Instance == this)
                Instance = null;
        }

        public void SwapButtons()
        {
            swapped = !swapped;
        }

        void Update()
        {
            if (Instance != this)
                return;

            var manaBar = Singleton<GameplayCanvasController>.Instance.manaBar;
            // For example, a stamina ratio of 0.5 with a maxMana of 100 sets currentMana to 50.
            if (manaBar != null)
                manaBar.currentMana = dashReceiver.GetCurrentStaminaRatio() * manaBar.maxMana;

            if (!isUnlocked || player.playerState != PlayerManager.PlayerState.isIdle
                || GameplayController.Instance.gameState != GameplayController.GameState.GameRunning)
            {
                StopCharging();
                return;
            }

            Steer();
            HandleDash();
        }

        void StopCharging()
        {
            if (charging)
                dash.DashIndicator.SetActive(false);
            charging = false;
        }

        void Steer()
        {
            // Gives +1, -1 or 0. Holding D and Left together gives 1 - 1 = 0, so control falls
            // through to the joystick.
            float turn = (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D) ? 1f : 0f)
                - (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A) ? 1f : 0f);
            if (swapped)
                turn = -turn;

            if (turn != 0f)
            {
                rotateLeft.speed = rotateRight.speed = player.rotationSpeed;
                (turn < 0f ? rotateLeft : rotateRight).Execute();
                // Keyboard turning snaps the movement direction to the new facing and returns, so
                // the joystick is ignored for that frame.
                player.movementVector = transform.forward;
                return;
            }

            if (joystick == null)
                joystick = FindObjectOfType<VJoy>();
            // A squared magnitude of 0.01 is a dead zone of 0.1 stick length.
            if (joystick == null || joystick.Input.sqrMagnitude < 0.01f)
                return;

            // The joystick is read relative to the camera's heading, so up on screen is away from
            // the camera.
            Vector3 direction = joystick.Input;
            if (swapped)
                direction.x = -direction.x;
            if (Camera.main != null)
                direction = Quaternion.Euler(0f, Camera.main.transform.eulerAngles.y, 0f) * direction;

            // Eases toward the stick direction instead of snapping. For example, a factor of 5 at
            // 60 fps moves about 0.083 of the way each frame.
            player.movementVector = Vector3.Slerp(player.movementVector, direction.normalized, player.movementVectorRotationFactor * Time.deltaTime);
        }

        void HandleDash()
        {
            bool canDash = dashReceiver.CanDash && dashReceiver.currentStamina > 0f && !player.isDashLocked && dash.isAvailable;

            if (Input.GetKey(KeyCode.Space))
            {
                // Once charging, StartExecution is called on every held frame, even if canDash has
                // since become false.
                if (charging || canDash)
                {
                    charging = true;
                    dash.StartExecution();
                }
                return;
            }

            // On release the dash fires only if it is still possible; otherwise StopCharging just
            // hides the indicator.
            if (charging && canDash)
            {
                charging = false;
                isUnlocked = false;
                dash.Execute();
            }
            StopCharging();
        }
    }
}
