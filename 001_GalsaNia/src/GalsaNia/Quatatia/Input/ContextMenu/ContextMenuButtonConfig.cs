/*
 * Holds the settings for one context menu button: its position, its icon and either a click
 * delegate or a built-in action type. It also holds the enabled state, tooltip, progress, a
 * delegate for clicks while disabled, and whether a click closes the menu.
 */
using GalsaNia.Quatatia.Input.Scripts;
using UnityEngine;

namespace GalsaNia.Quatatia.Input.ContextMenu
{
    public class ContextMenuButtonConfig
    {
        public enum ContextMenuButtonPosition { TopLeft, MiddleLeft, BottomLeft, TopRight, MiddleRight, BottomRight, Free }
        public enum BaseButtonType { None, Remove, Move, Flip, Sell}

        /// <summary>
        /// Leaves BaseButtonFunction at None, the enum's first value. tooltipOnClick is stored as
        /// ClickWhileDisabledDelegate.
        /// </summary>
        public ContextMenuButtonConfig(ContextMenuButtonPosition position, string icon,
            ContextMenuButton.ContextMenuButtonClicked clickDelegate, bool enabled = true, string tooltip = "", bool closeOnClick = true, float progress = -1, ContextMenuButton.ContextMenuButtonClicked tooltipOnClick = null)
        {
            Position = position;
            Icon = icon;
            ClickDelegate = clickDelegate;
            Enabled = enabled;
            CloseOnClick = closeOnClick;
            Progress = progress;
            ToolTip = tooltip;
            ClickWhileDisabledDelegate = tooltipOnClick;
        }

        /// <summary>
        /// Leaves ClickDelegate null, so the button's action comes only from baseButtonFunction.
        /// </summary>
        public ContextMenuButtonConfig(ContextMenuButtonPosition position, string icon,
            BaseButtonType baseButtonFunction, bool enabled = true, string tooltip = "", bool closeOnClick = true, float progress = -1, ContextMenuButton.ContextMenuButtonClicked tooltipOnClick = null)
        {
            Position = position;
            Icon = icon;
            BaseButtonFunction = baseButtonFunction;
            Enabled = enabled;
            CloseOnClick = closeOnClick;
            Progress = progress;
            ToolTip = tooltip;
            ClickWhileDisabledDelegate = tooltipOnClick;
        }

        /// <summary>
        /// Sets only Hidden and leaves everything else at its default: Enabled is false, Progress
        /// is 0 rather than -1, and Position is TopLeft.
        /// </summary>
        public ContextMenuButtonConfig(bool hidden)
        {
            Hidden = hidden;
        }
        
        public ContextMenuButtonPosition Position { get; private set; }
        public string Icon { get; private set; }
        public ContextMenuButton.ContextMenuButtonClicked ClickDelegate { get; set; }
        public ContextMenuButton.ContextMenuButtonClicked ClickWhileDisabledDelegate { get; private set; }
        public bool Enabled { get; private set; }
        public bool CloseOnClick { get; private set; }
        /// <summary>
        /// The other constructors default this to -1.
        /// </summary>
        public float Progress { get; set; }
        public string ToolTip { get; set; }
        public bool Hidden { get; set; }
        public BaseButtonType BaseButtonFunction { get; set; }
    }
}
