/*
 * Turns the options' business-type list into an array of child view models and keeps that list
 * matched to the children as rows are added, moved or removed. Each child writes edits straight
 * into its own model object. Any child property change other than RowHeight is passed on through
 * DelayedRaiseValuePropertyChanged. Structural changes go through UpdateOptions, which rebuilds
 * the options array from the children in their current order. If the options have no list, Items
 * is never built and the field reports only its base height.
 */
using System;
using System.Linq;

using App.JalvaVan.Common.Externals;
using System.Collections.Generic;
using System.ComponentModel;

using Lib.OSX;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
    public class BusinessTypesFieldViewModel
        : OptFieldViewModel
        , IKnowRowHeightField
    {

        private readonly App.JalvaVan.Common.Externals.Options _options;
        public BusinessTypesFieldViewModel(App.JalvaVan.Common.Externals.Options options, bool editable)
        {
            _options = options;
            var businessTypes = _options.BusinessTypes;
            // With no list the constructor stops here, so Items stays null and IsEnabled and
            // IsReadOnly keep their defaults.
            if (businessTypes == null)
                return;
            IsEnabled = editable;
            IsReadOnly = !editable;
            // Children copy the editability flags when created; later changes to this view model's
            // flags are not pushed to them.
            Items = businessTypes.Select(
                dtoItem => new BusinessTypeViewModel(dtoItem)
                {
                    IsEnabled = IsEnabled,
                    IsReadOnly = IsReadOnly,
                })
                .ToArray();
            // One handler instance is created here and shared by every child loaded from the
            // options.
            var eh = Lib.OSX.WeakSubscription.Weak.WeakHandlerForPropertyChanged(OnChildItemPropertyChanged);
            foreach (var item in Items)
                item.PropertyChanged += eh;
        }
        public BusinessTypeViewModel[] Items { get; private set; }
        private void OnChildItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Height changes are ignored so that only edits to business-type data lead to a value
            // notification.
            if (e.PropertyName == "RowHeight")
                return;
            DelayedRaiseValuePropertyChanged();
        }
        public float RowHeight
        {
            get
            {
                if (Items == null)
                    return 50f;
                // Each child adds its own height plus one point. For example, three children at 70
                // give 50 + 3 × 71 = 263.
                return 50f
                     + Items.Aggregate(0f, (value, item) => value + item.RowHeight + 1);
            }
        }
        public void AddNew()
        {
            // The new row wraps a fresh model and subscribes on its own, because the constructor
            // loop only covered the rows that existed then.
            var item = new BusinessTypeViewModel(new OptionsBusinessType()) { IsEnabled = IsEnabled, IsReadOnly = IsReadOnly };
            item.PropertyChanged += Lib.OSX.WeakSubscription.Weak.WeakHandlerForPropertyChanged(OnChildItemPropertyChanged);
            Items = ViewModelUtils.AddNew(Items, item);
            UpdateOptions();
        }
        public void MoveItemUp(BusinessTypeViewModel item)
        {
            // The options are rewritten only when the helper reports that the order actually
            // changed.
            if (ViewModelUtils.MoveUp(Items, item))
                UpdateOptions();
        }
        public void MoveItemDown(BusinessTypeViewModel item)
        {
            if (ViewModelUtils.MoveDown(Items, item))
                UpdateOptions();
        }
        public void DeleteItem(BusinessTypeViewModel item)
        {
            // Deleting does nothing when the options hold no list, matching the constructor's
            // early return where Items was never built.
            if (_options.BusinessTypes == null)
                return;
            Items = ViewModelUtils.Remove(Items, item);
            UpdateOptions();
        }
        void UpdateOptions()
        {
            // The children's model objects are copied into the options, so later edits through a
            // child change the same objects the options hold.
            _options.BusinessTypes = Items.Select(x => x.Model).ToArray();
            RaiseValuePropertyChanged();
            // RowHeight is raised because it depends on the number of rows.
            RaisePropertyChanged((IKnowRowHeightField f) => f.RowHeight);
        }
    }

    /// <summary>
    /// Exposes one business type by reading and writing through to the wrapped model. Each setter
    /// returns early on an unchanged value and otherwise raises a change named after the property.
    /// </summary>
    public class BusinessTypeViewModel
        : OptFieldViewModel
        , IKnowRowHeightField
    {
        public BusinessTypeViewModel(OptionsBusinessType model)
        {
            Model = model;
        }
        public string Name
        {
            get { return Model.Name; }
            set
            {
                if (value == Model.Name)
                    return;
                Model.Name = value;
                RaisePropertyChanged("Name");
            }
        }
        public double BaseFigure
        {
            get { return Model.BaseFigure; }
            set
            {
                // double.Equals treats NaN as equal to NaN, so assigning NaN twice raises only one
                // change.
                if (value.Equals(Model.BaseFigure))
                    return;
                Model.BaseFigure = value;
                RaisePropertyChanged("BaseFigure");
            }
        }
        public bool IsAuditRequired
        {
            get { return Model.IsAuditRequired; }
            set
            {
                if (value.Equals(Model.IsAuditRequired))
                    return;
                Model.IsAuditRequired = value;
                RaisePropertyChanged("IsAuditRequired");
            }
        }
        public double MinimumFee
        {
            get { return Model.MinimumFee; }
            set
            {
                if (value.Equals(Model.MinimumFee))
                    return;
                Model.MinimumFee = value;
                RaisePropertyChanged("MinimumFee");
            }
        }
        public string FPAText
        {
            get { return Model.FPAText; }
            set
            {
                if (value == Model.FPAText)
                    return;
                Model.FPAText = value;
                RaisePropertyChanged("FPAText");
            }
        }
        public OptionsBusinessType Model { get; private set; }

        #region IKnowRowHeightField
        public float RowHeight
        {
            get
            {
                // Fixed height, whatever the content.
                return 70f;
            }
        }
        #endregion
    }
}
