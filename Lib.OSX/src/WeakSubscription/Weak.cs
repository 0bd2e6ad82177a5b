/*
 * Builds delegate wrappers that reach the handler's object only through a WeakReference, so
 * subscribing does not keep that object alive. Each delegate-taking overload splits the delegate
 * into Target and Method and passes them to a matching implementation. That implementation returns
 * a new lambda which, on each call, reads the target and invokes the method by reflection; it does
 * nothing once the target is collected, and uses a null instance when Target was null. The event
 * source still holds the wrapper itself, so callers must keep the returned delegate to
 * unsubscribe. Only the plain EventHandler wrapper swallows exceptions.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.Collections.Specialized;

namespace Lib.OSX.WeakSubscription
{
    public static class Weak
    {
        /// <summary>
        /// Returns the wrapper because it differs from handler, and only this instance can later be
        /// removed with -=.
        /// </summary>
        public static PropertyChangedEventHandler WeakSubcribe(this INotifyPropertyChanged source, PropertyChangedEventHandler handler)
        {
            var _propertyChangedHandler = WeakHandlerForPropertyChanged(handler);
            source.PropertyChanged += _propertyChangedHandler;
            return _propertyChangedHandler;
        }

        public static NotifyCollectionChangedEventHandler WeakHandlerForCollectionChanged(NotifyCollectionChangedEventHandler handler)
        {
            // For a multicast delegate, Target and Method describe only its last entry, so only
            // that one is wrapped.
            return WeakHandlerForCollectionChanged(handler.Target == null ? null : new WeakReference(handler.Target), handler.Method);
        }

        public static EventHandler WeakHandler(EventHandler handler)
        {
            return WeakHandler(handler.Target == null ? null : new WeakReference(handler.Target), handler.Method);
        }

        public static EventHandler<TEventArgs> WeakHandler<TEventArgs>(EventHandler<TEventArgs> handler)
        {
            return WeakHandler<TEventArgs>(handler.Target == null ? null : new WeakReference(handler.Target), handler.Method);
        }

        public static PropertyChangedEventHandler WeakHandlerForPropertyChanged(PropertyChangedEventHandler handler)
        {
            return WeakHandlerForPropertyChanged(handler.Target == null ? null : new WeakReference(handler.Target), handler.Method);
        }

        public static Action<T> WeakAction<T>(Action<T> action)
        {
            return WeakAction<T>(action.Target == null ? null : new WeakReference(action.Target), action.Method);
        }

        public static Action WeakAction(Action action)
        {
            return WeakAction(action.Target == null ? null : new WeakReference(action.Target), action.Method);
        }

        #region implement
        public static EventHandler<TEventArgs> WeakHandler<TEventArgs>(WeakReference weakTarget, MethodInfo handlerMethod)
        {
	        return 
                (sender, e) =>
	            {
	                if (weakTarget == null)
	                {
	                    // This is a reflection invocation, so exceptions thrown by the handler
	                    // surface wrapped in TargetInvocationException.
	                    handlerMethod.Invoke(null, new object[] { sender, e });
	                    return;
	                }
	                // Target is read once into a strong local, so the object stays alive for the
	                // whole call.
	                var target = weakTarget.Target;
	                if (target != null)
	                    handlerMethod.Invoke(target, new object[] { sender, e });
	            };
        }

	    public static EventHandler WeakHandler(WeakReference weakTarget, MethodInfo handlerMethod)
	    {
	        return 
                (sender, e) =>
	            {
	                // Unlike the other wrappers, this one discards every exception, including
	                // those raised by the handler.
	                try
	                {
	                    if (weakTarget == null)
	                    {
	                        handlerMethod.Invoke(null, new object[] { sender, e });
	                        return;
	                    }
	                    var target = weakTarget.Target;
	                    if (target != null)
                            handlerMethod.Invoke(target, new object[] { sender, e });
	                }
	                catch
	                {

	                }
	            };
	    }

	    public static PropertyChangedEventHandler WeakHandlerForPropertyChanged(WeakReference weakTarget, MethodInfo handlerMethod)
	    {
	        return 
                (sender, e) =>
	            {
	                if (weakTarget == null)
	                {
	                    // A null WeakReference marks a handler without a target, which is always
	                    // called.
	                    handlerMethod.Invoke(null, new object[] { sender, e });
	                    return;
	                }
	                var target = weakTarget.Target;
	                if (target != null)
	                    handlerMethod.Invoke(target, new object[] { sender, e });
	            };
	    }

	    public static NotifyCollectionChangedEventHandler WeakHandlerForCollectionChanged(WeakReference weakTarget, MethodInfo handlerMethod)
	    {
	        return 
                (sender, e) =>
	            {
	                if (weakTarget == null)
	                {
	                    handlerMethod.Invoke(null, new object[] { sender, e });
	                    return;
	                }
	                // Once the target has been collected, the wrapper stays subscribed but each
	                // call is a no-op.
	                var target = weakTarget.Target;
	                if (target != null)
	                    handlerMethod.Invoke(target, new object[] { sender, e });
	            };
	    }

	    public static Action<T> WeakAction<T>(WeakReference weakTarget, MethodInfo handlerMethod)
	    {
	        return
	            (parameter) =>
	            {
	                if (weakTarget == null)
	                {
	                    // The single parameter is boxed into the argument array, and reflection
	                    // unboxes it for a value-type T.
	                    handlerMethod.Invoke(null, new object[] { parameter });
	                    return;
	                }
	                var target = weakTarget.Target;
	                if (target != null)
	                    handlerMethod.Invoke(target, new object[] { parameter });
	            };
	    }

	    public static Action WeakAction(WeakReference weakTarget, MethodInfo handlerMethod)
	    {
	        return
	            () =>
	            {
	                if (weakTarget == null)
	                {
	                    // Null arguments match a parameterless method.
	                    handlerMethod.Invoke(null, null);
	                    return;
	                }
	                var target = weakTarget.Target;
	                if (target != null)
	                    handlerMethod.Invoke(target, null);
	            };
	    }
        #endregion
    }
}
