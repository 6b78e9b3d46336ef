// Stand-in for the Unity engine: Animator and AudioSource record what they were told (an Animator's states do what
// the host names of them); AudioSettings' clock.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int m_Hash;
        internal string m_Tag;

        public int shortNameHash { get { return m_Hash; } }

        public bool IsTag(string tag)
        {
            return m_Tag == tag;
        }
    }

    /// <summary>No animation runs: the parameters, triggers and last state played are kept for readers. A state the host
    /// names shows or hides objects below the animator and sends its clip's events as it plays.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
        readonly HashSet<string> m_Triggers = new HashSet<string>();
        readonly Dictionary<int, string> m_States = new Dictionary<int, string>();

        /// <summary>State name -> tag, for AnimatorStateInfo.IsTag (the controller asset's tags; the host may fill it).</summary>
        public Dictionary<string, string> stateTags { get; } = new Dictionary<string, string>();

        /// <summary>Trigger -> the state it leads to (the controller asset's transitions; the host may fill it).</summary>
        public Dictionary<string, string> triggerStates { get; } = new Dictionary<string, string>();

        /// <summary>"Parameter=value" -> the state an integer parameter's value leads to (the controller's transitions; the host may fill it).</summary>
        public Dictionary<string, string> parameterStates { get; } = new Dictionary<string, string>();

        /// <summary>State name -> the objects below the animator, by path, that its clip shows (true) or hides (false) (the host may fill it).</summary>
        public Dictionary<string, Dictionary<string, bool>> stateObjects { get; } = new Dictionary<string, Dictionary<string, bool>>();

        /// <summary>State name -> its clip's events: the seconds into the clip, the message sent to the animator's object and
        /// its argument (the clip's animation events; the host may fill it).</summary>
        public Dictionary<string, List<(float time, string message, object argument)>> stateEvents { get; } = new Dictionary<string, List<(float, string, object)>>();

        float m_StateTime;

        public string lastState
        {
            get { return m_States.TryGetValue(0, out string s) ? s : null; }
        }

        public bool IsTriggerSet(string name)
        {
            return m_Triggers.Contains(name);
        }

        /// <summary>CRC-32 of the name, as the engine hashes state and parameter names.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return (int)~crc;
        }

        /// <summary>Back to the default state with no trigger set.</summary>
        public void Rebind()
        {
            m_States.Clear();
            m_Triggers.Clear();
            m_StateTime = 0;
        }

        public void SetTrigger(string name)
        {
            m_Triggers.Add(name);
            if (triggerStates.TryGetValue(name, out string state))
            {
                Play(state);
            }
        }
        public void ResetTrigger(string name) { m_Triggers.Remove(name); }
        public void SetBool(string name, bool value) { m_Parameters[name] = value; }
        public void SetInteger(string name, int value)
        {
            m_Parameters[name] = value;
            if (parameterStates.TryGetValue(name + "=" + value, out string state) && state != lastState)
            {
                Play(state);
            }
        }

        public void Play(string stateName)
        {
            Play(stateName, 0, 0);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_States[layer < 0 ? 0 : layer] = stateName;
            if (layer > 0)
            {
                return;
            }
            m_StateTime = 0;
            if (stateObjects.TryGetValue(stateName, out Dictionary<string, bool> objects))
            {
                foreach (KeyValuePair<string, bool> shown in objects)
                {
                    transform.Find(shown.Key).gameObject.SetActive(shown.Value);
                }
            }
        }

        /// <summary>A frame of the current state's clip: the events it passes are sent, until one changes the state.</summary>
        internal void Tick(float deltaTime)
        {
            string state = lastState;
            float from = m_StateTime;
            m_StateTime += deltaTime;
            if (state == null || !stateEvents.TryGetValue(state, out var events))
            {
                return;
            }
            foreach (var e in events)
            {
                if (e.time >= from && e.time < m_StateTime && lastState == state && isActiveAndEnabled)
                {
                    gameObject.SendMessage(e.message, e.argument);
                }
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string state = m_States.TryGetValue(layerIndex, out string s) ? s : "";
            return new AnimatorStateInfo
            {
                m_Hash = StringToHash(state),
                m_Tag = stateTags.TryGetValue(state, out string tag) ? tag : ""
            };
        }
    }

    public static class AudioSettings
    {
        /// <summary>The audio clock runs with the stand-in's unscaled clock.</summary>
        public static double dspTime
        {
            get { return Time.s_UnscaledTime; }
        }
    }

    /// <summary>Plays nothing: the clip, settings and play/stop times are kept; time follows the clock.</summary>
    public sealed class AudioSource : Behaviour
    {
        double m_PlayStart = -1;
        double m_ScheduledEnd = double.MaxValue;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }

        double Elapsed
        {
            get { return (Math.Min(AudioSettings.dspTime, m_ScheduledEnd) - m_PlayStart) * pitch; }
        }

        public float time
        {
            get
            {
                if (m_PlayStart < 0 || clip == null || clip.length <= 0 || AudioSettings.dspTime < m_PlayStart)
                {
                    return 0;
                }
                double t = Elapsed;
                return (float)(loop ? t % clip.length : Math.Min(t, clip.length));
            }
            set { m_PlayStart = AudioSettings.dspTime - value / pitch; }
        }

        public int timeSamples
        {
            get { return clip == null ? 0 : (int)(time * clip.frequency); }
            set { time = clip == null ? 0 : value / (float)clip.frequency; }
        }

        public void Play()
        {
            PlayScheduled(AudioSettings.dspTime);
        }

        public void PlayScheduled(double time)
        {
            m_PlayStart = time;
            m_ScheduledEnd = double.MaxValue;
        }

        public void SetScheduledEndTime(double time)
        {
            m_ScheduledEnd = time;
        }

        public void Stop()
        {
            m_PlayStart = -1;
        }
    }
}
