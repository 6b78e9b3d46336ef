/*
 * Measures frame rate and frame time, and draws them as one text label. Update feeds two ring
 * buffers. The first holds one frame time per frame in 256 slots. The second holds one FPS sample
 * per quarter-second window in 64 slots. Each buffer has a running sum and a low and high. Update
 * also keeps the last five frames slower than 100 ms as a peaks list. OnGUI only formats these
 * values, and Start must run first to allocate the buffers.
 */
using UnityEngine;

namespace ObdeNix
{
    /// <summary>
    /// Provides simple FPS monitoring of the game.
    /// </summary>
    [AddComponentMenu("ObdeNix/FPS Display")]
    public class FpsDisplay : MonoBehaviour
    {
        public GUIStyle textStyle;

        /// <summary>
        /// Counts the frames seen inside the current window. The frame that closes the window is
        /// added separately in the FPS formula.
        /// </summary>
        int m_FrameCount;
        float m_LastFPS;
        // For averaged
        float m_AveragedFPS;
        int m_AveragedIndex;
        /// <summary>
        /// Ring of per-window FPS samples. m_AveragedFPS holds the running sum of its slots.
        /// </summary>
        float[] m_AveragingBuffer;
        float m_LowFPS;
        float m_HighFPS;

        #region Debug lag/slow
        int m_AveragedTimeIndex;
        float[] m_AveragingTimeBuffer;
        float m_LastTime;
        float m_LowTime;
        float m_HighTime;
        float m_AveragedTime;

        string m_PeaksString;
        /// <summary>
        /// Holds the five most recent frame times above 0.1 s, oldest first. Slots stay zero until
        /// they are filled.
        /// </summary>
        float[] m_Peaks;
        #endregion // Debug lag/slow


        float m_WindowStartTime;

        void Start()
        {
            m_AveragingBuffer = new float[64];
            m_AveragingTimeBuffer = new float[256];
            m_LastTime = m_WindowStartTime = Time.timeSinceLevelLoad;
            m_PeaksString = "";
            m_Peaks = new float[5];
        }

        void Update()
        {
            float currentTime = Time.timeSinceLevelLoad;
            float frameTime = currentTime - m_LastTime;

            // Updates the running sum by adding the new frame time and removing the sample it will
            // overwrite. For example, a sum of 1.600 with an old slot of 0.016 and a new time of
            // 0.020 becomes 1.604.
            m_AveragedTime += frameTime - m_AveragingTimeBuffer[m_AveragedTimeIndex];
            // Test before overwriting: only when the outgoing sample equals the current low or
            // high can the range shrink, so a full rescan is done only then; otherwise the new
            // sample can only widen it.
            bool mightNeedRecalcTime = (m_LowTime == m_AveragingTimeBuffer[m_AveragedTimeIndex] ||
                                        m_HighTime == m_AveragingTimeBuffer[m_AveragedTimeIndex]);
            m_AveragingTimeBuffer[m_AveragedTimeIndex] = frameTime;
            if (++m_AveragedTimeIndex >= m_AveragingTimeBuffer.Length)
            {
                m_AveragedTimeIndex = 0;
            }
            if (mightNeedRecalcTime)
            {
                // Recalc
                m_LowTime = m_HighTime = m_AveragingTimeBuffer[0];
                // The rescan walks all 256 slots. Unfilled slots are zero, so the low stays zero
                // until the ring has wrapped once.
                for (int i = 1; i < m_AveragingTimeBuffer.Length; i++)
                {
                    m_LowTime = Mathf.Min(m_AveragingTimeBuffer[i], m_LowTime);
                    m_HighTime = Mathf.Max(m_AveragingTimeBuffer[i], m_HighTime);
                }
            }
            else
            {
                m_LowTime = Mathf.Min(frameTime, m_LowTime);
                m_HighTime = Mathf.Max(frameTime, m_HighTime);
            }

            // Rebuilds the peaks text on each frame slower than 0.1 s, and once each time the
            // 256-slot ring wraps.
            if (frameTime > 0.1 || m_AveragedTimeIndex == 0)
            {
                m_PeaksString = "";
                // Shift
                if (frameTime > 0.1)
                {
                    // Shifts the peaks left, dropping the oldest, so the newest lands in the last
                    // slot.
                    for (int i = 1; i < m_Peaks.Length; i++)
                    {
                        m_Peaks[i - 1] = m_Peaks[i];
                    }
                    m_Peaks[m_Peaks.Length - 1] = frameTime;
                }
                for (int i = 0; i < m_Peaks.Length; i++)
                {
                    m_PeaksString += "\n" + (int)(m_Peaks[i] * 1000.0f) + "ms";
                }
            }

            // Frames inside the 0.25 s window are only counted.
            if (currentTime - m_WindowStartTime <= 0.25)
            {
                m_FrameCount++;
            }
            else
            {
                // Closes the window on this frame, counting it as one more frame. For example, 14
                // counted frames with 0.26 s elapsed give 15 / 0.26 ≈ 57.7 fps.
                m_LastFPS = (m_FrameCount + 1) / (currentTime - m_WindowStartTime);
                m_AveragedFPS += m_LastFPS - m_AveragingBuffer[m_AveragedIndex];
                m_AveragingBuffer[m_AveragedIndex] = m_LastFPS;
                if (++m_AveragedIndex >= m_AveragingBuffer.Length)
                {
                    m_AveragedIndex = 0;
                }
                // Low and high
                m_LowFPS = m_HighFPS = m_AveragingBuffer[0];
                // The FPS range is rescanned in full whenever a window closes. Zero slots keep the
                // low at zero until all 64 are filled.
                for (int i = 1; i < m_AveragingBuffer.Length; i++)
                {
                    m_LowFPS = Mathf.Min(m_AveragingBuffer[i], m_LowFPS);
                    m_HighFPS = Mathf.Max(m_AveragingBuffer[i], m_HighFPS);
                }

                m_WindowStartTime = Time.timeSinceLevelLoad;
                m_FrameCount = 0;
            }

            // Stored last, so the next frame's delta is measured from this frame's time.
            m_LastTime = currentTime;
        }

        void OnGUI()
        {
            // The average is shown only once the low is above zero, that is once all 64 slots are
            // filled; before that the 64-slot divisor would make it read low.
            string text = m_LastFPS.ToString("#.00") + "fps " +
                          (m_LowFPS > 0.0f ? (m_AveragedFPS / m_AveragingBuffer.Length).ToString("#.00") + "avg " : "") +
                          "(" + m_LowFPS.ToString("#.00") + "-" + m_HighFPS.ToString("#.00") + "),"
                          + (int)((m_AveragedTime / m_AveragingTimeBuffer.Length) * 1000.0f) + "ms avg (" +
                          (int)(m_LowTime * 1000.0f) + "ms - " + (int)(m_HighTime * 1000.0f) + "ms)";
            // Each peak is already prefixed with a newline, so the peaks appear one per line below
            // the summary.
            text += m_PeaksString;
            GUI.Label(new Rect(0, 0, 30, 30), text, textStyle);
        }
    }
}
