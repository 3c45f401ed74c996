/*
 * Plays a one-shot sound effect at a fixed volume scale through the service-located audio service.
 * It fires on enable, on entry of a player-tagged trigger, on any collision, or through a direct
 * PlaySFX call. One shared last-play time makes every path obey the same debounce window.
 */
using Jam2026.Core.ServiceLocation;

using UnityEngine;



namespace Jam2026.Core.Audio

{

    public class SFXTrigger : MonoBehaviour

    {

        [Header("Audio Settings")]

        [SerializeField] private AudioClip _sfxClip;

        [Range (0f, 1f)]

        [SerializeField] private float _volume = 1.0f;



        [Header("Trigger Logic")]

        [Tooltip ("Play sound immediately when GameObject is enabled (Good for UI popups).")]

        [SerializeField] private bool _playOnEnable;

        [Tooltip ("Play sound when Player enters this trigger zone.")]

        [SerializeField] private bool _playOnTriggerEnter;

        [Tooltip ("Play sound when this object hits something (Good for falling objects).")]

        [SerializeField] private bool _playOnCollisionEnter;



        [Header("Filters")]

        [SerializeField] private string _playerTag = "Player";



        [Tooltip ("Min time between sounds to prevent spamming (e.g. 0.2s).")]

        [SerializeField] private float _debounceTime = 0.1f;



        /// <summary>
        /// Time of the last play that reached the service. It starts at zero, so with 0.1s debounce
        /// a call at time 0.05 after startup is dropped.
        /// </summary>
        private float _lastPlayTime;



        private void OnEnable()

        {

            if (_playOnEnable)

                PlaySFX();

        }



        private void OnTriggerEnter (Collider other)

        {

            if (_playOnTriggerEnter && other.CompareTag (_playerTag))

            {

                PlaySFX();

            }

        }



        /// <summary>
        /// Fires on any collision, with no tag filter.
        /// </summary>
        private void OnCollisionEnter (Collision collision)

        {

            if (_playOnCollisionEnter)

            {

                PlaySFX();

            }

        }



        public void PlaySFX()

        {

            if (_sfxClip == null)

                return;



            // Example: after a play at 3.00 with 0.1s debounce, a call at 3.05 is dropped and one
            // at 3.10 plays.
            if (Time.time - _lastPlayTime < _debounceTime)

                return;



            var audioService = ServiceLocator.Get<IAudioService>();

            if (audioService != null)

            {

                audioService.PlaySFX (_sfxClip, _volume);

                // Updated only when a service was found, so a missing service starts no debounce
                // window.
                _lastPlayTime = Time.time;

            }

        }

    }

}
