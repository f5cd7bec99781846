// Stand-in for Prism.Core (not served here): an ICommand over an action and an optional
// can-execute test, re-evaluated when an observed property changes.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action executeMethod;
        private readonly Func<bool> canExecuteMethod;

        public DelegateCommand(Action executeMethod)
            : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            this.canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return canExecuteMethod();
        }

        public void Execute(object parameter)
        {
            executeMethod();
        }

        /// <summary>
        /// Raises CanExecuteChanged whenever the named property (e.g. <c>() => IsValid</c>) changes on
        /// its owner, which must implement INotifyPropertyChanged.
        /// </summary>
        public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            if (!(propertyExpression?.Body is MemberExpression member) || !(member.Member is PropertyInfo property))
            {
                throw new ArgumentException("The expression must name a property, e.g. () => IsValid.", nameof(propertyExpression));
            }

            var owner = member.Expression is ConstantExpression constant
                ? constant.Value
                : member.Expression == null
                    ? null
                    : Expression.Lambda<Func<object>>(Expression.Convert(member.Expression, typeof(object))).Compile()();

            if (!(owner is INotifyPropertyChanged notifier))
            {
                throw new ArgumentException($"The owner of {property.Name} does not implement INotifyPropertyChanged.", nameof(propertyExpression));
            }

            notifier.PropertyChanged += (sender, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == property.Name)
                {
                    CanExecuteChanged?.Invoke(this, EventArgs.Empty);
                }
            };

            return this;
        }
    }
}
