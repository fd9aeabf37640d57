/*
 * Shows a login-choice window with a localized notification and turns a game event carrying a
 * login type into a signal. PrepareToOpenWindow sets the first notification term from an optional
 * PlayfabChooseLoginParams context. DisplayNotification swaps the term or clears the text.
 * OnGameEvent catches PlayfabChooseLoginEvent and dispatches OnLoginMethodChosenSignal with the
 * chosen PlayfabLoginType.
 */
using Assets.Scripts.Core.View.Window;
using Assets.Scripts.Mobile.PlayfabUtils;
using I2.Loc;
using strange.extensions.signal.impl;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Windows.PlayfabWindows
{
    public class PlayfabChooseLoginWindowController : Extensions.PuppetBaseWindowController
    {
        [Header("Window settings")]
        public Localize Notification;

        public Signal<PlayfabLoginType> OnLoginMethodChosenSignal = new Signal<PlayfabLoginType>();

        public static string PlayfabChooseLoginEvent = "PlayfabChooseLoginEvent";

        /// <summary>
        /// A null or empty term does not set Term; it clears the visible text on the
        /// TextMeshProUGUI on the same object.
        /// </summary>
        public void DisplayNotification(string term)
        {
            if (!string.IsNullOrEmpty(term))
            {
                if (Notification != null)
                    Notification.Term = term;
            }
            else
            {
                if (Notification != null)
                {
                    var textComponent = Notification.GetComponent<TextMeshProUGUI>();
                    if (textComponent != null)
                        textComponent.text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Writes untranslated text straight to the TextMeshProUGUI, and a null notification shows
        /// as empty.
        /// </summary>
        public void DisplayRawNotification(string notification)
        {
            if (Notification != null)
            {
                var textComponent = Notification.GetComponent<TextMeshProUGUI>();
                if (textComponent != null)
                    textComponent.text = notification ?? string.Empty;
            }
        }

        override protected internal void PrepareToOpenWindow(object context)
        {
            base.PrepareToOpenWindow(context);
            // A null context, or one of another type, leaves the current Term unchanged.
            if (Notification != null && context != null && context is PlayfabChooseLoginParams)
                Notification.Term = ((PlayfabChooseLoginParams) context).Term;
        }

        override public void OnGameEvent(string eventID, out bool stopPropagation, object param = null)
        {
            if (eventID == PlayfabChooseLoginEvent)
            {
                // Propagation stops even when param is not a PlayfabLoginType, so nothing is
                // dispatched and no other handler sees the event.
                stopPropagation = true;
                if (param is PlayfabLoginType)
                    OnLoginMethodChosenSignal.Dispatch((PlayfabLoginType) param);
            }
            else base.OnGameEvent(eventID, out stopPropagation, param);
        }
    }

    /// <summary>
    /// Open-window context that carries the notification term.
    /// </summary>
    public class PlayfabChooseLoginParams
    {
        public string Term;

        public PlayfabChooseLoginParams(string term)
        {
            Term = term;
        }
    }
}
