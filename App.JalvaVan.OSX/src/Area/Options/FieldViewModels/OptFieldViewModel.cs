/*
 * Holds one option field: a label, a value and flags, with user input routed through optional
 * delegates. SetInputValue drops input on read-only or disabled fields, maps it through
 * TransferValueFunc, and stores it only if it differs, then calls ValueChanged and raises the
 * Value change. Reads go through GetValueFunc when it is set, so an owner can expose a value held
 * elsewhere and announce changes with RaiseValuePropertyChanged or its delayed form, which merges
 * repeated requests into one main-queue dispatch. The command helpers run the matching ICommand
 * with this instance as the default parameter.
 */
using Lib.OSX.AppCore;
using MonoMac.Foundation;
using System;
using System.Windows.Input;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
    public class OptFieldViewModel : NotifyPropertyChanged
    {
        public const string LabelProperty = "Label";
        public const string ValueProperty = "Value";

        public OptFieldViewModel()
        {
            this.IsReadOnly = false;
            this.IsEnabled = true;
        }

        public OptFieldViewModel(object value,
            Func<object, object> transferValueFunc = null,
            Func<object, bool> validateFunc = null,
            bool readOnly = false, bool isEnabled = true)
            : this(string.Empty, value, transferValueFunc, validateFunc, readOnly, isEnabled)
        {
        }

        public OptFieldViewModel(string label, object value,
            Func<object, object> transferValueFunc = null,
            Func<object, bool> validateFunc = null,
            bool readOnly = false, bool isEnabled = true)
        {
            this.Label = label;
            // Writes the backing field directly, so construction raises no change notification and
            // does not call ValueChanged.
            this._value = value;
            this.IsReadOnly = readOnly;
            this.IsEnabled = isEnabled;

            this.TransferValueFunc = transferValueFunc;
            this.ValidateFunc = validateFunc;
        }

        public string Label
        {
            get;
            set;
        }
        /// <summary>
        /// Has no setter; the value changes only through SetInputValue or through whatever source
        /// GetValueFunc reads.
        /// </summary>
        public object Value
        {
            get
            {
                return GetValue();
            }
        }

        public bool IsReadOnly
        {
            get;
            set;
        }
        public bool IsEnabled
        {
            get;
            set;
        }

        public ICommand DoCommand
        {
            get;
            set;
        }
        public ICommand EditCommand
        {
            get;
            set;
        }
        public ICommand MoveUpCommand
        {
            get;
            set;
        }
        public ICommand MoveDownCommand
        {
            get;
            set;
        }
        public ICommand DeleteCommand
        {
            get;
            set;
        }

        #region Getter/Setter
        //Use due to concurrecny execution.
        public Func<object> GetValueFunc
        {
            get;
            set;
        }
        //Use due to concurrecny execution.
        public Func<object, object> TransferValueFunc;
        //Use due to concurrecny execution.
        public Func<object, bool> ValidateFunc;
        //Use due to concurrecny execution.
        public Action<object, object> ValueChanged;

        /// <summary>
        /// Validate is not called here; callers such as the text cell view check it before passing
        /// input in.
        /// </summary>
        public virtual void SetInputValue(object inputValue)
        {
            if (IsReadOnly || !IsEnabled)
            {
                return;
            }
            var newValue = TransferValue(inputValue);
            SetValue(newValue);
        }
        /// <summary>
        /// When GetValueFunc is set it takes precedence over the stored field, so a value stored by
        /// SetValue is not what Value returns.
        /// </summary>
        protected virtual object GetValue()
        {
            var func = GetValueFunc;
            if (func != null)
            {
                return func();
            }
            return _value;
        }

        private void SetValue(object newValue)
        {
            // object.Equals treats two nulls as equal and otherwise uses the value's own Equals,
            // so replacing a boxed 5 with another boxed 5 fires no events.
            if (object.Equals(_value, newValue))
            {
                return;
            }
            _value = newValue;
            // The delegate is copied to a local before the null check so the call uses the same
            // instance that was tested.
            var handler = ValueChanged;
            if (handler != null)
            {
                handler(this, _value);
            }
            RaisePropertyChanged(ValueProperty);
        }


        /// <summary>
        /// Without ValidateFunc any input passes, null included.
        /// </summary>
        public virtual bool Validate(object inputValue)
        {
            var func = ValidateFunc;
            if (func != null)
            {
                return func(inputValue);
            }
            return true;
        }

        protected virtual object TransferValue(object value)
        {
            var func = TransferValueFunc;
            if (func != null)
            {
                return func(value);
            }
            return value;
        }
        #endregion

        #region Notify Raise
        /// <summary>
        /// True while a main-queue dispatch is queued; it is what merges several delayed requests
        /// into a single notification.
        /// </summary>
        private bool _raiseValueChangedPending;
        private object _value;

        /// <summary>
        /// For subclasses that adapts other types's ValueProperty
        /// </summary>
        public void RaiseValuePropertyChanged()
        {
            // Clearing the flag here means an immediate raise also cancels a delayed one already
            // queued, because the dispatched callback checks the flag.
            _raiseValueChangedPending = false;
            OnRaiseValuePropertyChanged();
        }
        protected virtual void OnRaiseValuePropertyChanged()
        {
            this.RaisePropertyChanged(OptFieldViewModel.ValueProperty);
        }

        /// <summary>
        /// Example: three calls before the main queue runs queue one dispatch and produce a single
        /// Value notification.
        /// </summary>
        public void DelayedRaiseValuePropertyChanged()
        {
            if (_raiseValueChangedPending)
            {
                return;
            }

            _raiseValueChangedPending = true;

            MonoMac.CoreFoundation.DispatchQueue.MainQueue.DispatchAsync(
                DelayedRaiseValuePropertyChangedImpl);
        }

        private void DelayedRaiseValuePropertyChangedImpl()
        {
            // The flag may have been cleared by a direct RaiseValuePropertyChanged after this
            // dispatch was queued.
            if (_raiseValueChangedPending)
            {
                RaiseValuePropertyChanged();
            }
        }
        #endregion

        public virtual bool Do(object parameter = null)
        {
            return Execute(DoCommand, parameter);
        }
        public virtual bool MoveDown(object parameter = null)
        {
            return Execute(MoveDownCommand, parameter);
        }
        public virtual bool MoveUp(object parameter = null)
        {
            return Execute(MoveUpCommand, parameter);
        }

        public virtual bool Edit(object parameter = null)
        {
            return Execute(EditCommand, parameter);
        }
        public virtual bool Delete(object parameter = null)
        {
            return Execute(DeleteCommand, parameter);
        }

        /// <summary>
        /// Returns false when the command is null or CanExecute refuses; a null parameter is
        /// replaced by this field so the command receives its source.
        /// </summary>
        protected virtual bool Execute(ICommand command, object parameter)
        {
            if (parameter == null)
            {
                parameter = this;
            }
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
                return true;
            }
            return false;
        }
    }
}
