/*
 * Wraps one value with a list of rules, its error messages and validity flags for binding. Setting
 * Value raises a change notification and then calls the single callback registered with
 * SetOnValueChanged. Validate checks every rule against the current value. IsValid starts true and
 * changes only when Validate runs or it is set directly. DisplayErrors is a separate switch that
 * Validate never touches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;

namespace BrasaBex.ViewModels.Validations
{
    public class ValidatableObject<T> : BindableBase, IValidity
    {
        private readonly List<IValidationRule<T>> validations;
        private List<string> errors;
        private T currentValue;
        private bool isValid;
        private bool displayErrors;
        /// <summary>
        /// Holds only one callback, so a later SetOnValueChanged replaces the earlier one.
        /// </summary>
        private Action OnValueChanged;

        public ValidatableObject()
        {
            isValid = true;
            errors = new List<string>();
            validations = new List<IValidationRule<T>>();
        }

        public ValidatableObject(T value) : this()
        {
            currentValue = value;
        }

        public ValidatableObject(params IValidationRule<T>[] rules) : this()
        {
            // Passing no rules leaves this the same as the parameterless constructor.
            validations.AddRange(rules);
        }

        public List<IValidationRule<T>> Validations => validations;

        public List<string> Errors { get => errors; private set => SetProperty(ref errors, value); }

        public T Value
        {
            get => currentValue;
            set
            {
                SetProperty(ref currentValue, value);
                // The callback runs even when SetProperty saw no change, so assigning the same
                // value still triggers it.
                OnValueChanged?.Invoke();
            }
        }

        public bool IsValid { get => isValid; set => SetProperty(ref isValid, value); }

        public bool DisplayErrors { get => displayErrors; set => SetProperty(ref displayErrors, value); }

        /// <summary>
        /// The old Errors list is cleared, then replaced with a new one, so bound views get a
        /// change notification.
        /// </summary>
        public bool Validate()
        {
            Errors.Clear();

            // Example: with two rules where only the second fails, Errors holds that rule's one
            // message and IsValid becomes false. With no rules, Errors is empty and the object is
            // valid.
            Errors = validations.Where(v => !v.Check(Value))
                .Select(v => v.ValidationMessage).ToList();
            IsValid = !Errors.Any();

            return IsValid;
        }

        /// <summary>
        /// Returns this so a registration can be chained onto construction.
        /// </summary>
        public ValidatableObject<T> SetOnValueChanged(Action onValueChanged)
        {
            OnValueChanged = onValueChanged;
            return this;
        }
    }
}
