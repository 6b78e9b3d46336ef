using System.Linq;
using UnityEngine;

namespace ObdeNix.Spawning
{
    /// <summary>
    /// Implements basic spawning capability based on SpawnerBase.  Options to spawn
    /// a random object from a specified group, randomly chosen from all the objects in the
    /// bank, or a specific object by its key.
    /// </summary>
    [AddComponentMenu("ObdeNix/Basic Spawner")]
    public class Spawner : SpawnerBase
    {
        /// <summary>
        /// By default this will spawn the object based on the spawner key, if
        /// specified.  It will spawn the group if no key was set.
        /// </summary>
        public override bool Spawn()
        {
            // A non-empty key wins over the group; a null key would throw here.
            if (m_SpawnerKey.Length > 0)
            {
                return SpawnByKey(m_SpawnerKey);
            }
            return SpawnByGroup(m_SpawnerGroup);
        }

        public bool m_AutoSpawn = false;

        public string m_SpawnerKey = "";

        /// <summary>
        /// The default -1 spawns randomly from the whole bank.
        /// </summary>
        public int m_SpawnerGroup = -1;

        /// <summary>
        /// Runs once in Start, after every Awake, so a bank set up in Awake is ready.
        /// </summary>
        public void Start()
        {
            if (m_AutoSpawn)
            {
                Spawn();
            }
        }
    }
}
