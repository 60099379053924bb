using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace WELVINIA.Infrastructure.MVVM
{
    /// <summary>
    /// Base class of the models and view models: raises PropertyChanged when a property changes.
    /// Serializable, so that the domain classes deriving from it go through BinaryFormatter.
    /// </summary>
    [Serializable]
    public abstract class BindableBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets the property and raises PropertyChanged when the value changes.
        /// </summary>
        /// <returns>True if the value changed.</returns>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (object.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Sets the property and raises PropertyChanged when the value changes.
        /// </summary>
        /// <returns>True if the value changed.</returns>
        protected bool SetProperty<T>(ref T storage, T value, Expression<Func<T>> property)
        {
            return this.SetProperty(ref storage, value, GetPropertyName(property));
        }

        /// <summary>
        /// Raises PropertyChanged for the given property.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Raises PropertyChanged for the property the expression names.
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            this.OnPropertyChanged(GetPropertyName(propertyExpression));
        }

        private static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            MemberExpression memberExpression = (MemberExpression)propertyExpression.Body;
            return memberExpression.Member.Name;
        }
    }
}
