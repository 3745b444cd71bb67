// Stand-in for the DevExpress MVVM library: BindableBase, property storage with change notification.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace DevExpress.Mvvm
{
    /// <summary>
    /// INotifyPropertyChanged with values kept in a dictionary by property name, read and written
    /// through expressions naming the property: <c>GetProperty(() => Name)</c>.
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> propertyBag = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected T GetProperty<T>(Expression<Func<T>> expression)
        {
            string name = GetPropertyName(expression);
            lock (propertyBag)
            {
                return propertyBag.TryGetValue(name, out object value) ? (T)value : default(T);
            }
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged when it differs from the stored one; returns
        /// whether it changed.
        /// </summary>
        protected bool SetProperty<T>(Expression<Func<T>> expression, T value)
        {
            string name = GetPropertyName(expression);
            lock (propertyBag)
            {
                T current = propertyBag.TryGetValue(name, out object stored) ? (T)stored : default(T);
                if (EqualityComparer<T>.Default.Equals(current, value))
                {
                    return false;
                }
                propertyBag[name] = value;
            }
            RaisePropertyChanged(name);
            return true;
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        internal static string GetPropertyName<T>(Expression<Func<T>> expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException(nameof(expression));
            }
            Expression body = expression.Body;
            while (body is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
            {
                body = unary.Operand;
            }
            if (body is MemberExpression member)
            {
                return member.Member.Name;
            }
            throw new ArgumentException("The expression must name a property, as in () => Name.", nameof(expression));
        }
    }
}
