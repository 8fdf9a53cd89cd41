// Stand-in for System.Windows.Interactivity's Behavior<T>: Attach hands the behavior its element
// (AssociatedObject) and calls OnAttached; Detach calls OnDetaching and lets the element go.
using System;
using System.Windows;

namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (AssociatedObject != null)
                throw new InvalidOperationException("The behavior is already attached to an element.");
            AssociatedObject = (T)dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        // Hooks for derived behaviors; the base has nothing to set up or release.
        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
