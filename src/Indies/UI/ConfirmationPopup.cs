/*
 * Popup that decides, each time it is shown, which of its two buttons appear and where, based on
 * m_activeHead. NoOverrideInit hides the warning label if one is assigned. NoOverrideShow lays out
 * the buttons before it hands on to the base show. Both, and any value not listed, take the
 * default branch, which reactivates both buttons at their side-by-side slots.
 */
using UnityEngine;
using Indieteam.Game;

namespace Indies.UI
{
    public class ConfirmationPopup : PopupWindow
    {
        public enum ActiveHead
        {
            Left,
            Right,
            Both,
            None,
        }

        public UILabel m_confirmation;
        public UILabel m_dialog;
        public UILabel m_warning;

        public ActiveHead m_activeHead;
        public GameObject m_leftButton;
        public GameObject m_rightButton;
        /// <summary>
        /// Slots 0 and 1 are the left and right positions when both buttons show; slot 2 is where
        /// the single remaining button is placed.
        /// </summary>
        public Vector2[] m_buttonPos = new Vector2[3];

        protected override void NoOverrideInit()
        {
            base.NoOverrideInit();
            if (m_warning)
                m_warning.gameObject.SetActiveRecursively(false);
        }

        protected override void NoOverrideShow()
        {
            switch (m_activeHead)
            {
                case ActiveHead.Left:
                    m_rightButton.SetActive(false);
                    m_leftButton.transform.localPosition = m_buttonPos[2];
                    break;
                case ActiveHead.Right:
                    m_leftButton.SetActive(false);
                    m_rightButton.transform.localPosition = m_buttonPos[2];
                    break;
                case ActiveHead.None:
                    m_leftButton.SetActive(false);
                    m_rightButton.SetActive(false);
                    break;
                default:
                    m_rightButton.SetActive(true);
                    m_leftButton.SetActive(true);
                    m_leftButton.transform.localPosition = m_buttonPos[0];
                    m_rightButton.transform.localPosition = m_buttonPos[1];
                    break;
            }
            base.NoOverrideShow();
        }
    }
}
