/*
 * Picks the background sprite from one of several collections: the current collection index cycles
 * through the list, and within a collection the sprite index is the number of thresholds the given
 * level has reached.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProgressionSetManager : MonoBehaviour 
{

    [System.Serializable]
    public class BackgroundCollection
    {
        public List<Sprite> m_Backgrounds;

        public Sprite GetSprite(int progressionLevel)
        {
            if (progressionLevel >= 0 && progressionLevel < m_Backgrounds.Count)
            {
                return m_Backgrounds[progressionLevel];
            }

            throw new System.IndexOutOfRangeException();
        }
    }
    public List<BackgroundCollection> m_BackgroundCollections;

    private int m_CurrentProgression;
    public SpriteRenderer m_BackgroundRenderer;
    public List<int> m_Thresholds;

    void Start()
    {
    }

    public void NextBackground()
    {
        // Wraps to the first collection after the last one.
        if (++m_CurrentProgression >= m_BackgroundCollections.Count)
        {
            m_CurrentProgression = 0;
        }
        // The collection index itself is passed as the level, so it is what gets compared with the
        // thresholds.
        OnNumRabbidsChanged(m_CurrentProgression);
    }

    public void OnNumRabbidsChanged(int highestLevelRabbid)
    {
        // Each threshold reached moves one background on in the current collection.
        int level = m_Thresholds.FindAll(threshold => highestLevelRabbid >= threshold).Count;
        // E.g. thresholds [5, 10, 20] and level 12 give 2, the third sprite; GetSprite throws if
        // that count is past the collection's last index.
        m_BackgroundRenderer.sprite = m_BackgroundCollections[m_CurrentProgression].GetSprite(level);
    }
}
