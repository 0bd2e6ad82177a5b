/*
 * Base for view models that raise PropertyChanged, naming the property by caller name, by string
 * or by a lambda.
 */
namespace Lib.OSX.AppCore
{
    using System;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;
    using System.ComponentModel;

    /// <summary>
    /// The base class for view model
    /// </summary>
    public class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no argument, CallerMemberName fills in the calling property's name.
        /// </summary>
        public virtual void RaisePropertyChanged([CallerMemberName] String property = null)
        {
            // Copying the handler means an unsubscribe between the null check and the call cannot
            // cause a null invocation.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(property));
            }
        }

        public void RaisePropertyChanged<T>(Expression<Func<T>> selectorExpression)
        {
            if (selectorExpression == null)
            {
                throw new ArgumentNullException("selectorExpression");
            }

            // Only a direct member access qualifies: () => Name yields "Name", while a lambda
            // whose body is a conversion or a method call throws.
            var body = selectorExpression.Body as MemberExpression;
            if (body == null)
            {
                throw new ArgumentException("The body must be a member expression");
            }
            RaisePropertyChanged(body.Member.Name);
        }

        public void RaisePropertyChanged<TArg, TResult>(Expression<Func<TArg, TResult>> selectorExpression)
        {
            if (selectorExpression == null)
            {
                throw new ArgumentNullException("selectorExpression");
            }

            // Same rule for lambdas that take an instance, as in x => x.Title.
            var body = selectorExpression.Body as MemberExpression;
            if (body == null)
            {
                throw new ArgumentException("The body must be a member expression");
            }
            RaisePropertyChanged(body.Member.Name);
        }
    }
}
