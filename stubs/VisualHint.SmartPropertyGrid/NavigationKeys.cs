// Part of a small stand-in for the VisualHint.SmartPropertyGrid property grid control,
// written from this project's callers.
using System;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>Which keys move the selection between rows.</summary>
    [Flags]
    public enum NavigationKeyModes
    {
        /// <summary>Up and Down move to the previous and next row.</summary>
        KmArrowKeyMovesUpDown = 1,

        /// <summary>Return moves to the next row.</summary>
        KmReturnKeyMovesDownOne = 2,

        /// <summary>Tab moves to the next row (Shift+Tab to the previous one).</summary>
        KmTabKeyMovesNext = 4,

        /// <summary>Left moves to the parent row.</summary>
        KmLeftArrowKeyMovesFirstLevelUp = 8
    }

    /// <summary>
    /// The navigation keys as <see cref="NavigationKeyModes"/> values, to test a grid's
    /// NavigationKeyMode with. No mode moves on Space, so <see cref="Space"/> is empty.
    /// </summary>
    public static class NavigationKeyMode
    {
        public const NavigationKeyModes Tab = NavigationKeyModes.KmTabKeyMovesNext;

        public const NavigationKeyModes Enter = NavigationKeyModes.KmReturnKeyMovesDownOne;

        public const NavigationKeyModes Space = 0;
    }
}
