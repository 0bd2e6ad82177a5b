/*
 * Typed ICommand counterpart of CACommand whose delegates receive the parameter cast to T.
 */
using System;
using Lib.OSX.WeakSubscription;

namespace Lib.OSX
{
    public class CACommand<T> : System.Windows.Input.ICommand
    {
        public CACommand(Action<T> execute = null, Func<T, bool> canExecute = null)
        {
            ExecuteAction = execute;
            CanExecuteFunc = canExecute;
        }

        #region public property
        public Func<T, bool> CanExecuteFunc { get; set; }

        public Action<T> ExecuteAction { get; set; }
        #endregion
        
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // A non-null parameter of another type gives false without calling the predicate; null
            // passes on and is cast to T.
            if (!object.Equals(parameter, null) && !(parameter is T))
            {
                return false;
            }
            if (CanExecuteFunc != null)
            {
                return CanExecuteFunc((T)parameter);
            }
            return true;
        }

        public void Execute(object parameter)
        {
            if (ExecuteAction != null)
            {
                // Execute casts without the type check that CanExecute does, so a parameter of
                // another type throws InvalidCastException.
                ExecuteAction((T)parameter);
            }
        }

        public static CACommand<T> Create(Action<T> action, bool isWeak = false)
        {
            // isWeak wraps the action through Weak.WeakAction, so the command does not keep the
            // action's target alive.
            return isWeak ? new CACommand<T>(Weak.WeakAction<T>(action)) : new CACommand<T>(action);
        }
    }
}
