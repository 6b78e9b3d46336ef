// Stand-in for the Unity engine: UIBehaviour and EventSystem.current.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        /// <summary>The first active EventSystem in the scene.</summary>
        public static EventSystem current
        {
            get
            {
                foreach (GameObject go in UnityHost.s_Objects)
                {
                    EventSystem es = go.GetComponent<EventSystem>();
                    if (es != null && es.isActiveAndEnabled)
                    {
                        return es;
                    }
                }
                return null;
            }
        }
    }
}
