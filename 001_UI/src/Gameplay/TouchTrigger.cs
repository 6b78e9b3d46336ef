/*
 * Keeps one callback set by Init and runs it on Execute, so Init must come before Execute.
 */
using UnityEngine;

namespace Gameplay
{
    public class TouchTrigger : MonoBehaviour
    {
        public delegate void Callback();
        private Callback m_Callback;

        public void Init(Callback callback)
        {
            m_Callback = callback;
        }

        public void Execute()
        {
            m_Callback();
        }
    }
}
