/*
 * Tests sound playback on the manager object. The constructor, with no asset files, gives three
 * clips lengths of 2 and 30 seconds before Manager.Init, so clip end times are known. Clip loads a
 * clip from Resources under music/, and Source finds the first AudioSource on the manager object
 * holding a given clip, or null. Dispose turns Wwise off again, uninitialises NewSoundManager and
 * stops the game, because Const.USE_WWISE is static and would carry into other tests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Sounds and music on the manager object: SoundManager (SoundHelper's volume tweens), MusicManager, and
// NewSoundManager's events to the Wwise stand-in. The clips are blank placeholders; a test gives them a length.
public class SoundTests : IDisposable
{
    public SoundTests()
    {
        PlayerLoop.Reset();
        TestSupport.NoAssetFiles();
        Clip("Battle_Ranged").length = 2f;
        Clip("Battle_Scene").length = 30f;
        Clip("Card_Dragon_Eat").length = 30f;
        Manager.Init();
    }

    public void Dispose()
    {
        Const.USE_WWISE = false;
        NewSoundManager.UnInit();
        TestSupport.StopGame();
    }

    static AudioClip Clip(string name)
    {
        return (AudioClip)Resources.Load("music/" + name);
    }

    static AudioSource Source(string clip)
    {
        foreach (AudioSource source in Manager.GetManagerObj().GetComponents<AudioSource>())
        {
            if (source.clip.name == clip)
            {
                return source;
            }
        }
        return null;
    }

    [Fact]
    public void A_sound_plays_on_the_manager_object_until_its_clip_ends()
    {
        // Battle_Ranged lasts 2 seconds: its source is still there at 1.5 seconds and gone at 2.5;
        // a name with no clip returns false.
        Assert.True(SoundManager.Play("Battle_Ranged"));
        AudioSource source = Source("Battle_Ranged");
        Assert.True(source.isPlaying);
        PlayerLoop.Advance(1.5f);
        Assert.NotNull(Source("Battle_Ranged"));
        PlayerLoop.Advance(1f);
        Assert.Null(Source("Battle_Ranged"));
        Assert.False(SoundManager.Play("404"));

        // The third argument loops the sound, so it outlives its 2-second clip; Stop removes the
        // source by the next frame.
        SoundManager.Play("Battle_Ranged", false, true);
        PlayerLoop.Advance(3f);
        Assert.True(Source("Battle_Ranged").isPlaying);      // looping
        SoundManager.Stop("Battle_Ranged");
        PlayerLoop.Frame();
        Assert.Null(Source("Battle_Ranged"));
    }

    [Fact]
    public void Background_music_cross_fades_and_ducks_under_a_sound()
    {
        SoundManager.PlayBG("Battle_Scene");
        AudioSource first = Source("Battle_Scene");
        Assert.True(first.loop && first.isPlaying);

        // The second argument is a 1-second cross-fade: the new music starts at volume 0, and 1.5
        // seconds later it is at 1 and the old source is gone.
        SoundManager.PlayBG("Card_Dragon_Eat", 1f);
        AudioSource second = Source("Card_Dragon_Eat");
        Assert.Equal(0f, second.volume);
        PlayerLoop.Advance(1.5f);
        Assert.Null(Source("Battle_Scene"));
        Assert.Equal(1f, second.volume);

        // While this 2-second sound plays, the music drops to 0.05; at 2.3 seconds, after the
        // sound has ended, it is back at 1.
        SoundManager.Play("Battle_Ranged", false, false, 0.5f);
        PlayerLoop.Advance(0.8f);
        Assert.Equal(0.05f, second.volume, 3);
        PlayerLoop.Advance(1.5f);
        Assert.Equal(1f, second.volume);
        SoundManager.Stop("Card_Dragon_Eat");
        PlayerLoop.Frame();
        Assert.Null(Source("Card_Dragon_Eat"));
    }

    [Fact]
    public void With_Wwise_the_sounds_are_posted_as_events()
    {
        AkSoundEngine.s_posted.Clear();
        // NewSoundManager.Play returns false while Const.USE_WWISE is off.
        Assert.False(NewSoundManager.Play("Battle_Ranged"));     // Wwise off: nothing is posted
        Const.USE_WWISE = true;
        SoundManager.Play("Battle_Ranged");
        SoundManager.Stop("Battle_Ranged");
        // With Wwise on, play and stop are posted as PLAY_ and STOP_ events named after the sound
        // and the manager object, and no AudioSource is made.
        Assert.Equal(new List<string> { "PLAY_Battle_Ranged@Manager", "STOP_Battle_Ranged@Manager" }, AkSoundEngine.s_posted);
        Assert.Null(Source("Battle_Ranged"));
    }

    [Fact]
    public void The_old_music_manager_fades_one_background_music_into_the_next()
    {
        MusicManager.InitBackgoundMusic(new List<string> { "Battle_Scene", "Card_Dragon_Eat" });
        Assert.True(MusicManager.Play("Battle_Scene", false, 1f, true));
        Assert.True(MusicManager.IsPlaying("Battle_Scene"));
        Assert.Equal("Battle_Scene", MusicManager.GetCurPlayingBGM());

        // At 0.3 seconds the old music is mid-fade and the new one has not started; 2 seconds
        // later the old one is silent and stopped and the new one is at full volume.
        MusicManager.DelayChangeBGM("Card_Dragon_Eat", 0.5f, 0.5f);
        PlayerLoop.Advance(0.3f);
        float fading = MusicManager.GetMusicVolume("Battle_Scene");
        Assert.InRange(fading, 0.01f, 0.99f);
        Assert.False(MusicManager.IsPlaying("Card_Dragon_Eat"));
        PlayerLoop.Advance(2f);
        Assert.True(MusicManager.GetMusicVolume("Battle_Scene") <= 0f);
        Assert.True(MusicManager.GetMusicVolume("Card_Dragon_Eat") >= 1f);
        Assert.Equal("Card_Dragon_Eat", MusicManager.GetCurPlayingBGM());     // the old one stopped

        MusicManager.Stop("Battle_Scene");
        Assert.False(MusicManager.IsPlaying("Battle_Scene"));
    }
}
