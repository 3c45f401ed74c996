/*
 * Audio contract covering music playback with fade and loop, one-shot effects with a volume scale,
 * stopping music, and separate music and effect volumes.
 */
using UnityEngine;



namespace Jam2026.Core.ServiceLocation

{

    public interface IAudioService : IGameService

    {

        void PlayMusic (AudioClip clip, float fadeDuration = 1.0f, bool loop = true);

        void PlaySFX (AudioClip clip, float volumeScale = 1.0f);

        void StopMusic (float fadeDuration = 1.0f);

        void SetMusicVolume (float volume0to1);

        void SetSFXVolume (float volume0to1);

    }

}
