// Stand-in for the Unity engine's UnityEngine.UI.Image: a UI sprite (kept, not drawn).
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }
}
