/*
 * Empty MonoBehaviour base that menu row views, such as the hero skill row, derive from.
 */
using UnityEngine;

namespace UI.Views
{
    public class MenuItemView : MonoBehaviour
    {
    }
}
