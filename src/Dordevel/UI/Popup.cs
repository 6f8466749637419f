using UnityEngine;
using UnityEngine.UI;

namespace Dordevel.UI
{
    /// <summary>
    /// The scene's one popup. It hides itself in Awake and is reached through the static Show and
    /// Hide.
    /// </summary>
    public class Popup : MonoBehaviour
    {
        public Text title;
        public Text text;
        public Text firstButtonText;
        [Tooltip("Optional icon of the first button")]
        public Image firstButtonIcon;

        private PopupBuilder m_Builder;
        private Color m_FirstButtonTextColor;

        // Kept from Awake, because FindObjectOfType does not see the popup while it is hidden.
        private static Popup m_Instance = null;
        private static Popup instance
        {
            get
            {
                if (m_Instance == null)
                    m_Instance = FindObjectOfType<Popup>();
                return m_Instance;
            }
        }

        void Awake()
        {
            m_Instance = this;
            m_FirstButtonTextColor = firstButtonText.color;
            gameObject.SetActive(false);
        }

        public static void Show(PopupBuilder builder)
        {
            Popup popup = instance;
            popup.m_Builder = builder;
            popup.gameObject.SetActive(true);
            popup.title.text = builder.title;
            popup.text.text = builder.text;
            popup.firstButtonText.text = builder.firstButtonText;
            popup.firstButtonText.color = builder.firstButtonTextColor ?? popup.m_FirstButtonTextColor;
            if (popup.firstButtonIcon != null)
            {
                popup.firstButtonIcon.sprite = builder.firstButtonIcon;
                popup.firstButtonIcon.enabled = builder.firstButtonIcon != null;
            }
        }

        public static void Hide()
        {
            Popup popup = instance;
            popup.m_Builder = null;
            popup.gameObject.SetActive(false);
        }

        /// <summary>
        /// The first button's onClick.
        /// </summary>
        public void FirstButtonClick()
        {
            if (m_Builder != null && m_Builder.firstButtonAction != null)
            {
                m_Builder.firstButtonAction();
            }
        }

        /// <summary>
        /// The background's onClick: closes the popup when the builder allows it.
        /// </summary>
        public void BackgroundClick()
        {
            if (m_Builder != null && m_Builder.canBackgroundClose)
            {
                Hide();
            }
        }
    }
}
