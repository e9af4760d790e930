using UnityEngine;

namespace CommandPattern
{
    /// <summary>
    /// The ram's dash state and stamina: stamina drains at manaCostPerSec while dashing, refills
    /// otherwise, and running out ends the dash. A charged dash (dashAbility) counts as dashing
    /// through PlayerManager.playerState.
    /// </summary>
    public class DashCommandReceiver : MonoBehaviour
    {
        public float maxStamina = 100f;
        public float manaCostPerSec = 40f;
        public float staminaRegenPerSec = 12f;
        public Animator targetAnimator;

        float stamina;

        public float currentStamina
        {
            get { return stamina; }
            set { stamina = Mathf.Clamp(value, 0f, maxStamina); }
        }

        public bool isDashing { get; private set; }
        public bool CanDash { get; set; }
        public bool IsInWater { get; private set; }

        void Awake()
        {
            currentStamina = maxStamina;
            CanDash = true;
        }

        public float GetCurrentStaminaRatio()
        {
            return currentStamina / maxStamina;
        }

        public void StartDash()
        {
            isDashing = true;
            if (targetAnimator != null)
                targetAnimator.speed = 2f;
        }

        /// <summary>
        /// With interruptMovement, a charged dash in flight is stopped on every client too.
        /// </summary>
        public void FinishDash(bool interruptMovement)
        {
            isDashing = false;
            if (targetAnimator != null)
                targetAnimator.speed = 1f;

            var player = GetComponent<PlayerManager>();
            if (interruptMovement && player != null && player.photonView.isMine && player.playerState == PlayerManager.PlayerState.isDashing)
                player.photonView.RPC("InterruptDash", PhotonTargets.All);
        }

        void Update()
        {
            if (!isDashing)
            {
                currentStamina += staminaRegenPerSec * Time.deltaTime;
                return;
            }

            currentStamina -= manaCostPerSec * Time.deltaTime;
            if (currentStamina <= 0f)
                FinishDash(true);
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.tag == "Water")
                IsInWater = true;
        }

        void OnTriggerExit(Collider other)
        {
            if (other.tag == "Water")
                IsInWater = false;
        }
    }
}
