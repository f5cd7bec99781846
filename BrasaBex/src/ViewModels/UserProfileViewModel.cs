/*
 * Abstract base for forms that collect a user profile: salutation, names, email, phone, zip code
 * and country. Each text field is a ValidatableObject whose value changes call OnValueChanged,
 * which re-runs every check and updates IsValid. Salutation and Country reach the same path
 * through SetAndValidateProperty. The per-field Validate commands also turn on error display for
 * their own field. On navigation the country list is loaded and CountriesLoaded is raised, and
 * subclasses read the entered data through GetUserProfile.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using BrasaBex.Analytics;
using BrasaBex.Common;
using BrasaBex.Models;
using BrasaBex.Repository.Models;
using BrasaBex.Services;
using BrasaBex.ViewModels.Validations;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace BrasaBex.ViewModels
{
    public abstract class UserProfileViewModel : ViewModelBase
    {
        private readonly ICountryService countryService;

        /// <summary>
        /// Holds the result of PerformValidations and is recomputed on every field change.
        /// </summary>
        private bool isValid;
        private string salutation;
        /// <summary>
        /// The fields exist from construction so that AddValidations, called in the constructor,
        /// can attach rules and callbacks. An instance assigned later through a property setter
        /// gets neither, and Validatables keeps the old instance.
        /// </summary>
        private ValidatableObject<string> phoneNumber = new ValidatableObject<string>();
        private ValidatableObject<string> firstName = new ValidatableObject<string>();
        private ValidatableObject<string> lastName = new ValidatableObject<string>();
        private ValidatableObject<string> zipCode = new ValidatableObject<string>();
        private ValidatableObject<string> email = new ValidatableObject<string>();
        private Country country;
        private List<Country> countries;

        public UserProfileViewModel(INavigationService navigationService, ICountryService countryService, IConnectivityService connectivityService, IAnalytics analytics)
         : base(navigationService, connectivityService, analytics)
        {
            this.countryService = countryService;

            ValidateEmailCommand = new DelegateCommand(() => ValidateEmail());
            ValidatePhoneNumberCommand = new DelegateCommand(() => ValidatePhoneNumber());
            ValidateFirstNameCommand = new DelegateCommand(() => ValidateFirstName());
            ValidateLastNameCommand = new DelegateCommand(() => ValidateLastName());
            ValidateZipCodeCommand = new DelegateCommand(() => ValidateZipCode());

            // This is a virtual call from the constructor, so a subclass override runs before the
            // subclass's own constructor body and can't rely on fields that body sets.
            AddValidations();
        }

        public event EventHandler? CountriesLoaded;

        /// <summary>
        /// Set in AddValidations. It lists only the five text fields, not Salutation or Country.
        /// </summary>
        protected IList<ValidatableObject<string>> Validatables { get; private set; }

        public ICommand ValidateEmailCommand { get; private set; }

        public ICommand ValidatePhoneNumberCommand { get; private set; }

        public ICommand ValidateFirstNameCommand { get; private set; }

        public ICommand ValidateLastNameCommand { get; private set; }

        public ICommand ValidateZipCodeCommand { get; private set; }

        public bool IsValid
        {
            get { return isValid; }
            set { SetProperty(ref isValid, value); }
        }

        public string Salutation
        {
            get => salutation;
            // Unlike the text fields, assigning this property revalidates the form directly
            // through SetAndValidateProperty.
            set => SetAndValidateProperty(ref salutation, value);
        }

        public ValidatableObject<string> PhoneNumber
        {
            get => phoneNumber;
            set => SetProperty(ref phoneNumber, value);
        }

        public ValidatableObject<string> FirstName
        {
            get => firstName;
            set => SetProperty(ref firstName, value);
        }

        public ValidatableObject<string> LastName
        {
            get => lastName;
            set => SetProperty(ref lastName, value);
        }

        public ValidatableObject<string> ZipCode
        {
            get => zipCode;
            set => SetProperty(ref zipCode, value);
        }

        public ValidatableObject<string> Email
        {
            get => email;
            set => SetProperty(ref email, value);
        }

        public List<Country> Countries
        {
            get => countries;
            set => SetProperty(ref countries, value);
        }

        public Country Country
        {
            get => country;
            // Setting this revalidates the form, but PerformValidations does not check Country.
            set => SetAndValidateProperty(ref country, value);
        }

        public List<string> Salutations => Constants.Salutations;

        /// <summary>
        /// Because this is async void, the caller cannot await it, so country-loading failures are
        /// caught and logged here. The base call, which may track the screen, runs before the load
        /// starts.
        /// </summary>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            try
            {
                await FillCountryCodePicker();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private async Task FillCountryCodePicker()
        {
            var countries = await countryService.GetCountriesListAsync();

            // Copying into a new List gives the setter a new reference, so it raises a change
            // notification on every load.
            Countries = new List<Country>(countries);

            // Raised only after Countries is set, so handlers can read the list. It is not raised
            // if the load throws.
            CountriesLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Assumes every text field holds a value and Country is set; Trim on a null Value, or
        /// reading a null Country, throws NullReferenceException. SignUpDate is stamped with the
        /// current UTC time on each call.
        /// </summary>
        protected UserProfile GetUserProfile() => new UserProfile
        {
            Salutation = Salutation,
            Email = Email.Value.Trim(),
            FirstName = FirstName.Value.Trim(),
            LastName = LastName.Value.Trim(),
            PhoneNumber = PhoneNumber.Value.Trim(),
            ZipCode = ZipCode.Value.Trim(),
            RegionCode = Country.RegionCode,
            SignUpDate = DateTime.UtcNow,
        };

        /// <summary>
        /// Rules are attached before the value-change callbacks, so a change that triggers
        /// revalidation already has rules to run.
        /// </summary>
        protected virtual void AddValidations()
        {
            email.Validations.Add(new IsEmailValidRule(Strings.PleaseEnterValidEmail));
            phoneNumber.Validations.Add(new IsNotNullOrWhitespacesRule<string>(
                 string.Format(Strings.PleaseEnterYour, Strings.MobilePhoneNumber.ToLower())));
            firstName.Validations.Add(new IsNotNullOrWhitespacesRule<string>(
                string.Format(Strings.PleaseEnterYour, Strings.FirstName.ToLower())));
            lastName.Validations.Add(new IsNotNullOrWhitespacesRule<string>(
                string.Format(Strings.PleaseEnterYour, Strings.LastName.ToLower())));
            zipCode.Validations.Add(new IsNotNullOrWhitespacesRule<string>(
               string.Format(Strings.PleaseEnterYour, Strings.ZipCode.ToLower())));

            // From here on, any assignment to these fields' Value revalidates the whole form.
            email.SetOnValueChanged(OnValueChanged);
            phoneNumber.SetOnValueChanged(OnValueChanged);
            firstName.SetOnValueChanged(OnValueChanged);
            lastName.SetOnValueChanged(OnValueChanged);
            zipCode.SetOnValueChanged(OnValueChanged);

            Validatables = new List<ValidatableObject<string>>
            {
                firstName,
                lastName,
                email,
                phoneNumber,
                zipCode
            };
        }

        protected virtual bool PerformValidations()
        {
            // The non-short-circuit & makes every field's Validate run even after one fails, so
            // each field's Errors and IsValid are refreshed. Example: an empty first name and a
            // bad email both get their errors in a single pass. Salutation only has to be
            // non-null.
            return Salutation != null &
                   email.Validate() &
                   phoneNumber.Validate() &
                   firstName.Validate() &
                   lastName.Validate() &
                   zipCode.Validate();
        }

        protected virtual void OnValueChanged()
        {
            ValidateRules();
        }

        private void ValidateRules()
        {
            IsValid = PerformValidations();
        }

        /// <summary>
        /// Validate alone updates the errors without showing them. This helper also sets
        /// DisplayErrors to true for the field, and nothing here sets it back.
        /// </summary>
        protected bool ValidateAndDisplayErrors<T>(ValidatableObject<T> validatableObject)
        {
            var result = validatableObject.Validate();
            validatableObject.DisplayErrors = true;
            return result;
        }

        /// <summary>
        /// Sets the value and then revalidates the whole form. OnValueChanged runs even when
        /// SetProperty found the value unchanged.
        /// </summary>
        protected void SetAndValidateProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            SetProperty(ref storage, value, propertyName);
            OnValueChanged();
        }

        private bool ValidateEmail() => ValidateAndDisplayErrors(email);

        private bool ValidatePhoneNumber() => ValidateAndDisplayErrors(phoneNumber);

        private bool ValidateFirstName() => ValidateAndDisplayErrors(firstName);

        private bool ValidateLastName() => ValidateAndDisplayErrors(lastName);

        private bool ValidateZipCode() => ValidateAndDisplayErrors(zipCode);
    }
}
