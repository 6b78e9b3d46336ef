using System.Linq;
using UnityEngine;

namespace ObdeNix.Spawning
{
    /// <summary>
    /// Base spawner - you parent an instance of this component to a gameobject and
    /// it allows you to add objects to spawn at runtime. Your may trigger the spawn
    /// by calling Spawn(), which is defined by the derived spawner class.  All derived
    /// classes will have access to this object's SpawnBank, which defines prefabs
    /// available to spawn.  Derived classes can choose to use the bank for spawning by
    /// group or by key.
    /// 
    /// Derived classes can call SpawnRandom, SpawnByKey, or SpawnByGroup to spawn an object.
    /// Note that the reference to the spawned object can be obtained using the SpawnedObject
    /// property from any derived class.
    /// 
    /// Derived classes only really need to define Spawn().
    /// </summary>
    public abstract class SpawnerBase : MonoBehaviour
    {
        /// <summary>
        /// Gets the spawned object.
        /// </summary>
        public GameObject SpawnedObject
        {
            get { return m_SpawnedObject; }
        }

        /// <summary>
        /// The bank containing a collection of objects to spawn, with optional group and key identifiers.
        /// </summary>
        /// <remarks>
        /// GroupID will represent a randomized collection (e.g. if you have 3 models with this GroupID, 1 will be picked at random)
        /// </remarks>
        /// <remarks>
        /// Key will specify a specific SpawnBankData entry to spawn specifically. You can have duplicates
        /// of the key over time provided the uniqueness of the active spawn table does not conflict.
        /// </remarks>
        public SpawnBank m_SpawnBank;

        /// <summary>
        /// If true, the local position and rotation of the prefab will be taken over by the
        /// spawned object on spawn
        /// </summary>
        public bool m_InheritPrefabTransform = false;

        // The spawned object.
        GameObject m_SpawnedObject;

        /// <summary>
        /// Derived classes override this method - it should
        /// return true on success.
        /// </summary>
        /// <returns><c>true</c>, if successful, <c>false</c> otherwise. Return <c>true</c> even if
        /// something already spawned as this will clear previous spawn anyway.</returns>
        /// <remarks>
        /// Usually implementations would just call one of the SpawnXYZ API below.  However, your
        /// derived classes can do whatever they want as long as each call to Spawn() results in a new
        /// object from the bank instantiated.
        /// </remarks>
        public virtual bool Spawn()
        {
            return false;
        }

        /// <summary>
        /// Base implementation of unspawn calls OnUnspawn to allow derived classes to
        /// do something.  Calls Destroy() on the reference to the object we spawned.  The
        /// default hierarchy being spawned will be destroyed as well.
        /// </summary>
        /// <remarks>
        /// Base class implementation calls Destroy() on the reference to the object we spawned.  The
        /// default hierarchy being spawned will be destroyed as well.
        /// </remarks>
        public virtual void Unspawn()
        {
            // Execute unspawn action
            if (m_SpawnedObject != null)
            {
                // OnUnspawn sees the object while it still exists; Destroy is deferred, so the
                // object stays in the scene until the frame ends.
                OnUnspawn();
                Destroy(m_SpawnedObject);
                // Clearing the reference here stops a second Unspawn from calling OnUnspawn again.
                m_SpawnedObject = null;
            }
        }

        /// <summary>
        /// Spawns and object by a key in the bank.
        /// </summary>
        /// <remarks>
        /// Copies over Scale, and optionally Pos and Rot, from the prefab object, accounting for the effect of the parent.
        /// </remarks>
        /// <returns><c>True</c> on success, false otherwise. Specifically, will return False of the
        /// key is invalid.</returns>
        public bool SpawnByKey(string key)
        {
            // Bank not setup?
            PreSpawnInternal();
            if (m_SpawnBank == null)
            {
                return false;
            }
            // This object is the parent, so the result takes this object's layer and is placed
            // relative to it.
            m_SpawnedObject = m_SpawnBank.Spawn(key, gameObject, m_InheritPrefabTransform);
            // PostSpawn runs on failure as well; SpawnedObject is then null.
            PostSpawnInternal();
            return m_SpawnedObject != null;
        }

        /// <summary>
        /// Spawns a random entry in the bank.  Still returns False if no entries to spawn.
        /// </summary>
        /// <remarks>
        /// Copies over Scale, and optionally Pos and Rot, from the prefab object, accounting for the effect of the parent.
        /// </remarks>
        /// <returns><c>True</c> on success, false otherwise - if there are no entries to spawn.</returns>
        public bool SpawnRandom()
        {
            return SpawnByGroup(-1);
        }

        /// <summary>
        /// Spawns a random entry of the specified group
        /// </summary>
        /// <remarks>
        /// Copies over Scale, and optionally Pos and Rot, from the prefab object, accounting for the effect of the parent.
        /// </remarks>
        /// <returns><c>True</c> on success, false otherwise - if there are no entries to spawn.</returns>
        public bool SpawnByGroup(int grp)
        {
            // Bank not setup?
            PreSpawnInternal();
            if (m_SpawnBank == null)
            {
                return false;
            }

            // Spawn it
            m_SpawnedObject = m_SpawnBank.SpawnRandom(grp, gameObject, m_InheritPrefabTransform);
            PostSpawnInternal();
            return m_SpawnedObject != null;
        }

        /// <summary>
        /// Order matters: the old object is removed before PreSpawn, so derived code never sees two
        /// spawns at once.
        /// </summary>
        void PreSpawnInternal()
        {
            // Unspawn existing first
            Unspawn();
            PreSpawn();
        }

        void PostSpawnInternal()
        {
            PostSpawn();
        }

        /// <summary>
        /// Enables the derived classes to have common behavior on OnUnspawn. This is called immediately before
        /// unspawning of an object, allowing your derived class to do something with the spawned object before
        /// it is destroyed.
        /// </summary>
        protected virtual void OnUnspawn()
        {
        }

        /// <summary>
        /// Called immediately before spawning, after any previous object was unspawned.
        /// </summary>
        protected virtual void PreSpawn()
        {
        }

        /// <summary>
        /// Allows derived class to have common behavior on PostSpawn.  You may
        /// check SpawnedObject to see if a valid object was spawned.
        /// </summary>
        protected virtual void PostSpawn()
        {
        }
    }
}
