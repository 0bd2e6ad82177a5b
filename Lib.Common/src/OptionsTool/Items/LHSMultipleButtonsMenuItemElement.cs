/*
 * Describes one button entry of a multi-button menu item: a title, a description, a button caption
 * and the action run on click, all fixed at construction.
 */
using System;

namespace Lib.Common.OptionsTool.Items
{
    public class LHSMultipleButtonsMenuItemElement
    {
        #region public properties

        public string Title { get; private set; }
        public string Description { get; private set; }
        public string ButtonTitle { get; private set; }
        public Action ButtonClickAction { get; private set; }
        #endregion

        #region constructors

        public LHSMultipleButtonsMenuItemElement(string title, string description, string buttonTitle, Action buttonClickAction)
        {
            Title = title;
            Description = description;
            ButtonTitle = buttonTitle;
            ButtonClickAction = buttonClickAction;
        }

        /// <summary>
        /// Without a caption the button text defaults to "Confirm".
        /// </summary>
        public LHSMultipleButtonsMenuItemElement(string title, string description, Action buttonClickAction)
            : this(title, description, "Confirm", buttonClickAction)
        { 
        }

        #endregion

    }
}
