/*
 * Destroys every object in its list when this component is destroyed, in edit mode as well as play
 * mode, and then empties the list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ObdeNix
{
    /// <summary>
    /// Helper component to clean up objects when a component is destroyed.
    /// </summary>
    [ExecuteInEditMode]
    public class AutoCleanup : MonoBehaviour
    {
        [HideInInspector]
        public List<Object> objects = new List<Object>();

        public void OnDestroy()
        {
            int count = objects.Count;
            // Destroy cannot be used outside play mode, so the editor branch uses DestroyImmediate
            // instead.
            if (Application.isPlaying)
            {
                for (int i = 0; i < count; i++)
                {
                    Destroy(objects[i]);
                }
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    DestroyImmediate(objects[i]);
                }
            }
            objects.Clear();
        }
    }
}
