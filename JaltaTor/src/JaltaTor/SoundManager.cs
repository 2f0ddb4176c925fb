/*
 * Runs every audio channel of the game as a persistent singleton, with one AudioSource each for
 * music, ambience, looping effects, one-shot effects, voices, UI and replaceable single effects.
 * Init must run first: it fetches the sound database and the saved music and effect settings from
 * DataManager, then applies those settings to the sources. Music changes fade the current track
 * out with a DOTween tween, then start a coroutine on CoroutineManager that plays an intro clip
 * once and switches to a looping clip. Ambience and effect loops fade in and out through their own
 * tweens, and each new request kills the previous tween on that channel.
 */
using DG.Tweening;
using JaltaTor;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;


namespace JaltaTor
{

    public class SoundManager : Singleton<SoundManager>
    {
        /// <summary>
        /// Stays null until Init runs, so the UISfx and GameplaySfx properties and the music
        /// methods must not be used before that.
        /// </summary>
        private SoundDatabase _soundDatabase;
        public UISfx UISfx
        {
            get
            {
                return _soundDatabase.UISfx;
            }
        }
        public GameplaySfx GameplaySfx
        {
            get
            {
                return _soundDatabase.GameplaysSfx;
            }
        }

        public AudioSource musicAudioSource;
        public AudioSource sfxDirectAudioSource;
        public AudioSource voiceDirectAudioSource;
        public AudioSource UIDirectAudioSource;

        public AudioSource sfxLoopDirectAudioSource;
        public AudioSource ambLoopDirectAudioSource;

        public AudioSource sfxLimitedDirectAudioSource;
        public AudioSource sfxQueuedAudioSource;

        private const float MUSICFADETIME = .5f;
        private const float SFXLOOPFADETIME = .1f;
        private const float AMBLOOPFADETIME = .6f;

        private bool _settingMusicOn;
        private bool _settingSfxOn;

        /// <summary>
        /// Remember whether music and ambience were playing when music was switched off, so
        /// switching it back on restarts only what was audible.
        /// </summary>
        private bool _wasaudio1playing = false;
        private bool _wasaudio2playing = false;

        public Coroutine musicCoroutine;
        private Tween musicTween;
        private Tween _tweenAmbiant;
        private Tween _tweenSfxLoop;

        public bool SettingMusicOn
        {
            set
            {
                // Saving only on a real change keeps Init, which assigns the already-loaded value,
                // from writing the setting back to player data.
                bool changed = _settingMusicOn != value;
                if (changed)
                {
                    DataManager.Instance.PlayerData.SetSoundMusic(value);
                }
                _settingMusicOn = value;

                // Turning off records whether music and ambience were playing. Turning on re-enables
                // the sources and restarts the ones recorded as playing. An unchanged value does neither.
                if (changed && !value)
                {
                    _wasaudio1playing = musicAudioSource.isPlaying;
                    _wasaudio2playing = ambLoopDirectAudioSource.isPlaying;
                }
                else if (changed)
                {
                    // Sources are re-enabled before Play because a disabled AudioSource does not
                    // play.
                    musicAudioSource.enabled = true;
                    ambLoopDirectAudioSource.enabled = true;
                    if (_wasaudio1playing)
                    {
                        musicAudioSource.Play();
                    }
                    else
                    {
                        PauseMainMusic();
                    }

                    if (_wasaudio2playing)
                    {
                        ambLoopDirectAudioSource.Play();
                    }
                }

                // Applied on every assignment, so even an unchanged value forces both sources into
                // the matching enabled state.
                musicAudioSource.enabled = value;
                ambLoopDirectAudioSource.enabled = value;
            }
        }

        /// <summary>
        /// Switches the effect, voice, loop, limited, queued and UI sources together. Music and
        /// ambience are left to SettingMusicOn.
        /// </summary>
        public bool SettingSfxOn
        {
            set
            {
                if (_settingSfxOn != value)
                {
                    DataManager.Instance.PlayerData.SetSoundSfx(value);
                }
                _settingSfxOn = value;
                sfxDirectAudioSource.enabled = value;
                voiceDirectAudioSource.enabled = value;
                sfxLoopDirectAudioSource.enabled = value;
                sfxLimitedDirectAudioSource.enabled = value;
                sfxQueuedAudioSource.enabled = value;
                UIDirectAudioSource.enabled = value;
            }
        }

        protected SoundManager() : base(true) { /*singleton that never dies*/ } // guarantee this will be always a singleton only - can't use the constructor!
        public void Init()
        {
            // Each field is filled before its property is assigned the same value, so the setters
            // see no change. They skip saving and restarting and only apply the enabled flags.
            _soundDatabase = DataManager.Instance.MemoryData.GetSoundDatabase();

            _settingMusicOn = DataManager.Instance.PlayerData.GetSoundMusic();
            _settingSfxOn = DataManager.Instance.PlayerData.GetSoundSfx();

            SettingMusicOn = _settingMusicOn;
            SettingSfxOn = _settingSfxOn;
        }

        public void PlayMenuMusic()
        {
            // Any fade still running is killed so its completion callback cannot start a second
            // music coroutine.
            if (musicTween != null)
            {
                musicTween.Kill();
                musicTween = null;
            }

            if (musicCoroutine != null)
            {
                // The coroutine is started on CoroutineManager, so it is stopped there too.
                CoroutineManager.Instance.StopCoroutine(musicCoroutine);
            }

            // Volume is forced to full first, so the fade always lasts the full 0.5 seconds from 1
            // down to 0 whatever the previous level was.
            musicAudioSource.volume = 1;

            musicTween =
            DOTween.To(
                () => musicAudioSource.volume,
                x => musicAudioSource.volume = x,
                0, MUSICFADETIME
                            ).OnComplete(() =>
                            {
                                // Starts the new track only after the fade finishes, and stores
                                // the coroutine so the next music change can stop it.
                                musicCoroutine = CoroutineManager.Instance.StartCoroutine(PlayIntroLoopMusic(_soundDatabase.MenuIntro, _soundDatabase.MenuLoop));
                            });
        }

        /// <summary>
        /// Does the same fade and restart as PlayMenuMusic, but with caller-supplied intro and loop
        /// clips.
        /// </summary>
        public void PlayBattleMusic(AudioClip intro, AudioClip loop)
        {
            if (musicTween != null)
            {
                musicTween.Kill();
                musicTween = null;
            }

            if (musicCoroutine != null)
            {
                CoroutineManager.Instance.StopCoroutine(musicCoroutine);
            }

            musicAudioSource.volume = 1;

            musicTween =
            DOTween.To(
                () => musicAudioSource.volume,
                x => musicAudioSource.volume = x,
                0, MUSICFADETIME
                            ).OnComplete(() =>
                            {
                                musicCoroutine = CoroutineManager.Instance.StartCoroutine(PlayIntroLoopMusic(intro, loop));
                            });
        }

        public void PauseMainMusic()
        {
            // Killing the tween also drops its completion callback, so a pending track switch
            // never starts.
            musicTween.Kill();

            if (musicCoroutine != null)
            {
                StopCoroutine(musicCoroutine);
            }
        }

        /// <summary>
        /// Restarts only a tween that still exists, and does not restart the music coroutine.
        /// </summary>
        public void ResumeMainMusic()
        {
            if (musicTween != null)
            {
                musicTween.Play();
            }
        }

        public void Talk(AudioClip voiceclip)
        {
            // A small random pitch in 0.95 to 1.15 makes repeated lines sound less identical.
            // PlayOneShot lets lines overlap on the voice source.
            voiceDirectAudioSource.pitch = Random.Range(0.95f, 1.15f);
            voiceDirectAudioSource.PlayOneShot(voiceclip);
        }

        public void PlayUISound(AudioClip uiclip)
        {
            // PlayOneShot layers UI sounds, so rapid clicks can overlap.
            UIDirectAudioSource.PlayOneShot(uiclip);
        }

        public void PlayUISoundLimited(AudioClip uiclip)
        {
            // Assigning the clip and calling Play replaces whatever this source was playing, so
            // only one such UI sound is heard at a time.
            UIDirectAudioSource.clip = uiclip;
            UIDirectAudioSource.Play();
        }
        public void PlayAmbLoop(AudioClip ambclip)
        {
            // Killing the old tween stops an earlier stop-fade from calling Stop after this new
            // loop has started.
            if (_tweenAmbiant != null)
            {
                _tweenAmbiant.Kill();
            }

            ambLoopDirectAudioSource.clip = ambclip;
            ambLoopDirectAudioSource.loop = true;

            // Fades from the current volume up to 1 over 0.6 seconds while playback starts, so a
            // loop resumed mid-fade continues from its present level.
            _tweenAmbiant = DOTween.To(
                () => ambLoopDirectAudioSource.volume,
                x => ambLoopDirectAudioSource.volume = x,
                1, AMBLOOPFADETIME);

            ambLoopDirectAudioSource.Play();
        }

        public void StopAmbLoop()
        {
            if (_tweenAmbiant != null)
            {
                _tweenAmbiant.Kill();
            }

            // Fades ambience to 0 over the 0.1 second loop fade time, then stops the source in the
            // completion callback.
            _tweenAmbiant = DOTween.To(
                () => ambLoopDirectAudioSource.volume,
                x => ambLoopDirectAudioSource.volume = x,
                0, SFXLOOPFADETIME).OnComplete(() =>
                    {
                        ambLoopDirectAudioSource.Stop();
                    });
        }

        public void PlaySfxLoop(AudioClip sfxLoopClip)
        {
            if (_tweenSfxLoop != null)
            {
                _tweenSfxLoop.Kill();
            }

            sfxLoopDirectAudioSource.clip = sfxLoopClip;
            sfxLoopDirectAudioSource.loop = true;

            // Fades the effect loop in to full volume over 0.1 seconds.
            _tweenSfxLoop = DOTween.To(
                () => sfxLoopDirectAudioSource.volume,
                x => sfxLoopDirectAudioSource.volume = x,
                1, SFXLOOPFADETIME);

            sfxLoopDirectAudioSource.Play();
        }

        public void StopSfxLoop()
        {
            if (_tweenSfxLoop != null)
            {
                _tweenSfxLoop.Kill();
            }

            // Stop waits until the fade reaches 0, so the loop ends without a click.
            _tweenSfxLoop = DOTween.To(
                () => sfxLoopDirectAudioSource.volume,
                x => sfxLoopDirectAudioSource.volume = x,
                0, SFXLOOPFADETIME).OnComplete(() =>
                    {
                        sfxLoopDirectAudioSource.Stop();
                    });
        }

        public void PlaySfxLimited(AudioClip sfxLimitedClip)
        {
            // Pitch 0.9 to 1.2 and volume 0.8 to 1 are drawn again on each call. Setting the clip
            // and calling Play cuts off the previous limited effect.
            sfxLimitedDirectAudioSource.pitch = Random.Range(0.9f, 1.2f);
            sfxLimitedDirectAudioSource.volume = Random.Range(0.8f, 1f);

            sfxLimitedDirectAudioSource.clip = sfxLimitedClip;
            sfxLimitedDirectAudioSource.Play();
        }

        public void StopSfxAudioSource()
        {
            sfxLimitedDirectAudioSource.Stop();
        }

        /// <summary>
        /// Stops only the direct effect, effect loop and voice sources, and leaves music, ambience
        /// and UI playing.
        /// </summary>
        public void StopAllOnClick()
        {
            sfxDirectAudioSource.Stop();
            sfxLoopDirectAudioSource.Stop();
            voiceDirectAudioSource.Stop();
        }

        public void StopMusic()
        {
            musicAudioSource.Stop();
        }

        public void PlaySoundFX(AudioClip soundFx)
        {
            // The null check lets this be called while the source reference is missing without
            // throwing.
            if (sfxDirectAudioSource != null)
            {
                // Each call draws pitch 0.9 to 1.25 and volume 0.9 to 1 before the one-shot plays.
                sfxDirectAudioSource.pitch = Random.Range(0.9f, 1.25f);
                sfxDirectAudioSource.volume = Random.Range(0.9f, 1f);

                sfxDirectAudioSource.PlayOneShot(soundFx);
            }
        }

        /// <summary>
        /// Plays on the same source without changing pitch or volume, so the clip keeps whatever
        /// values the last varied call left.
        /// </summary>
        public void PlaySoundFXNoVariation(AudioClip soundFx)
        {
            if (sfxDirectAudioSource != null)
            {
                sfxDirectAudioSource.PlayOneShot(soundFx);
            }
        }

        public void PlayProjectileWhistle(AudioClip soundFx)
        {
            // Uses Play on its own source, so a new whistle replaces the one already playing.
            sfxQueuedAudioSource.pitch = Random.Range(0.8f, 1.3f);
            sfxQueuedAudioSource.clip = soundFx;
            sfxQueuedAudioSource.Play();
        }

        IEnumerator PlayIntroLoopMusic(AudioClip introclip, AudioClip loopclip)
        {
            // Both clips are required. If either is null nothing new plays, and the volume stays
            // where the earlier fade left it.
            if (introclip != null && loopclip != null)
            {
                musicAudioSource.clip = introclip;
                musicAudioSource.loop = false;
                musicAudioSource.volume = 1;
                musicAudioSource.Play();

                if (loopclip != null)
                {
                    // Waits in real time for the intro's length so the loop takes over when the
                    // intro ends, even if the game's time scale is changed.
                    yield return new WaitForSecondsRealtime(introclip.length);
                    musicAudioSource.volume = 1;
                    musicAudioSource.clip = loopclip;
                    musicAudioSource.loop = true;
                    musicAudioSource.Play();
                }
            }
            yield return null;
        }

        /// <summary>
        /// Plays a clip once with no loop and no fade, directly on the music source. It does not
        /// stop a running music coroutine.
        /// </summary>
        public void PlayMusicOnce(AudioClip musicClip)
        {
            if (musicClip != null)
            {
                musicAudioSource.clip = musicClip;
                musicAudioSource.loop = false;
                musicAudioSource.volume = 1;
                musicAudioSource.Play();
            }
        }

        /// <summary>
        /// Stops every source except the UI source.
        /// </summary>
        public void StopAllSound()
        {
            musicAudioSource.Stop();
            sfxDirectAudioSource.Stop();
            voiceDirectAudioSource.Stop();
            sfxLoopDirectAudioSource.Stop();
            ambLoopDirectAudioSource.Stop();
            sfxLimitedDirectAudioSource.Stop();
            sfxQueuedAudioSource.Stop();
        }

        /// <summary>
        /// Pause and UnPause keep playback positions, unlike StopAllSound. The UI source is again
        /// left out.
        /// </summary>
        public void PauseAllSound()
        {
            musicAudioSource.Pause();
            sfxDirectAudioSource.Pause();
            voiceDirectAudioSource.Pause();
            sfxLoopDirectAudioSource.Pause();
            ambLoopDirectAudioSource.Pause();
            sfxLimitedDirectAudioSource.Pause();
            sfxQueuedAudioSource.Pause();
        }

        public void UnPauseAllSound()
        {
            musicAudioSource.UnPause();
            sfxDirectAudioSource.UnPause();
            voiceDirectAudioSource.UnPause();
            sfxLoopDirectAudioSource.UnPause();
            ambLoopDirectAudioSource.UnPause();
            sfxLimitedDirectAudioSource.UnPause();
            sfxQueuedAudioSource.UnPause();
        }

        /// <summary>
        /// Mute silences voices without stopping them, so they continue in the background.
        /// </summary>
        public void MuteVoiceAudioSource()
        {
            voiceDirectAudioSource.mute = true;
        }

        public void UnMuteVoiceAudioSource()
        {
            voiceDirectAudioSource.mute = false;
        }

        /// <summary>
        /// Stops only the voice source.
        /// </summary>
        public void StopAnimationSound()
        {
            voiceDirectAudioSource.Stop();
        }
    }
}
