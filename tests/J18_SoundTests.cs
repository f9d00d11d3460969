/*
 * Tests the sound manager built with the start scene. Saved volumes are applied, and music begins
 * after the start delay. One instance survives scene reloads, clips cross-fade and effect sources
 * are pooled and reused. Mute and Undo act on the saved values.
 */
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class J18_SoundTests
{
    /// <summary>
    /// Saves music at 0.5 and effects at 0.25. Scene 0 is registered as the private start-scene
    /// builder plus setting StartDelay on the new SoundManager, and is then loaded.
    /// </summary>
    static SoundManager Sound(int delay = 0)
    {
        World.Start();
        var sh = World.Resolve<SaveHandler>();
        sh.SetValue(sh.SystemTitles.BackgroundMusicVolumeTitle, 0.5f, true);
        sh.SetValue(sh.SystemTitles.EffectSoundVolumeTitle, 0.25f, true);
        var build = typeof(GameHost).GetMethod("BuildStartScene", BindingFlags.NonPublic | BindingFlags.Static);
        SceneManager.RegisterScene(0, () => { build.Invoke(null, null); Object.FindObjectOfType<SoundManager>().StartDelay = delay; });
        SceneManager.LoadScene(0);
        World.Frames(2);
        return SoundManager.Instance;
    }

    [Fact]
    public void J18_Sound()
    {
        var sm = Sound(1);
        var music = sm.GetComponent<AudioSource>();
        // With a delay of 1, the music is still silent after 50 frames and begins within 20 more.
        World.Frames(50);
        Assert.False(music.isPlaying);
        Assert.True(GameHost.RunUntil(() => music.isPlaying, 20));
        Assert.Equal((0.5f, 0.25f), (sm.BackgroundMusicVolume, sm.EffectSoundVolume));
        // Back on the start scene later, its new copy removes itself.
        World.Find<StartSceneManager>().Continue();
        Assert.True(GameHost.RunUntil(() => World.Find<GameSceneManager>(), 1200));
        // Reloading scene 0 builds a second SoundManager. The first instance stays, and three
        // frames later only it remains.
        SceneManager.LoadScene(0);
        World.Frames(3);
        Assert.True(World.Find<StartSceneManager>());
        Assert.Same(sm, SoundManager.Instance);
        Assert.Single(Object.FindObjectsOfType<SoundManager>());

        var clip = AudioClip.Create("Swap", 44100, 1, 44100, false);
        // A 0.1 fade takes the volume to 0, swaps the clip and returns to the saved 0.5. The check
        // sleeps 5 ms each time so time passes between frames.
        sm.PlayBackgroundMusic(clip, 0.1f);
        World.Frames(7);
        Assert.Equal(0f, music.volume);
        Assert.True(GameHost.RunUntil(() => { Thread.Sleep(5); return music.clip == clip && music.volume == 0.5f; }, 200));
        Assert.True(music.isPlaying);

        sm.PlayButtonSound();
        // Index 0 is the music source, so the button sound plays on the first effect source at the
        // effect volume.
        var fx = sm.GetComponents<AudioSource>()[1];
        Assert.Equal((true, 0.25f), (fx.isPlaying, fx.volume));
        // The 0.1 fade-out is still playing after 3 frames and has stopped at volume 0 after 8.
        sm.StopPlayingSoundEffect(fx.clip, 0.1f);
        World.Frames(3);
        Assert.True(fx.isPlaying);
        World.Frames(5);
        Assert.Equal((false, 0f), (fx.isPlaying, fx.volume));

        sm.Mute();
        var sh = World.Resolve<SaveHandler>();
        Assert.Equal((0f, 0f), (sh.GetValue(sh.SystemTitles.BackgroundMusicVolumeTitle, 1f), sh.GetValue(sh.SystemTitles.EffectSoundVolumeTitle, 1f)));
        sm.Mute();
        Assert.Equal((1f, 1f), (sm.BackgroundMusicVolume, sh.GetValue(sh.SystemTitles.EffectSoundVolumeTitle, 0f)));
    }

    [Fact]
    public void EffectPoolReusesIdleSources()
    {
        var sm = Sound();
        var clip = AudioClip.Create("Loop", 4410, 1, 44100, false);
        sm.PlaySoundEffect(clip, true);
        sm.PlaySoundEffect(AudioTypeDefault.Audio_Win);
        // One music source plus one source for each of the two effects.
        Assert.Equal(3, sm.GetComponents<AudioSource>().Length);
        World.Frames(10);
        // The looping one plays on; the finished one is reused, not a new source.
        sm.PlaySoundEffect(AudioTypeDefault.Audio_Lose);
        var sources = sm.GetComponents<AudioSource>();
        Assert.Equal(3, sources.Length);
        Assert.Equal(new[] { "Loop", "Audio_Lose" }, sources.Skip(1).Select(s => s.clip.name));
        Assert.True(sources[1].isPlaying && !sources[2].loop);
        // The effect volume setter updates every effect source.
        sm.EffectSoundVolume = 0.5f;
        Assert.All(sources.Skip(1), s => Assert.Equal(0.5f, s.volume));
    }

    [Fact]
    public void UndoDropsOnlyUnsavedChanges()
    {
        var sm = Sound();
        sm.BackgroundMusicVolume = 0.1f;
        sm.EffectSoundVolume = 0.9f;
        // Undo returns to the last saved values. After Save, only the unsaved effect change is
        // dropped.
        sm.Undo();
        Assert.Equal((0.5f, 0.25f), (sm.BackgroundMusicVolume, sm.EffectSoundVolume));
        sm.BackgroundMusicVolume = 0.1f;
        sm.Save();
        sm.EffectSoundVolume = 0.9f;
        sm.Undo();
        Assert.Equal((0.1f, 0.25f), (sm.BackgroundMusicVolume, sm.EffectSoundVolume));
    }
}
