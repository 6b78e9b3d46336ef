/*
 * Plays a looping guitar song track, one band loop chosen by intensity, and pitched one-shot
 * sidekick notes, all timed on the DSP clock. OnEnable creates the sources, checks that every band
 * clip has the song's exact sample count, and starts loading audio data. Update runs the startup
 * step until that data is loaded, then schedules the guitar and the first band loop at the same
 * DSP time. After that, LateUpdate switches band loops when the intensity changes, alternating
 * between two sources, and reapplies volumes. Strum and SidekickStrum are the external triggers:
 * one pushes the guitar volume up, the other plays a sidekick note pitched from the song's current
 * tag.
 */
using System;
using System.Collections.Generic;
using Data;
using UnityEngine;

public class AudioView : MonoBehaviour
{
    /// <summary>
    /// Two sources let the next band loop be scheduled on one while the other keeps playing up to
    /// the switch time.
    /// </summary>
    private const int k_MusicSrcCount = 2;
    private const float noteDifference = 1.05946f;  //Ratio to go up one semitone (twelfth root of 2)

    public AudioClip[]  musicClips;
    public AudioClip[]  sidekickClips;

    /// <summary>
    /// The four pitch bounds are semitone offsets below and above the current tag's pitchChange,
    /// from which SidekickStrum draws.
    /// </summary>
    public int          pitchMinInstrument;
    public int          pitchMaxInstrument;
    public int          pitchMinVocal;
    public int          pitchMaxVocal;

    [Tooltip("If an intensity callback is not provided, this intensity will be used.")]
    public int          debugIntensity;
    [Tooltip("The time the audio system is given to configurate and warmup before audio starts.")]
    public double       warmUpTime;
    [Tooltip("How quickly the speed of guitar volume fades after a strum.")]
    public float        guitarGravity;
    [Tooltip("The rate of volume increase applied when the guitar is strummed.")]
    public float        guitarLaunchVelocity;
    [Tooltip("Controls the volume of the band memebers tracks.")]
    [Range(0f, 1f)]
    public float        bandVolume;
    [Tooltip("Controls the volume of the sidekick notes.")]
    [Range(0f, 1f)]
    public float        sidekickVolume;
    [Tooltip("Controls the max volume of the main character's guitar.")]
    [Range(0f, 1f)]
    public float        guitarVolume;

    /// <summary>
    /// Returns the band intensity index; GetIntensity caps it at the last clip, and a negative
    /// value silences the band.
    /// </summary>
    public delegate int NextLoopIndexCallback();
    public NextLoopIndexCallback onNextLoopIndex;

    private AudioSource m_GuitarSource;
    private AudioSource[] m_SidekickSource;
    private AudioSource[] m_MusicSources;
    /// <summary>
    /// Loop length in seconds (samples / frequency), used to wrap elapsed DSP time into a position
    /// within the loop.
    /// </summary>
    private double m_LoopTime;
    /// <summary>
    /// DSP time at which the guitar and the first band loop were scheduled; every later switch
    /// offset is measured from it.
    /// </summary>
    private double m_LoopStartTime;
    private int    m_LastIntensity;
    /// <summary>
    /// Which entry of m_MusicSources holds the current band clip; it alternates between 0 and 1.
    /// </summary>
    private int    m_CurrentMsrcIndex;
    /// <summary>
    /// Guitar level from 0 to 1, and its rate of change per second; UpdateMusicVolume integrates
    /// them.
    /// </summary>
    private float  m_GuitarVolume;
    private float  m_GuitarVelocity;
    private float  m_SidekickVolume;

    /// <summary>
    /// True from OnEnable until UpdateStartup schedules playback; while true, LateUpdate does
    /// nothing.
    /// </summary>
    private bool   m_StartupActive;

    private AudioClip m_CurrentBandClip;

    /// <summary>
    /// Must hold an entry at currentSong; that entry's song clip and tags drive all playback.
    /// </summary>
    public List<SongData> m_SongData = new List<SongData>();
    public int currentSong;

    public int sidekickId;
    /// <summary>
    /// Position in the current song's tags; SidekickStrum only moves it forward, and Update resets
    /// it to 0 near the end of the song.
    /// </summary>
    private int m_TagIndex;
    private int pitchChange;
    private float pitch;

    /// <summary>
    /// The velocity set here rises and then falls under guitarGravity. With launch 1 and gravity
    /// -1, the volume climbs to about 0.5 after one second and returns to 0 at about two seconds.
    /// </summary>
    public void Strum()
    {
        m_GuitarVelocity = guitarLaunchVelocity;
    }

    public void SidekickStrum(int sidekick)
    {
        sidekickId = sidekick;

        // Advances to the first tag whose time is still ahead, or to the end of the list, so
        // tags[m_TagIndex - 1] is the last tag already reached; before the first tag, the first is used.
        while (m_TagIndex < m_SongData[currentSong].tags.Length && m_GuitarSource.time > m_SongData[currentSong].tags[m_TagIndex].seconds)
        {
            m_TagIndex++;
        }       

        // If the sidekick is a vocal do the following.
        if (sidekickId == 1 || sidekickId == 2 || sidekickId == 4 || sidekickId == 8) 
        {
            // Integer Random.Range excludes its upper bound. With tag pitchChange 2, pitchMinVocal
            // 3 and pitchMaxVocal 4 it returns -1 to 5, and Abs folds -1 to 1, giving 0 to 5
            // semitones. 12 semitones gives a pitch of about 2.0. The tags array must not be
            // empty.
            pitchChange = Mathf.Abs(UnityEngine.Random.Range(m_SongData[currentSong].tags[Mathf.Max(m_TagIndex - 1, 0)].pitchChange - pitchMinVocal, m_SongData[currentSong].tags[Mathf.Max(m_TagIndex - 1, 0)].pitchChange + pitchMaxVocal));
            pitch = Mathf.Pow(noteDifference, pitchChange);
        }

        else 
        {
            // Non-vocal sidekicks are pitched the same way but with the instrument bounds.
            pitchChange = Mathf.Abs(UnityEngine.Random.Range(m_SongData[currentSong].tags[Mathf.Max(m_TagIndex - 1, 0)].pitchChange - pitchMinInstrument, m_SongData[currentSong].tags[Mathf.Max(m_TagIndex - 1, 0)].pitchChange + pitchMaxInstrument));
            pitch = Mathf.Pow(noteDifference, pitchChange);
        }

        // sidekickId must be below sidekickClips.Length. Play restarts the note if it is already
        // sounding.
        m_SidekickSource[sidekickId].pitch = pitch;
        m_SidekickSource[sidekickId].Play();
    }

    /// <summary>
    /// Unity calls this when the component is added or reset in the editor. The negative gravity is
    /// what makes a strum fade back out.
    /// </summary>
    protected void Reset()
    {
        debugIntensity      = -1;
        warmUpTime          = 1.0;
        guitarLaunchVelocity= 1.0f;
        guitarGravity       = -1.0f;
        bandVolume          = 1.0f;
        guitarVolume        = 1.0f;
        sidekickVolume      = 1.0f;
    }

    protected void OnEnable()
    {
        m_MusicSources = new AudioSource[k_MusicSrcCount];
        for(var i = 0; i < m_MusicSources.Length; i++) 
        {
            m_MusicSources[i] = CreateAudioSource(true);
        }

        m_GuitarSource = CreateAudioSource(true);
        // The guitar stays silent until a strum raises the volume.
        m_GuitarSource.volume = 0f;

        m_SidekickSource = new AudioSource[sidekickClips.Length];
        for (var i = 0; i < sidekickClips.Length; i++)
        {
            m_SidekickSource[i] = CreateAudioSource(false);
            m_SidekickSource[i].clip = sidekickClips[i];
            sidekickClips[i].LoadAudioData();
        }

        // An index beyond the list's end throws from the indexer itself; this check only catches a
        // null entry.
        if(m_SongData[currentSong] == null)
        {
            throw new Exception("Missing song data in list");
        }

        var samples = m_SongData[currentSong].song.samples;
        var frequency = m_SongData[currentSong].song.frequency;

        for(var i = 0; i < musicClips.Length; i++)
        {
            if(musicClips[i] == null)
            {
                throw new Exception("Music clip index " + i + " is empty.");
            }
            if(musicClips[i].samples != samples)
            {
                throw new Exception("Music clip index " + i + " does not match the guitar clip in exact length.");
            }
        }

        // For example, 441000 samples at 44100 Hz gives a 10-second loop.
        m_LoopTime = (double)samples / frequency;

        // Loading finishes asynchronously; UpdateStartup waits for loadState to reach Loaded.
        m_SongData[currentSong].song.LoadAudioData();

        var intensity = GetIntensity();
        m_LastIntensity = intensity;
        // GetIntensity only caps the index from above, so a negative result leaves no band clip.
        m_CurrentBandClip = (intensity >= 0 && intensity < musicClips.Length) ? musicClips[intensity] : null;
        if(m_CurrentBandClip != null)
        {
            m_CurrentBandClip.LoadAudioData();
        }
        m_StartupActive = true;
    }

    /// <summary>
    /// With onNextLoopIndex unset, debugIntensity is used. With an empty musicClips the result is
    /// at most -1.
    /// </summary>
    private int GetIntensity()
    {
        return Mathf.Min((onNextLoopIndex != null) ? onNextLoopIndex() : debugIntensity, musicClips.Length - 1);
    }

    /// <summary>
    /// Destroys the components OnEnable added, so the next OnEnable builds a fresh set.
    /// </summary>
    protected void OnDisable()
    {
        for(var i = 0; i < m_MusicSources.Length; i++) 
        {
            Destroy(m_MusicSources[i]);
        }
        m_MusicSources = null;

        Destroy(m_GuitarSource);
        m_GuitarSource = null;

        for(var i = 0; i < sidekickClips.Length; i++)
        {
            Destroy(m_SidekickSource[i]);
        }
        m_SidekickSource = null;
    }

    public void Update()
    {
        if (m_StartupActive)
        {
            UpdateStartup();
        }

        // During the last second of the song, every frame rewinds the tag index and sets the
        // sidekick pitch from the first tag, ready for the next pass of the loop.
        if (m_GuitarSource.time + 1 > m_SongData[currentSong].song.length)
        {
            m_TagIndex = 0;
            m_SidekickSource[sidekickId].pitch = Mathf.Pow(noteDifference, m_SongData[currentSong].tags[m_TagIndex].pitchChange);
        }
    }

    /// <summary>
    /// The intensity switch runs before the volume update, so a source scheduled this frame gets
    /// its volume in the same frame.
    /// </summary>
    public void LateUpdate()
    {
        if (!m_StartupActive)
        {
            UpdateMusicIntensity();
            UpdateMusicVolume();
        }
    }

    private void UpdateStartup()
    {
        // Waits each frame until the song and any band clip are loaded. It then starts both at
        // dspTime + warmUpTime so they begin on the same sample.
        var guitarLoaded = m_SongData[currentSong].song.loadState == AudioDataLoadState.Loaded;
        if(guitarLoaded &&
           (m_CurrentBandClip == null || m_CurrentBandClip.loadState == AudioDataLoadState.Loaded))
        {
            m_LoopStartTime = AudioSettings.dspTime + warmUpTime;
            m_GuitarSource.clip = m_SongData[currentSong].song;
            m_GuitarSource.PlayScheduled(m_LoopStartTime);
            m_CurrentMsrcIndex = 0;
            if(m_CurrentBandClip != null)
            {
                var source = m_MusicSources[m_CurrentMsrcIndex];
                source.clip = m_CurrentBandClip;
                source.PlayScheduled(m_LoopStartTime);
            }
            m_GuitarVolume = 0.0f;
            m_GuitarVelocity = 0.0f;
            m_StartupActive = false;
        }
    }

    /// <summary>
    /// The Unloaded and Loading cases leave m_LastIntensity unchanged, so later frames retry until
    /// the clip is Loaded.
    /// </summary>
    private void UpdateMusicIntensity()
    {
        var intensity = GetIntensity();
        if(m_LastIntensity != intensity)
        {
            if (intensity > -1)
            {
                m_CurrentBandClip = musicClips[intensity];
                switch(m_CurrentBandClip.loadState)
                {
                    case AudioDataLoadState.Unloaded:
                    m_CurrentBandClip.LoadAudioData();
                    break;

                    case AudioDataLoadState.Loaded:
                    var currentSource     = m_MusicSources[m_CurrentMsrcIndex];
                    m_CurrentMsrcIndex    = (m_CurrentMsrcIndex + 1) % m_MusicSources.Length;
                    var newSource         = m_MusicSources[m_CurrentMsrcIndex];

                    var dspTime           = AudioSettings.dspTime;
                    var dspScheduledTime  = dspTime + warmUpTime;
                    // Example: loop 10 s, loop start 100, dspTime 123.5 and warm-up 1 give 24.5 %
                    // 10 = 4.5 s, which is 198450 samples at 44100 Hz. The new clip therefore
                    // enters at the loop position the guitar will have reached.
                    var loopOffset        = (dspScheduledTime - m_LoopStartTime) % m_LoopTime;
                    var timeSamples       = (int) (loopOffset * m_CurrentBandClip.frequency);
                    var oldClip           = newSource.clip;

                    newSource.Stop();
                    newSource.clip        = m_CurrentBandClip;
                    newSource.timeSamples = timeSamples;
                    newSource.PlayScheduled(dspScheduledTime);
                    // The old source stops exactly when the new one starts, so the switch is a
                    // hard cut with no gap.
                    currentSource.SetScheduledEndTime(dspScheduledTime);

                    m_LastIntensity       = intensity;

                    // Frees the data of the clip this reused source last held, unless it is the
                    // clip now playing.
                    if(oldClip != null && oldClip != m_CurrentBandClip)
                    {
                        oldClip.UnloadAudioData();
                    }
                    break;

                    case AudioDataLoadState.Loading:
                    return;

                    default:
                    throw new Exception("Unknown audio loading state for AudioView.");
                }
            }
            else
            {
                // A negative intensity stops the current band loop; a later non-negative value
                // schedules a new one.
                m_MusicSources[m_CurrentMsrcIndex].Stop();

                m_CurrentBandClip = null;
                m_LastIntensity = intensity;
            }
        }
    }

    /// <summary>
    /// Band and sidekick volumes are reapplied every frame, so inspector changes take effect while
    /// playing.
    /// </summary>
    private void UpdateMusicVolume()
    {
        // Fade out gutiar volume.
        m_GuitarVelocity   += Time.deltaTime * guitarGravity;
        m_GuitarVolume     = Mathf.Clamp01(m_GuitarVolume + Time.deltaTime * m_GuitarVelocity);
        m_GuitarSource.volume = Mathf.Min(m_GuitarVolume, 1.0f) * guitarVolume;

        for(var i = 0; i < m_MusicSources.Length; i++)
        {
            m_MusicSources[i].volume = bandVolume;
        }

        for(var i= 0; i < sidekickClips.Length; i++)
        {
            m_SidekickSource[i].volume = sidekickVolume;
        }
    }

    private AudioSource CreateAudioSource(bool shouldLoop)
    {
        AudioSource source      = gameObject.AddComponent<AudioSource>();
        // HideAndDontSave keeps these runtime sources out of the inspector and out of saved
        // scenes.
        source.hideFlags        = HideFlags.HideAndDontSave;
        source.playOnAwake      = false;
        source.bypassEffects    = true;
        source.bypassListenerEffects = true;
        source.bypassReverbZones = true;
        source.loop             = shouldLoop;
        return source;
    }
}
