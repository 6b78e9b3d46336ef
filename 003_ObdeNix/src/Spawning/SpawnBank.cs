using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ObdeNix.Spawning
{
    /// <summary>
    /// Manages a group(s) of possible prefabs to spawn things from.
    /// 
    /// Add this component to an object in the scene and add in entries to the table
    /// to define objects to spawn.  <see cref="SpawnerBase"/> is used to actually perform
    /// a single spawn of a given object - the spawner can target an object or a group.
    /// </summary>
    [AddComponentMenu("ObdeNix/Spawn Bank")]
    public class SpawnBank : MonoBehaviour
    {
        /// <summary>
        /// Define which object(s) are in the bank/group to spawn.
        /// </summary>
        [Serializable]
        public class SpawnBankData
        {
            /// <summary>
            /// Key serves targeted spawning and GroupID random spawning; -1 leaves the entry out of
            /// every non-negative group.
            /// </summary>
            public GameObject Prefab;
            public string Key = "";
            public int GroupID = -1;
        }

        /// <summary>
        /// The collection of objects for spawning. Specify an optional
        /// GroupID for random spawning or a Key for targeted spawning.
        /// </summary>
        public List<SpawnBankData> m_SpawnTable = new List<SpawnBankData>();

        /// <summary>
        /// Request to spawn and return a random object in the group specified
        /// (a negative group picks from all entries).
        /// </summary>
        public GameObject SpawnRandom(int grp)
        {
            return SpawnRandom(grp, null);
        }

        /// <summary>
        /// Request to spawn and return a random object in the group specified
        /// and parent it to the given object.
        /// </summary>
        public GameObject SpawnRandom(int grp, GameObject parentObj)
        {
            return SpawnRandom(grp, parentObj, false);
        }

        /// <summary>
        /// Request to spawn and return a random object in the group specified. Caller
        /// may also choose to parent the spawned object to the given object ref (may be null)
        /// as well as specify if the local position and rotation of the prefab
        /// should be inherited by the spawned instance.
        /// </summary>
        public GameObject SpawnRandom(int grp, GameObject parentObj, bool inheritPrefabTransform)
        {
            if (m_SpawnTable.Count == 0)
            {
                return null;
            }

            // A negative group chooses among all entries, even those with a null prefab, which
            // spawn nothing.
            if (grp < 0)
            {
                // NOTE: UnityEngine.Random.Range(int,int) returns value >= min and value < max
                int idx = UnityEngine.Random.Range(0, m_SpawnTable.Count);
                return DoSpawn(m_SpawnTable.ElementAt(idx).Prefab, parentObj, inheritPrefabTransform);
            }

            // Specific group - gather up the entries that belong to the specified
            // group.
            var spawnTable = m_SpawnTable.Where(s => s.GroupID == grp).ToArray();

            // Does the group have any objects?
            if(spawnTable.Length == 0)
            {
                return null;
            }

            // Randomize selection within the group
            int grpidx = UnityEngine.Random.Range(0, spawnTable.Length);

            // Spawn!
            return DoSpawn(spawnTable[grpidx].Prefab, parentObj, inheritPrefabTransform);
        }

        /// <summary>
        /// Spawn based on the name of the entry.
        /// </summary>
        public GameObject Spawn(string key)
        {
            return Spawn(key, null);
        }

        /// <summary>
        /// Spawn based on the name of the entry and optionally parent the object to
        /// the specified gameobject.
        /// </summary>
        public GameObject Spawn(string key, GameObject parentObj)
        {
            return Spawn(key, parentObj, false);
        }

        /// <summary>
        /// Spawn based on the name of the entry and optionally parent the object to
        /// the specified gameobject.  Caller can specify to inherit the prefab object's
        /// local position and rotation into the spawned object.
        /// </summary>
        public GameObject Spawn(string key, GameObject parentObj, bool inheritPrefabTransform)
        {
            if (m_SpawnTable.Count == 0)
            {
                return null;
            }

            // Get the object
            var prefabData = m_SpawnTable.FirstOrDefault(s => s.Key == key);
            if (prefabData == null)
            {
                return null;
            }
            // An entry that matches but has no prefab is treated like a missing key.
            if (prefabData.Prefab == null)
            {
                return null;
            }

            // Spawn!
            return DoSpawn(prefabData.Prefab, parentObj, inheritPrefabTransform);
        }

        #region Actual spawning

        /// <summary>
        /// Does the actual instantiation and copying of transform data.
        /// </summary>
        private GameObject DoSpawn(GameObject prefabObj, GameObject parentObj, bool inheritPrefabTransform)
        {
            if (prefabObj == null)
            {
                return null;
            }
            // Created at world origin with no parent, then reparented; the local values below are
            // set only after parenting so they apply relative to the parent.
            GameObject newObj = Instantiate(prefabObj);
            if (newObj != null)
            {
                Transform newXform = newObj.transform;
                if (parentObj != null)
                {
                    newXform.parent = parentObj.transform;
                    // The whole spawned hierarchy takes the parent's layer, so culling and physics
                    // layers follow the spawner.
                    SetLayerRecursively(newObj.transform, parentObj.layer);
                }
                if (inheritPrefabTransform)
                {
                    newXform.localPosition = prefabObj.transform.localPosition;
                    newXform.localRotation = prefabObj.transform.localRotation;
                }
                else
                {
                    newXform.localPosition = Vector3.zero;
                    newXform.localRotation = Quaternion.identity;
                }
                // Scale always comes from the prefab, even when position and rotation are reset.
                newXform.localScale = prefabObj.transform.localScale;
            }

            return newObj;
        }

        /// <summary>
        /// Depth-first over every descendant; very deep hierarchies recurse to matching depth.
        /// </summary>
        private static void SetLayerRecursively(Transform t, int layer)
        {
            t.gameObject.layer = layer;
            for (int i = 0; i < t.childCount; i++)
            {
                SetLayerRecursively(t.GetChild(i), layer);
            }
        }
        #endregion // Actual spawning
    }
}
