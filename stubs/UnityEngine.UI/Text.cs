// Stand-in for the Unity engine's UnityEngine.UI.Text: a UI label (the string is kept, not drawn).
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        [SerializeField] string m_Text = string.Empty;

        public virtual string text { get { return m_Text; } set { m_Text = value; } }
    }
}
