/*
 * Groups every child SpriteRenderer, including inactive ones, by a part number read from its
 * object name, so each numbered part of the stage can be shown, hidden or flashed as a whole. Init
 * must run first, because the other methods read the dictionary it builds. HidePart and
 * HideAllParts skip numbers listed in m_PermanentParts, while ShowPart and FlashPart do not check
 * that list. Numbers with no renderers are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI.Views
{
    public class StageView : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("Parts that match these numbers cannot be hidden.")]
        List<int> m_PermanentParts;

        Dictionary<int, List<SpriteRenderer>> m_PartDictionary;

        public void Init()
        {
            m_PartDictionary = new Dictionary<int, List<SpriteRenderer>>();
            List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>();
            // Inactive children are included so that parts hidden at load can still be shown
            // later.
            this.gameObject.GetComponentsInChildren(true, spriteRenderers);//get all sprite renderers including inactive
            foreach(SpriteRenderer spriteRenderer in spriteRenderers)
            {
                // Names are expected to begin with a two-digit number, so "03_Tree" goes to part
                // 3. A shorter name makes Substring throw, and a non-numeric prefix makes
                // int.Parse throw, which ends Init.
                int index = int.Parse(spriteRenderer.name.Substring(0,2));

                if(!m_PartDictionary.ContainsKey(index))
                {
                    List<SpriteRenderer> spriteList = new List<SpriteRenderer>();
                    spriteList.Add(spriteRenderer);
                    m_PartDictionary[index] = spriteList;
                }

                else
                {
                    m_PartDictionary[index].Add(spriteRenderer);
                }
            }
        }

        public void ShowPart(int index)
        {
            List<SpriteRenderer> spriteList;
            if(m_PartDictionary.TryGetValue(index, out spriteList))
            {
                spriteList.ForEach(x => x.gameObject.SetActive(true));
            }
        }

        public void HidePart(int index)
        {
            if(m_PermanentParts.Contains(index))
            {
                return;
            }

            List<SpriteRenderer> spriteList;
            if (m_PartDictionary.TryGetValue(index, out spriteList))
            {
                spriteList.ForEach(x => x.gameObject.SetActive(false));
            }
        }

        public void FlashPart(int index)
        {
            List<SpriteRenderer> spriteList;

            if (m_PartDictionary.TryGetValue(index, out spriteList))
            {
                TintFlash flasher = null;

                for (int i = 0; i < spriteList.Count; ++i)
                {
                    // Only renderers that carry a TintFlash flash; the others in the part are
                    // skipped.
                    flasher = spriteList[i].GetComponent<TintFlash>();
                    if (flasher != null)
                    {
                        flasher.ResetFlash();
                    }
                }
            }
        }

        public void HideAllParts()
        {
            foreach(KeyValuePair<int, List<SpriteRenderer>> pair in m_PartDictionary)
            {
                // Every part not listed as permanent is hidden.
                if(!m_PermanentParts.Contains(pair.Key))
                {
                    pair.Value.ForEach(x => x.gameObject.SetActive(false));
                }
            }
        }
    }
}
