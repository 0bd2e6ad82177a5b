/*
 * Wraps one SelectionItem for display. The tick state is stored here and announces its changes,
 * while name, details, group and selectability are worked out on each read by the item's provider
 * delegates.
 */
using Lib.Common.Selection;
using Lib.OSX.AppCore;

namespace Lib.OSX
{
    public class SelectionItemViewModel<TClass> : NotifyPropertyChanged where TClass : class, new()
    {
        public const string IsTickedProperty = "IsTicked";
        public const string NameProperty = "Name";
        public const string DetailsProperty = "Details";

        public SelectionItemViewModel(SelectionItem<TClass> selectionItem)
        {
            SelectionItem = selectionItem;
        }

        public SelectionItem<TClass> SelectionItem { get; private set; }

        private bool _isTicked;

        public bool IsTicked
        {
            get { return _isTicked; }
            set
            {
                // Returning on an equal value means listeners get a change notification only when
                // the tick actually flips.
                if (_isTicked == value)
                    return;
                _isTicked = value;
                RaisePropertyChanged(SelectionItemViewModel<TClass>.IsTickedProperty);
            }
        }

        /// <summary>
        /// Worked out on every read and not cached; no change notification is raised for it.
        /// </summary>
        public string Name
        {
            get { return GetClientName(SelectionItem); }
        }

        public string Details
        {
            get { return GetClientDetails(SelectionItem); }
        }

        public string Group
        {
            get { return GetGroup(SelectionItem); }
        }

        public bool IsEditing { get; set; }

        public bool Selectable
        {
            get { return GetClientSelectable(SelectionItem); }
        }

        #region Private Methods

        /// <summary>
        /// A null item is never selectable, and a null provider makes every item selectable.
        /// </summary>
        private static bool GetClientSelectable(SelectionItem<TClass> model)
        {
            if (model == null)
                return false;

            return model.SelectableProvider == null || model.SelectableProvider(model.Item);
        }

        /// <summary>
        /// A null model gives an empty string; otherwise the text comes straight from NameProvider
        /// applied to the wrapped item.
        /// </summary>
        private static string GetClientName(SelectionItem<TClass> model)
        {
            if (model == null)
                return string.Empty;

            return model.NameProvider(model.Item);
        }

        private static string GetClientDetails(SelectionItem<TClass> model)
        {
            if (model == null)
                return string.Empty;

            return model.DetailsProvider(model.Item);
        }

        private static string GetGroup(SelectionItem<TClass> model)
        {
            if (model == null)
                return string.Empty;

            return model.GroupProvider(model.Item);
        }

        #endregion
    }
}
