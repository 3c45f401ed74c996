/*
 * Plays background music and sound effects through two child AudioSources it builds at startup,
 * and registers itself with ServiceLocator under IAudioService so other code can reach it. Music
 * changes go through LeanTween volume tweens keyed on this GameObject, so each new music request
 * or stop first cancels whatever fade is running. Sound effects play as one-shots. Player volume
 * settings go to exposed AudioMixer parameters in decibels, separate from the 0 to 1 fades on the
 * music source.
 */
using UnityEngine;
using UnityEngine.Audio;
using Jam2026.Core.ServiceLocation;

namespace Jam2026.Core.Audio
{
    public class AudioManager : MonoBehaviour, IAudioService
    {
        [Header("Mixer Configuration")]
        [SerializeField] private AudioMixer _audioMixer;
        [SerializeField] private AudioMixerGroup _musicGroup;
        [SerializeField] private AudioMixerGroup _sfxGroup;
        
        [Header("Parameter Names")]
        [SerializeField] private string _musicVolParam = "MusicVol";
        [SerializeField] private string _sfxVolParam = "SFXVol";

        /// <summary>
        /// Created in SetupAudioSources during Awake; PlayMusic, PlaySFX and StopMusic read them,
        /// so those calls need Awake to have run.
        /// </summary>
        private AudioSource _musicSource;
        private AudioSource _sfxSource;
        
        private void Awake()
        {
            ServiceLocator.Register<IAudioService>(this);
            
            SetupAudioSources();
        }
        
        private void OnDestroy()
        {
             ServiceLocator.Unregister<IAudioService>(this);
        }

        private void SetupAudioSources()
        {
            // Each source sits on its own child so music and effects can route to different mixer
            // groups, and the children move and are destroyed with this object.
            var musicObj = new GameObject("Music_Source");
            musicObj.transform.SetParent(transform);
            _musicSource = musicObj.AddComponent<AudioSource>();
            _musicSource.outputAudioMixerGroup = _musicGroup;
            // Music loops by default and neither source starts on its own; PlayMusic sets loop
            // again on each call.
            _musicSource.loop = true;
            _musicSource.playOnAwake = false;

            var sfxObj = new GameObject("SFX_Source");
            sfxObj.transform.SetParent(transform);
            _sfxSource = sfxObj.AddComponent<AudioSource>();
            _sfxSource.outputAudioMixerGroup = _sfxGroup;
            _sfxSource.loop = false;
            _sfxSource.playOnAwake = false;
        }

        public void PlayMusic(AudioClip clip, float fadeDuration = 1.0f, bool loop = true)
        {
            if (clip == null) return;

            // A request replaces any fade still running, so an earlier stop or switch cannot end
            // or fight the track asked for now.
            LeanTween.cancel(gameObject);
            
            // Asking for the clip already playing only updates the loop flag and brings the volume
            // back up, so the track does not restart.
            if (_musicSource.clip == clip && _musicSource.isPlaying)
            {
                _musicSource.loop = loop;
                LeanTween.value(gameObject, _musicSource.volume, 1f, fadeDuration).setEase(LeanTweenType.easeInQuad).setOnUpdate((float v) => {
                    _musicSource.volume = v;
                });
                return;
            }

            // A different clip is playing, so half of fadeDuration fades it out and the other half
            // fades the new clip in; for example, 1 s gives 0.5 s each way.
            if (_musicSource.isPlaying)
            {
                // Fade out current, then switch and fade in
                LeanTween.value(gameObject, _musicSource.volume, 0f, fadeDuration / 2).setEase(LeanTweenType.easeOutQuad).setOnUpdate((float v) => {
                    _musicSource.volume = v;
                }).setOnComplete(() => {
                    _musicSource.clip = clip;
                    _musicSource.loop = loop;
                    _musicSource.Play();
                    LeanTween.value(gameObject, 0f, 1f, fadeDuration / 2).setEase(LeanTweenType.easeInQuad).setOnUpdate((float v) => {
                        _musicSource.volume = v;
                    });
                });
            }
            else
            {
                // Nothing is playing, so the new clip starts silent and rises to full source
                // volume over the whole fadeDuration.
                _musicSource.clip = clip;
                _musicSource.loop = loop;
                _musicSource.volume = 0f;
                _musicSource.Play();
                LeanTween.value(gameObject, 0f, 1f, fadeDuration).setEase(LeanTweenType.easeInQuad).setOnUpdate((float v) => {
                    _musicSource.volume = v;
                });
            }
        }

        public void PlaySFX(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null) return;
            // PlayOneShot lets effects overlap on the single source, and volumeScale multiplies
            // the source volume.
            _sfxSource.PlayOneShot(clip, volumeScale);
        }
        
        /// <summary>
        /// Fades from the current volume, and the source stops only when the fade ends; a running
        /// fade or switch is dropped first.
        /// </summary>
        public void StopMusic(float fadeDuration = 1.0f)
        {
            LeanTween.cancel(gameObject);
            LeanTween.value(gameObject, _musicSource.volume, 0f, fadeDuration).setEase(LeanTweenType.easeOutQuad).setOnUpdate((float v) => {
                _musicSource.volume = v;
            }).setOnComplete(() => {
                _musicSource.Stop();
            });
        }

        public void SetMusicVolume(float volume0to1)
        {
            SetMixerVolume(_musicVolParam, volume0to1);
        }

        public void SetSFXVolume(float volume0to1)
        {
            SetMixerVolume(_sfxVolParam, volume0to1);
        }

        private void SetMixerVolume(string paramName, float volume)
        {
            // Without a mixer assigned the call does nothing, so volume settings have no effect.
            if (_audioMixer == null) return;
            
            // Converts a linear 0 to 1 slider value to decibels. A value of 1 gives 0 dB and 0.5
            // gives about -6 dB. A value of 0 is clamped to 0.0001, giving -80 dB instead of
            // negative infinity.
            float dB = Mathf.Log10(Mathf.Max(volume, 0.0001f)) * 20f;
            _audioMixer.SetFloat(paramName, dB);
        }
    }
}
