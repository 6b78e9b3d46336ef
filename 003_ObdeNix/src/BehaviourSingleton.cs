using UnityEngine;

namespace ObdeNix
{
    /// <summary>
    /// Base to derive from for managers - basically a MonoBehaviour with a Singleton
    /// automatically attached in Awake().  This is accessed via .instance static property.
    /// </summary>
    public abstract class BehaviourSingleton<T> : MonoBehaviour where T : BehaviourSingleton<T>
    {
        /// <summary>
        /// The accessor property to obtain this <see cref="T"/>
        /// </summary>
        public static T instance
        {
            get { return s_Instance; }
        }

        /// <summary>
        /// This bool tells if this instance is an active instance.
        /// This is only true for the singleton instance and if the gameObject
        /// that has this monoBehaviour attached is active.
        /// </summary>
        /// <value><c>true</c> if is active instance; otherwise, <c>false</c>.</value>
        public bool isActiveInstance
        {
            get { return m_IsActiveInstance; }
        }

        /// <summary>
        /// One slot per closed generic type T, so each derived manager gets its own singleton.
        /// </summary>
        static T s_Instance;

        bool m_IsActiveInstance;

        protected virtual void Init()
        {
        }

        protected virtual void Deinit()
        {
        }

        protected virtual void Update()
        {
        }

        protected virtual void LateUpdate()
        {
        }

        protected virtual void Awake()
        {
            // The first instance to wake claims the slot; later ones log an error and remove only
            // this component, leaving their GameObject alive.
            if (s_Instance == null)
            {
                // set this as the singleton instance
                s_Instance = (T)this;
                m_IsActiveInstance = true;
            }
            else
            {
                Debug.LogError("Singleton " + typeof(T).Name + " already exists.");
                // self cleanup
                Destroy(this);
            }
        }

        /// <summary>
        /// Clear the slot only if it is this instance, so a rejected duplicate being destroyed does
        /// not wipe the real singleton.
        /// </summary>
        protected virtual void OnDestroy()
        {
            // Clear ourself
            if(object.ReferenceEquals(s_Instance, this))
            {
                s_Instance = null;
            }
        }

        /// <summary>
        /// Init and Deinit follow enable and disable, so they can run many times over one
        /// instance's life.
        /// </summary>
        protected virtual void OnEnable()
        {
            Init();
        }

        protected virtual void OnDisable()
        {
            Deinit();
        }
    }
}
