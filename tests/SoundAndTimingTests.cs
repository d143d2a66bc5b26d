/*
 * Exercises AudioManager's delayed effects, voice-over and music tracks and background music,
 * AudioHelper's clip lengths, and ScheduleManager's delayed callbacks. Each check reads the
 * AudioSources playing on AudioManager's object, or counts callbacks, after set spans of simulated
 * time.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SoundAndTimingTests
{
    const string Vo = "Sounds/VoiceOver/VO_Home_2";
    const string Scroll = "Sounds/SoundEffects/Scroll 02";

    // The one source on AudioManager's object playing the clip, or null.
    static AudioSource Playing(string clip)
    {
        // SingleOrDefault throws if two sources play the same clip, so every lookup also asserts
        // there is no duplicate.
        return AudioManager.Instance.GetComponents<AudioSource>().SingleOrDefault(s => s.isPlaying && s.clip.name == clip);
    }

    [Fact]
    public void EffectsMusicAndBackgroundPlay()
    {
        Host.Start("Home");
        AudioManager am = AudioManager.Instance;
        // The effect is not playing right after the call but plays at 0.5 volume after 1.1
        // seconds.
        am.PlaySoundEffect("Sounds/SoundEffects/Click", 0.5f, 1);
        Assert.Null(Playing("Click"));
        Player.Run(1.1f);
        Assert.Equal(0.5f, Playing("Click").volume);

        am.PlayMusic(Vo, 1, false, false);
        Player.Run(1.5f);
        // The clip is 2 seconds long. At 2.1 seconds after the first call nothing plays, so the
        // repeat call neither restarted it nor started a second copy.
        am.PlayMusic(Vo, 1, false, false);
        Player.Run(0.6f);
        Assert.Null(Playing("VO_Home_2"));
        am.PlayMusic(Vo, 1, true, false);
        am.PlayMusic(Scroll, 1, true, false);
        Player.Run(3);
        // Stopping by path ends only the voice-over. The looped scroll sound keeps playing until
        // StopAllMusic.
        am.StopMusicByPath(Vo);
        Assert.Null(Playing("VO_Home_2"));
        Assert.NotNull(Playing("Scroll 02"));
        am.StopAllMusic();
        Assert.Null(Playing("Scroll 02"));

        am.PlayBgMusic(Resources.Load<AudioClip>("Sounds/SoundEffects/Flying"), true);
        // A second background clip replaces the first instead of playing beside it.
        am.PlayBgMusic(Resources.Load<AudioClip>("Sounds/SoundEffects/funny-loop"), true);
        Player.Run(1);
        Assert.Null(Playing("Flying"));
        Assert.NotNull(Playing("funny-loop"));
        am.StopBgMusic();
        Assert.Null(Playing("funny-loop"));

        Assert.Equal(2f, AudioHelper.GetAudioTime(Vo));
        // A missing path gives a length of 0 and does not throw.
        Assert.Equal(0f, AudioHelper.GetAudioTime("Sounds/None"));
    }

    [Fact]
    public void CallbackRunsOnceAfterItsDelayBesideAFailingOne()
    {
        Host.Start("Home");
        int calls = 0;
        // The throwing callback comes first. Its exception is logged, and the next callback still
        // runs once at 1 second and never again.
        ScheduleManager.Schedule(() => { throw new InvalidOperationException("boom"); }, 1);
        ScheduleManager.Schedule(() => calls++, 1);
        Player.Run(0.9f);
        Assert.Equal(0, calls);
        Player.Run(0.2f);
        Assert.Equal(1, calls);
        Assert.Contains(Host.Logs, l => l.Contains("boom"));
        Player.Run(2);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void UnScheduleAllAndSceneChangeDropPendingCallbacks()
    {
        Host.Start("Home");
        int calls = 0;
        ScheduleManager.Schedule(() => calls++, 0.5f);
        ScheduleManager.UnScheduleAll();
        Player.Run(1);
        ScheduleManager.Schedule(() => calls++, 1);
        // A scene load drops pending callbacks just as UnScheduleAll does, yet scheduling works
        // again afterwards.
        SceneManager.LoadScene("Loading");
        Player.Run(2);
        Assert.Equal(0, calls);
        ScheduleManager.Schedule(() => calls++, 1);
        Player.Run(1.1f);
        Assert.Equal(1, calls);
    }
}
