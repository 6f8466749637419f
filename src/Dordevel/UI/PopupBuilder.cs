/*
 * Collects what Popup.Show displays. Create starts with empty title, text and button label, no
 * action, no icon, no text color and background closing off. Each Set call overwrites only its own
 * fields and returns the same builder.
 */
using UnityEngine;

namespace Dordevel.UI
{
    /// <summary>
    /// What a popup shows; each setter returns the builder for chaining.
    /// </summary>
    public class PopupBuilder
    {
        public string title { get; private set; }
        public string text { get; private set; }
        public string firstButtonText { get; private set; }
        public System.Action firstButtonAction { get; private set; }
        public Sprite firstButtonIcon { get; private set; }
        public Color? firstButtonTextColor { get; private set; }
        public bool canBackgroundClose { get; private set; }

        private PopupBuilder()
        {
            title = string.Empty;
            text = string.Empty;
            firstButtonText = string.Empty;
        }

        public static PopupBuilder Create()
        {
            return new PopupBuilder();
        }

        public PopupBuilder SetTitle(string title)
        {
            this.title = title;
            return this;
        }

        public PopupBuilder SetText(string text)
        {
            this.text = text;
            return this;
        }

        /// <summary>
        /// icon and textColor are optional; null keeps the button's own look.
        /// </summary>
        public PopupBuilder SetFirstButton(string text, System.Action action, Sprite icon = null, Color? textColor = null)
        {
            // Each call replaces all four button fields, so leaving out icon or textColor clears
            // any earlier value instead of keeping it.
            firstButtonText = text;
            firstButtonAction = action;
            firstButtonIcon = icon;
            firstButtonTextColor = textColor;
            return this;
        }

        public PopupBuilder SetCanBackgroundClose(bool canBackgroundClose)
        {
            // This is false until set, because that is bool's default value, so background taps do
            // nothing before this call.
            this.canBackgroundClose = canBackgroundClose;
            return this;
        }
    }
}
