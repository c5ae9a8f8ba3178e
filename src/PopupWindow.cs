/*
 * Base of the popups: a window that dims the game area behind it while shown and closes from its
 * "CloseBtn" child when the view has one. Subclasses extend NoOverrideInit (after the view is
 * made) and NoOverrideShow (each time it shows).
 */
using UnityEngine;

namespace Indieteam.Game
{
    public class PopupWindow : UIWindow
    {
        public override void OnCreate()
        {
            base.OnCreate();
            NoOverrideInit();
        }

        public override void OnShow()
        {
            base.OnShow();
            NoOverrideShow();
        }

        public override void OnHide()
        {
            base.OnHide();
            CapsApplication.Singleton.BlurGameArea(false);
        }

        protected virtual void NoOverrideInit()
        {
            Transform close = UIToolkits.FindChild(mUIObject.transform, "CloseBtn");
            if (close != null)
            {
                UIToolkits.AddChildComponentMouseClick(close.gameObject, OnCloseClicked);
            }
        }

        protected virtual void NoOverrideShow()
        {
            CapsApplication.Singleton.BlurGameArea(true);
        }

        private void OnCloseClicked()
        {
            HideWindow();
        }
    }
}
