/*
 * Implements ICommand over delegates: an execute action that either ignores or takes the
 * parameter, plus an optional predicate. CanExecute is true when no predicate is set, and Execute
 * does nothing without an action. Create can wrap the action so the command holds its target
 * weakly. CanExecuteChanged is declared but not raised here.
 */
using System;

namespace Lib.OSX
{
    public class CACommand : System.Windows.Input.ICommand
    {
        public CACommand(Action execute = null, Func<object, bool> canExecute = null)
        {
            // The parameterless action is adapted to Action<object>, dropping the parameter; a
            // null execute yields a no-op.
            ExecuteAction = (parameter) =>
            {
                if (execute != null)
                    execute();
            };
            CanExecuteFunc = canExecute;
        }

        public CACommand(Action<object> execute = null, Func<object, bool> canExecute = null)
        {
            ExecuteAction = execute;
            CanExecuteFunc = canExecute;
        }
        
        #region public property
        public Func<object, bool> CanExecuteFunc { get; set; }

        public Action<object> ExecuteAction { get; set; }
        #endregion
        
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            if (CanExecuteFunc != null)
            {
                return CanExecuteFunc(parameter);
            }
            return true;
        }

        public void Execute(object parameter)
        {
            if (ExecuteAction != null)
            {
                ExecuteAction(parameter);
            }
        }

        public static CACommand Create(Action action, bool isWeak = false)
        {
            return isWeak ?
                new CACommand(WeakSubscription.Weak.WeakAction(action)) :
            new CACommand(action);
        }
    }
}
