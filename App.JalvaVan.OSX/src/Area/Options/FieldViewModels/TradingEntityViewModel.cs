/*
 * Holds the view models for the trading-entity options. Each TradingEntityViewModel writes edits
 * straight into its OptionsTradingEntity and raises a change only when the value differs.
 * TradingEntitiesFieldViewModel wraps the whole list, copies its enabled and read-only state into
 * every row, and turns any row edit into a delayed value change of the field. Its row height is
 * the sum of the row heights.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using App.JalvaVan.Common.Externals;
using Lib.OSX.WeakSubscription;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
    public class TradingEntityViewModel : OptFieldViewModel, IKnowRowHeightField
    {
        public TradingEntityViewModel(OptionsTradingEntity model)
        {
            Model = model;
        }

        public string Name
        {
            // Name is read-only here; only the figures, flags and FPA fields can be edited.
            get { return Model.Name; }
        }

        public double BaseFigure
        {
            get { return Model.BaseFigure; }
            set
            {
                // double.Equals treats NaN as equal to NaN, so writing NaN over NaN is a no-op.
                if (value.Equals(Model.BaseFigure))
                    return;
                Model.BaseFigure = value;
                RaisePropertyChanged("BaseFigure");
            }
        }

        public bool IsLimitedCompany
        {
            get { return Model.IsLimitedCompany; }
            set
            {
                if (value.Equals(Model.IsLimitedCompany))
                    return;
                Model.IsLimitedCompany = value;
                RaisePropertyChanged("IsLimitedCompany");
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

        public OptionsTradingEntity Model { get; private set; }

        public int FPADocumentID
        {
            get { return Model.FPADocumentId; }
            set
            {
                if (value == Model.FPADocumentId)
                    return;
                Model.FPADocumentId = value;
                // The notification uses this property's name, FPADocumentID, not the model's
                // FPADocumentId.
                RaisePropertyChanged("FPADocumentID");
            }
        }

        public float RowHeight
        {
            get { return 70f; }
        }
    }

    public class TradingEntitiesFieldViewModel : OptFieldViewModel, IKnowRowHeightField
    {
        public TradingEntitiesFieldViewModel(IEnumerable<OptionsTradingEntity> tradingEntities, bool editable)
        {
            // A null list returns before IsEnabled, IsReadOnly and Items are set, which leaves
            // Items null and RowHeight at 50.
            if (tradingEntities == null)
                return;
            IsEnabled = editable;
            IsReadOnly = !editable;
            Items = tradingEntities.Select(dtoItem => new TradingEntityViewModel(dtoItem)
                                                           {IsEnabled = IsEnabled, IsReadOnly = IsReadOnly}).ToArray();
            // One handler instance serves every row. It is held only in this local, so this class
            // never detaches it.
            var itemPropertyChangedHandler = Weak.WeakHandlerForPropertyChanged(OnChildItemPropertyChanged);
            foreach (var item in Items)
            {
                item.PropertyChanged += itemPropertyChangedHandler;
            }
        }

        public TradingEntityViewModel[] Items { get; private set; }

        private void OnChildItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "RowHeight")
                return;
            // Any edit other than RowHeight is reported as a delayed value change.
            DelayedRaiseValuePropertyChanged();
        }


        public float RowHeight
        {
            get
            {
                if (Items == null)
                    return 50f;
                // For example, 4 entities give 50 + 4 × 71 = 334.
                return 50f + Items.Aggregate(0f, (value, item) => value + item.RowHeight + 1f);
            }
        }
    }
}
