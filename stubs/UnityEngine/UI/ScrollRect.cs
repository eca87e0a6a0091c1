// Stand-in for Unity's UnityEngine.UI.ScrollRect: normalized scroll positions and onValueChanged, no layout.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        // Starts at the top left, as a freshly laid out scroll view does.
        private Vector2 m_Position = new Vector2(0f, 1f);

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public Vector2 normalizedPosition
        {
            get { return m_Position; }
            set
            {
                if (value.x == m_Position.x && value.y == m_Position.y) return;
                m_Position = value;
                m_OnValueChanged.Invoke(m_Position);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_Position.x; }
            set { normalizedPosition = new Vector2(value, m_Position.y); }
        }

        /// <summary>1 at the top, 0 at the bottom (where the list views load their next page).</summary>
        public float verticalNormalizedPosition
        {
            get { return m_Position.y; }
            set { normalizedPosition = new Vector2(m_Position.x, value); }
        }
    }
}
