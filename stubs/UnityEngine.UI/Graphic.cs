// Stand-in for the Unity engine's UnityEngine.UI.Graphic: the base of the UI widgets that show something (colour kept, nothing drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
    }
}
