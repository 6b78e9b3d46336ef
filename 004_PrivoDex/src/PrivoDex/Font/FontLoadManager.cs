/*
 * Shares loaded fonts between the objects that use them. Objects register demand for an asset name
 * and kerning flag, and GetFontInfo loads that font on its first request and returns the same
 * FontInfo afterwards. All state is static: one list of demand/result entries, with loaded entries
 * kept in front of unloaded ones, and a count marking the boundary.
 */
using System;
using System.Collections.Generic;

namespace PrivoDex.Font
{
    public static class FontLoadManager
    {
        /// <summary>
        /// Entries [0, m_numSatisfiedLoads) hold loaded results; the rest are demands that nobody
        /// has requested yet.
        /// </summary>
        static List<LoadResult> m_loadList = new List<LoadResult>();
        static int m_numSatisfiedLoads = 0;

        public static FontInfo GetFontInfo(string fontDescriptorAssetName, bool ignoreKerning = false)
        {
            int index = FindLoadIndex(fontDescriptorAssetName, ignoreKerning);
            if (index == -1)
            {
                // A demand has to be registered first through AddLoadDemand, usually from
                // PrivoDexSpec.OnEnable.
                throw new InvalidOperationException("No LoadDemand exists for the given criteria.");
            }

            if (index >= m_numSatisfiedLoads)
            {
                // The load result this guy was pointing to needs satisfying.
                // We swap the currently demanded load with the first unsatisfied load.
                // Since the list is always kept sorted to have all satisfied loads
                // at the front, this is all we need.
                LoadDemand demand = m_loadList[index].demand;
                // A null result from a missing resource is also stored as satisfied, so later
                // calls return null without trying to load again.
                FontInfo info = Satisfy(demand);

                // Example: with [A loaded, B, C] and a count of 1, requesting C loads it, moves B
                // into C's slot and C into slot 1, giving [A, C, B] with a count of 2.
                m_loadList[index] = m_loadList[m_numSatisfiedLoads];
                index = m_numSatisfiedLoads;
                // LoadResult is an immutable struct and the list indexer returns a copy, so the
                // whole slot is replaced instead of updated in place.
                m_loadList[m_numSatisfiedLoads] = new LoadResult(demand, info);
                ++m_numSatisfiedLoads;
            }

            return m_loadList[index].fontInfo;
        }
        
        public static void AddLoadDemand(object demandingObject, string assetName, bool ignoreKerning)
        {
            LoadDemand demand;
            int foundIndex = FindLoadIndex(assetName, ignoreKerning);
            if (foundIndex >= 0)
            {
                demand = m_loadList[foundIndex].demand;
            }
            else
            {
                demand = new LoadDemand(assetName, ignoreKerning);
                // Appending the unloaded entry at the end keeps every loaded entry in front.
                m_loadList.Add(new LoadResult(demand, null));
            }

            demand.AddDemandingObject(demandingObject);
        }

        public static void ReleaseLoadDemand(object demandingObject, string assetName, bool ignoreKerning)
        {
            int foundIndex = FindLoadIndex(assetName, ignoreKerning);
            if (foundIndex >= 0)
            {
                // Only the demanding object is removed; the entry and any loaded FontInfo stay in
                // the list.
                m_loadList[foundIndex].demand.RemoveDemandingObject(demandingObject);
            }
        }

        #region LoadDemand
        class LoadDemand
        {
            /// <summary>
            /// Holds each demanding object at most once; AddDemandingObject ignores repeats.
            /// </summary>
            List<object> m_demanders;

            public LoadDemand(string assetName, bool ignoreKerning)
            {
                this.assetName = assetName;
                this.ignoreKerning = ignoreKerning;
                m_demanders = new List<object>();
            }

            public string assetName { get; private set; }
            public bool ignoreKerning { get; private set; }

            public void AddDemandingObject(object o)
            {
                if (!m_demanders.Contains(o))
                {
                    m_demanders.Add(o);
                }
            }

            public void RemoveDemandingObject(object o)
            {
                int index = m_demanders.IndexOf(o);
                if (index >= 0)
                {
                    m_demanders[index] = m_demanders[m_demanders.Count - 1];
                    m_demanders.RemoveAt(m_demanders.Count - 1);
                    // Don't maintain ordering for removal
                    // since not important.
                }
            }
        }
        #endregion

        #region LoadResult
        struct LoadResult
        {
            LoadDemand m_demand;
            FontInfo m_fontInfo;

            public LoadResult(LoadDemand demand, FontInfo fontInfo)
            {
                m_demand = demand;
                m_fontInfo = fontInfo;
            }

            public LoadDemand demand { get { return m_demand; } }
            public FontInfo fontInfo { get { return m_fontInfo; } }
        }
        #endregion

        #region Private Methods
        static int FindLoadIndex( string assetName, bool ignoreKerning)
        {
            // Both name and kerning flag must match, so one asset requested with and without
            // kerning gets two separate entries.
            return m_loadList.FindIndex((LoadResult x) => x.demand.ignoreKerning == ignoreKerning && x.demand.assetName == assetName);
        }

        static FontInfo Satisfy(LoadDemand demand)
        {
            return FontLoader.LoadBinary(demand.assetName, demand.ignoreKerning);
        }
        #endregion
    }
}
