/*
 * A StackLayout whose children come from its paired XAML, and which exposes a bindable ReadOnly
 * flag that pages can set or bind.
 */
using BrasaBex.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrasaBex.Views.Templates
{
    public partial class UserProfileFields: StackLayout
    {
        public static readonly BindableProperty ReadOnlyProperty = BindableProperty.Create(nameof(ReadOnly), typeof(bool), typeof(UserProfileFields));
        /// <summary>
        /// Reads and writes go through ReadOnlyProperty, so values set from code, bindings or
        /// styles share one store.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return (bool)GetValue(ReadOnlyProperty);
            }
            set
            {
                SetValue(ReadOnlyProperty, value);
            }
        }

        public UserProfileFields()
        {
            // Builds the children declared in the XAML markup. Without this call the layout stays
            // empty.
            InitializeComponent();
        }
    }
}
