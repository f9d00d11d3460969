/*
 * Plays background music and pooled sound effects, and keeps both volumes in saved settings. Start
 * keeps the first instance across scene loads and destroys later ones. It then waits for the
 * InitialSQLHandler command to complete and queues Init as a coroutine command. Init waits
 * StartDelay seconds, loads both volumes (default 1) and starts the music. Save stores the current
 * volumes through SaveHandler and applies them, while Undo reloads the stored ones and drops
 * unsaved changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DG.Tweening;
using UniRx;
using UnityEngine;
using Zenject;
using static UniRx.Observable;


public class SoundManager : MonoBehaviour {
    public static SoundManager Instance;
    private AudioSource BackgroundMusic;
    public AudioClip StartBackgroundMusicAudioClip;
    
    public MyDictionary dictAudioClipDefault;
    
    [Serializable]
    public class MyDictionary : SerializableDictionary<AudioTypeDefault, AudioClip> { };
    
    /// <summary>
    /// Seconds Init waits before loading volumes and starting music.
    /// </summary>
    public int StartDelay;
    public float BackgroundMusicVolume {
        get => BackgroundMusic.volume;
        set => BackgroundMusic.volume = value;
    }

    List<AudioSource> EffectSounds;

    [Inject]
    SaveHandler _sh;

    [Inject]
    CommandHandler _ch;

    private float effectSoundVolume;
    
    
    /// <summary>
    /// Setting it pushes the value to every pooled source; sources added later get it when they
    /// play.
    /// </summary>
    public float EffectSoundVolume {
        get => effectSoundVolume;
        set {
            effectSoundVolume = value;
            foreach (var audioSource in EffectSounds) {
                audioSource.volume = effectSoundVolume;
            }
        }
    }

    void Start() {
        if (Instance != null) {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        EffectSounds = new List<AudioSource>();
        BackgroundMusic = gameObject.AddComponent<AudioSource>();
        BackgroundMusic.clip = StartBackgroundMusicAudioClip;
        BackgroundMusic.playOnAwake = false;
        BackgroundMusic.loop = true;

        // Take(1) makes only the first matching completion queue initialisation.
        MessageBroker.Default.Receive<CommandHandler.CommandCompleteMessage>()
            .Where(n => n.CommandTitle == "InitialSQLHandler") // 过滤属性值
            .Take(1)
            .Subscribe(_ => {
                _ch.ExecuteCommandInFreeQueue(FromCoroutine(n => Init(), false),
                    CommandHandler.ExecuteType.AddToQueue, "InitialSoundController");
            });
    }

    IEnumerator Init() {
        yield return new WaitForSeconds(StartDelay);
        BackgroundMusicVolume = _sh.GetValue(_sh.SystemTitles.BackgroundMusicVolumeTitle, 1.0f);
        EffectSoundVolume = _sh.GetValue(_sh.SystemTitles.EffectSoundVolumeTitle, 1.0f);

        if (BackgroundMusic.clip != null) {
            BackgroundMusic.Play();
        }
    }

    public void Save() {
        _sh.SetValue(_sh.SystemTitles.BackgroundMusicVolumeTitle, BackgroundMusicVolume);
        _sh.SetValue(_sh.SystemTitles.EffectSoundVolumeTitle, EffectSoundVolume);
        _sh.ApplyChangesToDatabase();
    }

    public void Undo() {
        BackgroundMusicVolume = _sh.GetValue(_sh.SystemTitles.BackgroundMusicVolumeTitle, 1.0f);
        EffectSoundVolume = _sh.GetValue(_sh.SystemTitles.EffectSoundVolumeTitle, 1.0f);
    }
    
    
    
    

    // 背景音乐播放
    public async void PlayBackgroundMusic(AudioClip ac, float fadeTime = 0.0f) {
        // The volume is read before fading so the new clip fades back to it; with fadeTime 0.5
        // each half waits 500 ms. Being async void, callers cannot await the change.
        var volume = BackgroundMusicVolume;
        // 先淡出到0
        BackgroundMusic.DOFade(0, fadeTime);
        await Task.Delay(Mathf.CeilToInt(fadeTime * 1000));
        // 修改音乐
        BackgroundMusic.clip = ac;
        BackgroundMusic.Play();
        // 淡入回原本的音量
        BackgroundMusic.DOFade(volume, fadeTime);
        await Task.Delay(Mathf.CeilToInt(fadeTime * 1000));
    }

    public void StopBackgroundMusic() {
        BackgroundMusic.Stop();
    }


    // 音效播放
    public void PlaySoundEffect(AudioClip ac, bool isLooping = false) {
        AudioSource a;
        // Reuses the first idle source or adds a new one; the pool only grows, and a looping
        // source stays busy until stopped.
        if (EffectSounds.Any(n => n.isPlaying == false)) {
            a = EffectSounds.First(n => n.isPlaying == false);
        }
        else {
            a = gameObject.AddComponent<AudioSource>();
            a.playOnAwake = false;
            EffectSounds.Add(a);
        }

        a.clip = ac;
        a.volume = EffectSoundVolume;
        a.Play();
        a.loop = isLooping;
    }

    public void PlaySoundEffect(AudioTypeDefault audioTypeDefault) {
        AudioClip a = null;
        // A type absent from the map leaves the clip null, and nothing plays.
        dictAudioClipDefault.TryGetValue(audioTypeDefault, out a);
        if (a != null) {
            PlaySoundEffect(a);
        }
    }

    public void PlayButtonSound() {
        PlaySoundEffect(AudioTypeDefault.Audio_Click);
    }

    public void StopPlayingSoundEffect(AudioClip ac, float fadeTime = 0.0f) {
        // Each source with this clip fades to zero and stops when its tween is killed; its volume
        // stays zero until PlaySoundEffect reuses it and resets it.
        foreach (var item in EffectSounds.Where(n => n.clip == ac)) {
            item.DOFade(0, fadeTime).OnKill(() => item.Stop());
        }
    }

    public void Mute() {
        // Toggles each volume on its own between 0 and 1, e.g. music 0.4 and effects 0 become 0
        // and 1, then saves.
        BackgroundMusicVolume = BackgroundMusicVolume == 0 ? 1 : 0;
        EffectSoundVolume = EffectSoundVolume == 0 ? 1 : 0;
        Save();
    }
}
