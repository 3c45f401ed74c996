/*
 * Hands a configured soundtrack clip to the audio service found through the service locator. This
 * happens when the object is enabled, when a collider with the player tag enters, or when
 * PlayMusic is called directly. Fade duration and loop flag are passed through unchanged, and the
 * fade itself is left to the service.
 */
using Jam2026.Core.ServiceLocation;

using UnityEngine;



namespace Jam2026.Core.Audio

{

    public class MusicTrigger : MonoBehaviour

    {

        [Header("Audio Settings")]

        [SerializeField] private AudioClip _soundtrackClip;

        [Tooltip ("How long the crossfade takes in seconds.")]

        [SerializeField] private float _fadeDuration = 2.0f;

        [Tooltip ("Should the music repeat when it finishes?")]

        [SerializeField] private bool _loop = true;



        [Header("Trigger Logic")]

        [Tooltip ("If true, music starts immediately when this object is enabled.")]

        [SerializeField] private bool _onEnable;

        [Tooltip ("If true, music starts when the Player hits the collider.")]

        [SerializeField] private bool _playOnTriggerEnter;

        [SerializeField] private string _playerTag = "Player";



        /// <summary>
        /// With _onEnable set, music starts every time the object is enabled. If the service is not
        /// registered yet, this call only logs a warning and nothing retries it.
        /// </summary>
        private void OnEnable()

        {

            if (_onEnable)

                PlayMusic();

        }



        /// <summary>
        /// Needs a trigger collider on this object, and reacts only to colliders whose tag equals
        /// _playerTag.
        /// </summary>
        private void OnTriggerEnter (Collider other)

        {

            if (_playOnTriggerEnter && other.CompareTag (_playerTag))

            {

                PlayMusic();

            }

        }



        public void PlayMusic()

        {

            // A missing clip stops here with a warning, so the service is never handed null.
            if (_soundtrackClip == null)

            {

                UnityEngine.Debug.LogWarning ($"MusicTrigger on {gameObject.name} has no AudioClip assigned!");

                return;

            }



            var audioService = ServiceLocator.Get<IAudioService>();

            if (audioService != null)

            {

                audioService.PlayMusic (_soundtrackClip, _fadeDuration, _loop);

                UnityEngine.Debug.Log ($"Switching Music to: {_soundtrackClip.name}");

            }

            else

            {

                UnityEngine.Debug.LogWarning ("AudioService not yet registered. Logic will retry if moved to Start().");

            }

        }



        /// <summary>
        /// Editor-only preview that draws the BoxCollider as a translucent green cube. The
        /// local-to-world matrix lets the collider's local center and size show with the object's
        /// position, rotation and scale. Nothing is drawn without a BoxCollider.
        /// </summary>
        private void OnDrawGizmos()

        {

            if (_playOnTriggerEnter)

            {

                Gizmos.color = new Color (0, 1, 0, 0.3f);

                var box = GetComponent<BoxCollider>();

                if (box)

                {

                    Gizmos.matrix = transform.localToWorldMatrix;

                    Gizmos.DrawCube (box.center, box.size);

                }

            }

        }

    }

}
