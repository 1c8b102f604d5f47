/*
 * Base for view models that raise PropertyChanged. A change can be reported by string or by a
 * lambda that names the property. SetField stores a value and reports it, plus any dependent
 * properties, only when the value actually changes. Every path ends in the virtual
 * RaisePropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace OBDAVIAWizard.ViewModel
{
    //Generalization of NotifyPropertyChanged.
    [Magic]
    public abstract class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        // for simpler cases (e.g property of the derived class)

        protected virtual void RaisePropertyChanged(string propName)
        {
            // Copying to a local keeps the null check and the call on the same delegate, even if a
            // handler unsubscribes in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propName));
        }

        protected void OnPropertyChanged(string propName)
        {
            // Routes through the virtual method so an override sees string-based and lambda-based
            // notifications alike.
            RaisePropertyChanged(propName);
        }

        // For property defined in this class to notify subscribers
        // this.OnPropertyChanged(() => propertyDefinedInThisClass);

        protected void OnPropertyChanged<T>(Expression<Func<T>> selectorExpression)
        {
            if (selectorExpression == null)
                throw new ArgumentNullException("selectorExpression");
            MemberExpression body = selectorExpression.Body as MemberExpression;
            if (body == null)
            {
                // A value-type property read through Func<object>, as in SetField's extra
                // selectors, is wrapped in a Convert node; unwrapping it reaches the member.
                UnaryExpression ue = selectorExpression.Body as UnaryExpression;
                if (ue != null)
                    body = ue.Operand as MemberExpression;
            }
            if (body == null)
                throw new ArgumentException("The body must be a member expression");
            // Only the member name is used: () => Name raises "Name".
            OnPropertyChanged(body.Member.Name);
        }

        protected void SetField<T>(ref T field, T value, Expression<Func<T>> selectorExpression, params Expression<Func<object>>[] additonal)
        {
            // When the value is equal by the default comparer, nothing is assigned and no
            // notification is raised, not even for the additional selectors.
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            OnPropertyChanged(selectorExpression);
            // Dependent properties are reported after the main one, in the order they were passed.
            foreach (var exp in additonal)
            {
                OnPropertyChanged(exp);
            }
        }
    }

}
