/*
 * Plays sound effects and music through GameObjects carrying an AudioSource plus a SoundHelper or
 * MusicHelper, and saves the sound and music on/off switches. Sounds are tracked by sender and
 * name so that a caller can stop its own sound later; music is tracked by name, one instance each.
 * Play requests are ignored while the matching switch is off, and turning a switch off stops
 * everything of that kind that is playing.
 */
#region

using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

public class SoundManager : NonScriptableSingleton<SoundManager>
{
    #region Consts

    public const float SOUND_VOLUME = 1f;
    public const float MUSIC_VOLUME = .2f;

    #endregion

    /// <summary>
    /// Both flags are static and are set by Init. The constructor calls Init, so the flags hold
    /// saved values once the instance exists.
    /// </summary>
    public static bool CanPlaySounds { get; private set; }
    public static bool CanPlayMusic { get; private set; }
    private Dictionary<string, AudioClip> _musicContainer;

    public static void Init()
    {
        // On first launch both switches default to on and are saved.
        if (PlayerProfile.isFirstLaunch)
        {
            CanPlaySounds = true;
            CanPlayMusic = true;
            SaveManager.SaveSoundSettings(true, SoundType.SOUND);
            SaveManager.SaveSoundSettings(true, SoundType.MUSIC);
        }
        else
        {
            CanPlaySounds = SaveManager.GetSoundSettings(SoundType.SOUND);
            CanPlayMusic = SaveManager.GetSoundSettings(SoundType.MUSIC);
        }
    }

    #region Constructor

    public SoundManager()
    {
        SceneLoader.StartScene_Event += ScenLoadHendler;
        Init();

        // PlayMusic can only play these two names; any other name throws KeyNotFoundException when
        // played.
        _musicContainer = new Dictionary<string, AudioClip>
        {
            {"Epic", ResourcesManager.instance.Epic},
            {"Embient", ResourcesManager.instance.Embient},
        };
    }

    #endregion


    #region Fields

    /// <summary>
    /// Field initializers run before the constructor body, so these dictionaries exist even though
    /// they are declared after it. The outer key is the sender object and the inner key is the
    /// sound name.
    /// </summary>
    private Dictionary<object, Dictionary<string, SoundHelper>> _sounds = new Dictionary<object, Dictionary<string, SoundHelper>>();
    private Dictionary<string, MusicHelper> _music = new Dictionary<string, MusicHelper>();

    #endregion

    #region Hendlers

    private void ScenLoadHendler(SceneType sceneType, SceneType prev)
    {
        // Forgets every tracked sound on each scene change. This only clears the bookkeeping and
        // doesn't stop or destroy the helpers itself.
        _sounds.Clear();
    }

    #endregion


    #region Public methods

    public static void ClearSounds()
    {
        instance._sounds.Clear();
    }

    /// <summary>
    /// Expects the helper's sender and key to still be tracked; the helper's GameObject is then
    /// destroyed.
    /// </summary>
    public static void RemoveSoud(SoundHelper soundObject)
    {
        instance._sounds[soundObject.sender].Remove(soundObject.key);
        UnityEngine.Object.Destroy(soundObject.gameObject);
    }

    public static void RemoveMsuic(MusicHelper musicObject)
    {
        instance._music.Remove(musicObject.key);
    }


    public static void PlaySound(string soundName, bool loopPlay = false)
    {
        // Each call gets a fresh sender object, so these sounds never collide with earlier ones
        // and can't be reached by StopSound.
        instance._PlaySound(new object(), soundName, loopPlay);
    }

    public static void PlaySound(object sender, string soundName, bool setLooped = false)
    {
        instance._PlaySound(sender, soundName, setLooped);
    }

    private void _PlaySound(object sender, string soundName, bool loopPlay)
    {
        if (!CanPlaySounds) return;

        if (!_sounds.ContainsKey(sender))
            _sounds.Add(sender, new Dictionary<string, SoundHelper>());

        // A name not yet tracked for this sender gets a new helper, whose clip is loaded from
        // Resources/Sounds.
        if (!_sounds[sender].ContainsKey(soundName))
        {
            _sounds[sender].Add(soundName, CreateSoundObject());
            _sounds[sender][soundName].PlaySound(sender, soundName, Resources.Load("Sounds/" + soundName) as AudioClip, loopPlay);
        }
        else if (!_sounds[sender][soundName].isLooped)
        {
            _sounds[sender][soundName].StopSound();
            _sounds[sender].Add(soundName, CreateSoundObject());
            _sounds[sender][soundName].PlaySound(sender, soundName, Resources.Load("Sounds/" + soundName) as AudioClip, loopPlay);
        }
    }


    public static void PlayMusic(string musicName, bool throughScenes, bool loopPlay = true)
    {
        instance._PlayMusic(musicName, throughScenes, loopPlay);
    }

    private void _PlayMusic(string musicName, bool throughScenes, bool loopPlay)
    {
        // A music name that is already tracked is ignored, so repeated calls don't stack tracks
        // until RemoveMsuic drops the entry.
        if (!CanPlayMusic || _music.ContainsKey(musicName)) return;

        _music.Add(musicName, CreateMusicObject());
        // throughScenes is passed on to the helper; the clip comes from the fixed container and is
        // not loaded from Resources.
        _music[musicName].PlaySound(musicName, _musicContainer[musicName], throughScenes, loopPlay);
    }


    public static void StopSound(object sender, string soundName, bool fading = true)
    {
        instance._StopSound(sender, soundName, fading);
    }

    private void _StopSound(object sender, string soundName, bool fading)
    {
        // An unknown sender or name is ignored silently; a fading stop takes 2 seconds for sounds,
        // versus 0.5 for music.
        if (!CanPlaySounds || !_sounds.ContainsKey(sender) || !_sounds[sender].ContainsKey(soundName)) return;

        if (fading)
            _sounds[sender][soundName].StopSoundWithFade(2f);
        else
            _sounds[sender][soundName].StopSound();
    }


    public static void StopMusic(string musicName, bool fading = true)
    {
        instance._StopMusic(musicName, fading);
    }

    private void _StopMusic(string musicName, bool fading)
    {
        if (!CanPlayMusic || !_music.ContainsKey(musicName)) return;

        if (fading)
            _music[musicName].StopSoundWithFade(.5f);
        else
            _music[musicName].StopSound();
    }


    private void MuteAllSounds()
    {
        // Gathers every sender's helpers into one list before stopping them.
        var list = new List<SoundHelper>();
        foreach (var dict in _sounds.Values)
        {
            list.AddRange(dict.Values);
        }

        int len = list.Count;
        for (int i = 0; i < len; i++)
        {
            list[i].StopSound();
        }
    }

    private void MuteAllMusic()
    {
        foreach (var musicHelper in _music.Values)
        {
            musicHelper.StopSound();
        }
    }


    private SoundHelper CreateSoundObject()
    {
        var obj = new GameObject("SoundObject");
        obj.AddComponent<AudioSource>();
        return obj.AddComponent<SoundHelper>();
    }

    private MusicHelper CreateMusicObject()
    {
        var obj = new GameObject("MusicObject");
        obj.AddComponent<AudioSource>();
        return obj.AddComponent<MusicHelper>();
    }

    #endregion


    #region Setings

    public static void SwitchSounds(bool value)
    {
        // Does nothing when the value is unchanged. Switching on doesn't resume anything, while
        // switching off stops all current sounds, and the new value is then saved.
        if (!(CanPlaySounds != value)) return;
        CanPlaySounds = value;
        if (!value) instance.MuteAllSounds();

        SaveManager.SaveSoundSettings(value, SoundType.SOUND);
    }

    public static void SwitchMusic(bool value)
    {
        // Follows the same rules as SwitchSounds, applied to music.
        if (!(CanPlayMusic != value)) return;
        CanPlayMusic = value;
        if (!value) instance.MuteAllMusic();

        SaveManager.SaveSoundSettings(value, SoundType.MUSIC);
    }

    #endregion
}
