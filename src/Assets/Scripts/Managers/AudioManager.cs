/*
 * Plays sound effects from a fixed pool of AudioObjects, looked up by clip name, and runs one
 * music source through a list of tracks with Main, Menu and World variants. Volumes step from 0 to
 * 3, are applied as step / 3 and are saved to Statistics. On game load, volumes are restored and
 * tracks whose stage run count is met are unlocked. Music advances by Loop, Shuffle or PlayAll
 * rules: Update requests the next track when a non-looping clip ends, and run loads switch to the
 * Main variant with the player's chosen setting.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager audioManager;

    [Header("Audio Objects")]
    public GameObject defaultAudioSourcePrefab;
    [SerializeField]
    [Tooltip("This list should contain every single audio clip in your project")]
    public List<AudioClip> audioClipsList;
    /// <summary>
    /// Built from audioClipsList in Start; Dictionary.Add throws if two clips share a name.
    /// </summary>
    private Dictionary<string, AudioClip> audioClipsDictionary = new Dictionary<string, AudioClip>();

    private List<AudioObject> audioObjects = new List<AudioObject>();
    /// <summary>
    /// The pool is filled to this size in Start and only refilled when entries are destroyed; when
    /// every source is busy, the sound is dropped.
    /// </summary>
    private const int numberOfClipsOnStart = 24;
    /// <summary>
    /// Step 0 to 3, with volume = step / 3, so 2 gives about 0.67.
    /// </summary>
    private int sfxVolume = 2;

    [Header("Music Objects")]
    public GameObject musicAudioSourcePrefab;
    private AudioSource musicAudioSource;
    private int musicVolume = 2;

    public List<Track> trackList = new List<Track>();
    private int currentTrackIndex = 0;

    public enum PlaylistSettings
    {
        Loop,
        Shuffle,
        PlayAll
    }

    public enum TrackTypes
    {
        Main,
        Menu,
        World
    }

    private TrackTypes currentTrackType;
    public PlaylistSettings currentPlaylistSetting;
    [HideInInspector]
    public PlaylistSettings displayPlaylistSetting = PlaylistSettings.Shuffle;
    private bool musicStopped = true;
    public AudioClip creditsTrack;
    /// <summary>
    /// Holds track indices 1 to Count - 1 in random order, so shuffle never picks track 0.
    /// currentShuffleTrack is the position read last.
    /// </summary>
    int[] shuffleTrackList;
    int currentShuffleTrack = 1;

    public int SFXVolume { get { return sfxVolume; } }

    /// <summary>
    /// Reading this getter advances the step (3 wraps to 0), applies it to every pooled source,
    /// saves it and returns it.
    /// </summary>
    public int ChangeSFXVolume
    {
        get
        {
            sfxVolume++;
            if (sfxVolume > 3)
            {
                sfxVolume = 0;
            }

            float newVolume = sfxVolume / 3f;
            for (int i = 0; i < audioObjects.Count; i++)
            {
                audioObjects[i].Volume = newVolume;
            }

            Statistics.instance.SFXVolume = sfxVolume;
            return sfxVolume;
        }
    }

    public int MusicVolume { get { return musicVolume; } }

    /// <summary>
    /// Same cycle as ChangeSFXVolume, applied to the music source.
    /// </summary>
    public int ChangeMusicVolume
    {
        get
        {
            musicVolume++;
            if (musicVolume > 3)
            {
                musicVolume = 0;
            }

            musicAudioSource.volume = musicVolume / 3f;
            Statistics.instance.MusicVolume = musicVolume;
            return musicVolume;
        }
    }

    void Awake()
    {
        if (audioManager == null)
        {
            audioManager = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
        Statistics.instance.OnGameLoaded += OnGameLoad;

        while (audioObjects.Count < numberOfClipsOnStart)
        {
            InstantiateAudioObject();
        }

        for (int i = 0; i < audioClipsList.Count; i++)
        {
            audioClipsDictionary.Add(audioClipsList[i].name, audioClipsList[i]);
        }

        GameObject instMusicAudioSource = Instantiate(musicAudioSourcePrefab);
        instMusicAudioSource.transform.SetParent(this.transform);
        musicAudioSource = instMusicAudioSource.GetComponent<AudioSource>();

        // Runs after the music source exists, since MuteMusic writes to it.
        if (DeveloperSettings.autoStartMuteMusic)
        {
            MuteMusic = true;
        }

        Level.level.runLoadedDelegate += this.OnRunLoaded;

        // Needs at least one track; e.g. 5 tracks give {1, 2, 3, 4} before shuffling.
        shuffleTrackList = new int[trackList.Count - 1];
        for (int i = 0; i < trackList.Count - 1; i++)
        {
            shuffleTrackList[i] = i + 1;
        }

        ShuffleTrackList();
    }

    void ShuffleTrackList()
    {
        Helpers.RandomizeArray(shuffleTrackList);
        // The next shuffled advance reads position 2; position 0 is reached only after wrapping.
        currentShuffleTrack = 1;
    }

    void OnDestroy()
    {
        Level.level.runLoadedDelegate -= this.OnRunLoaded;
        Statistics.instance.OnGameLoaded -= OnGameLoad;
    }

    void OnGameLoad()
    {
        musicVolume = Statistics.instance.MusicVolume;
        sfxVolume = Statistics.instance.SFXVolume;
        musicAudioSource.volume = musicVolume / 3f;
        float newVolume = sfxVolume / 3f;
        for (int i = 0; i < audioObjects.Count; i++)
        {
            audioObjects[i].Volume = newVolume;
        }

        // trackUnlockedAt.x is a stage and .y the completed runs it needs. The run count is
        // fetched only when a track's stage differs from the previous track's, starting from stage
        // 0 with a count of 0. currentTrackIndex ends on the last unlocked track.
        int numberCompleted = 0;
        int stageUnlockedIn = 0;
        for (int i = 0; i < trackList.Count; i++)
        {
            if (trackList[i].trackUnlockedAt.x != stageUnlockedIn)
            {
                numberCompleted = Statistics.instance.GetCompletedRunCountInStage((int)trackList[i].trackUnlockedAt.x);
                stageUnlockedIn = (int)trackList[i].trackUnlockedAt.x;
            }
            if (trackList[i].trackUnlockedAt.y <= numberCompleted)
            {
                Track _track = trackList[i];
                _track.trackUnlocked = true;
                trackList[i] = _track;
                currentTrackIndex = i;
            }
        }
    }

    void InstantiateAudioObject()
    {
        GameObject new_audioObject = Instantiate(defaultAudioSourcePrefab);
        audioObjects.Add(new_audioObject.GetComponent<AudioObject>());
        new_audioObject.transform.parent = this.gameObject.transform;
        if (DeveloperSettings.autoStartMuteSFX)
        {
            new_audioObject.GetComponent<AudioSource>().mute = true;
        }
    }

    public static void PlayClip(string clipName, int randomClips, bool _3D = true, bool randomPitch = false, Transform attachTo = null)
    {
        // Appends a random suffix from 1 to randomClips; e.g. ("hit", 3) plays hit1, hit2 or hit3.
        PlayClip(clipName + Random.Range(1, randomClips + 1), _3D, randomPitch, attachTo);
    }

    public static void PlayClip(string clipName, bool _3D = true, bool randomPitch = false, Transform attachTo = null, bool loop = false)
    {
        // Null or empty names silently play nothing; unknown names log an error.
        if (clipName == null || clipName == string.Empty) { return; }
        if (!audioManager.audioClipsDictionary.ContainsKey(clipName))
        {
            Debug.LogError("Audio Clip (" + clipName + ") Not Found. Add To AudioClips List in AudioManager");
            return;
        }
        if (audioManager.FindAvailableSource() != null)
        {
            // The second scan returns the same free source as the check above, since nothing
            // changed between them.
            audioManager.FindAvailableSource().Play(audioManager.audioClipsDictionary[clipName], _3D, randomPitch, attachTo, loop);
        }
    }

    public static AudioObject PlayClipAndReturn(string clipName, bool _3D = true, bool randomPitch = false, Transform attachTo = null, bool loop = false)
    {
        if (clipName == null || clipName == string.Empty) { return null; }
        if (!audioManager.audioClipsDictionary.ContainsKey(clipName))
        {
            Debug.LogError("Audio Clip (" + clipName + ") Not Found. Add To AudioClips List in AudioManager");
            return null;
        }
        AudioObject obj = audioManager.FindAvailableSource();
        if (obj != null)
        {
            obj.Play(audioManager.audioClipsDictionary[clipName], _3D, randomPitch, attachTo, loop);
        }
        return obj;
    }

    /// <summary>
    /// Returns the first source that is not playing, or null with an error when all are busy. A
    /// destroyed entry compares equal to null, so it is removed and a new source with the current
    /// SFX volume is appended. The while loop then rechecks index i, which now holds the next
    /// entry, so the pool size stays fixed.
    /// </summary>
    AudioObject FindAvailableSource()
    {
        for (int i = 0; i < audioObjects.Count; i++)
        {
            while (audioObjects[i] == null) // destroyed with an object it was attached to: a new one takes its place
            {
                audioObjects.RemoveAt(i);
                InstantiateAudioObject();
                audioObjects[audioObjects.Count - 1].Volume = sfxVolume / 3f;
            }
            if (!audioObjects[i].IsPlaying)
            {
                return audioObjects[i];
            }
        }

        Debug.LogError("Audio Clip Failed To Play Due To Lack Of Available Sources");
        return null;
    }

    #region Music

    public void PlayNextTrack(bool useDisplaySettings = false)
    {
        // From the menu, Loop still means skip, so it is treated as PlayAll. With Loop, or only
        // one unlocked track, the current track restarts.
        PlaylistSettings settingsToUse = useDisplaySettings ? displayPlaylistSetting : currentPlaylistSetting;
        if ((settingsToUse == PlaylistSettings.Loop) && useDisplaySettings)
	    {
            settingsToUse = PlaylistSettings.PlayAll;
	    }

        // dont change track if there is only one...
        if (settingsToUse != PlaylistSettings.Loop && NumberOfUnlockedTracks() > 1)
        {
            if (settingsToUse == PlaylistSettings.Shuffle)
            {
                currentShuffleTrack++;

                // Wraps to position 0 after the last position; locked tracks are skipped by
                // calling again.
                if (currentShuffleTrack > shuffleTrackList.Length - 1)
                {
                    currentShuffleTrack = 0;
                }

                currentTrackIndex = shuffleTrackList[currentShuffleTrack];
                if (!trackList[currentTrackIndex].trackUnlocked) { PlayNextTrack(useDisplaySettings); return; }
            }
            else // both menu and gameplay run through tracks in consecutive order
            {
                // Steps forward to the next unlocked index with wraparound; e.g. with 4 tracks,
                // current 3 and only 0 and 2 unlocked, it lands on 0.
                int _currentTrackIndex = currentTrackIndex + 1;

                if (_currentTrackIndex == trackList.Count)
                {
                    _currentTrackIndex = 0;
                }

                while (!trackList[_currentTrackIndex].trackUnlocked)
                {
                    _currentTrackIndex++;

                    if (_currentTrackIndex == trackList.Count)
                    {
                        _currentTrackIndex = 0;
                    }
                }
                
                currentTrackIndex = _currentTrackIndex;
            }
        }
        PlayTrack();
    }

    void Update()
    {
        if (currentPlaylistSetting != PlaylistSettings.Loop)
        {
            // musicStopped keeps StopMusic from being undone here; Loop is skipped because the
            // source then loops by itself.
            if (!musicAudioSource.isPlaying && !musicStopped)
            {
                PlayNextTrack();
            }
        }
    }

    public void SwitchTrackType(TrackTypes type)
    {
        if (currentTrackType == type) { return; }

        // Captured before the source is stopped. Leaving Main restarts at 0, while moving between
        // Menu and World keeps the playback position; e.g. World at 42 s continues as Menu at 42
        // s.
        float time = currentTrackType != TrackTypes.Main ? musicAudioSource.time : 0;
        currentTrackType = type;

        switch (type)
        {
            case TrackTypes.Menu:
                currentPlaylistSetting = PlaylistSettings.Loop;
                break;
            case TrackTypes.World:
                currentPlaylistSetting = PlaylistSettings.Loop;
                break;
            case TrackTypes.Main:
                currentPlaylistSetting = displayPlaylistSetting;
                break;
            default:
                break;
        }

        // switching to loop, just revert to the current clip from the new type
        musicAudioSource.loop = currentPlaylistSetting == PlaylistSettings.Loop;

        PlayTrack(time);
    }

    public void PlayTrack(int trackIndex)
    {
        // Selecting the playing index does nothing, so the track does not restart.
        if (currentTrackIndex == trackIndex) { return; }
        currentTrackIndex = trackIndex;
        PlayTrack();
    }

    void PlayTrack(float time = 0)
    {
        musicAudioSource.Stop();
        // Main always starts from 0, while Menu and World start at time. Clearing musicStopped
        // below re-enables auto-advance in Update.
        switch (currentTrackType)
        {
            case TrackTypes.Main:
                musicAudioSource.clip = trackList[currentTrackIndex].trackClip_Main;
                musicAudioSource.time = 0;
                break;
            case TrackTypes.Menu:
                musicAudioSource.clip = trackList[currentTrackIndex].trackClip_Menu;
                musicAudioSource.time = time;
                break;
            case TrackTypes.World:
                musicAudioSource.clip = trackList[currentTrackIndex].trackClip_World;
                musicAudioSource.time = time;
                break;
            default:
                break;
        }

        musicAudioSource.Play();
        musicStopped = false;
    }

    public void CreditsTrack(bool play)
    {
        // Credits play outside the track list; passing false restarts the current track's variant
        // from 0.
        if (!play)
        {
            PlayTrack();
            return;
        }
        musicAudioSource.Stop();
        musicAudioSource.clip = creditsTrack;
        musicAudioSource.Play();  
    }

    public void StopMusic()
    {
        musicAudioSource.Stop();
        musicStopped = true;
    }

    public bool MuteMusic { get { return musicAudioSource.mute; } set { musicAudioSource.mute = value; } }

    /// <summary>
    /// Cycles Loop, Shuffle, PlayAll and back, reshuffling when Shuffle is entered. Only the
    /// display setting changes until the next run load or switch to Main.
    /// </summary>
    public void ToggleAudioSetting()
    {
        switch (displayPlaylistSetting)
        {
            case PlaylistSettings.Loop:
                displayPlaylistSetting = PlaylistSettings.Shuffle;
                ShuffleTrackList();
                break;
            case PlaylistSettings.Shuffle:
                displayPlaylistSetting = PlaylistSettings.PlayAll;
                break;
            case PlaylistSettings.PlayAll:
                displayPlaylistSetting = PlaylistSettings.Loop;
                break;
        }
    }

    public void SetAudioSetting(PlaylistSettings _playlistSetting)
    {
        displayPlaylistSetting = _playlistSetting;
    }

    void OnRunLoaded()
    {
        SwitchTrackType(TrackTypes.Main);
        // Set again after SwitchTrackType, which returns early when the type is already Main.
        currentPlaylistSetting = displayPlaylistSetting;
        musicStopped = false;
    }

    /// <summary>
    /// A struct, so list entries are copied out, changed and written back, as in OnGameLoad.
    /// </summary>
    [System.Serializable]
    public struct Track
    {
        public AudioClip trackClip_Main;
        public AudioClip trackClip_Menu;
        public AudioClip trackClip_World;
        public Vector2 trackUnlockedAt;
        public bool trackUnlocked;
    }

    public string CurrentTrackName()
    {
        // Index 0 gives "01 name" and index 9 gives "10 name".
        return (currentTrackIndex < 9 ? "0" : string.Empty) + (currentTrackIndex + 1) + " " + trackList[currentTrackIndex].trackClip_Main.name;
    }

    #endregion

    /// <summary>
    /// AudioObjects reparent here when detached.
    /// </summary>
    public static Transform AudioTransform { get { return audioManager.transform; } }




    // ## ACHIEVEMENTS TOOLS ##
    public bool UnlockNewTracks()
    {
        // Same stage scan as OnGameLoad, but only newly met tracks count. Each one becomes current
        // and starts playing, so the last one unlocked is heard. Returns true if any track was
        // unlocked.
        bool tracksUnlocked = false;

        int numberCompleted = 0;
        int stageUnlockedIn = 0;
        for (int i = 0; i < trackList.Count; i++)
        {
            if (trackList[i].trackUnlockedAt.x != stageUnlockedIn)
            {
                numberCompleted = Statistics.instance.GetCompletedRunCountInStage((int)trackList[i].trackUnlockedAt.x);
                stageUnlockedIn = (int)trackList[i].trackUnlockedAt.x;
            }
            if (trackList[i].trackUnlockedAt.y <= numberCompleted)
            {
                if (!trackList[i].trackUnlocked)
                {
                    Track _track = trackList[i];
                    _track.trackUnlocked = true;
                    trackList[i] = _track;
                    tracksUnlocked = true;

                    currentTrackIndex = i;
                    PlayTrack();
                }
            }
        }
        return tracksUnlocked;
    }

    public int NumberOfUnlockedTracks()
    {
        int tracksUnlocked = 0;
        for (int i = 0; i < trackList.Count; i++)
        {
            if (trackList[i].trackUnlocked)
            {
                tracksUnlocked++;
            }
        }
        return tracksUnlocked;
    }

    public void UnlockAllTracks()
    {
        // Unlocks every track without changing or restarting the current one.
        for (int i = 0; i < trackList.Count; i++)
        {
            Track _track = trackList[i];
            _track.trackUnlocked = true;
            trackList[i] = _track;
        }
    }
}
