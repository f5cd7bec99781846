/*
 * Defines two attached boolean properties, UseSafeArea and UseTopSafeArea, each false by default,
 * which XAML can set on any bindable object through the static Get and Set pairs.
 */
using Xamarin.Forms;

namespace BrasaBex.Forms.Controls
{
    public class Page
    {
        /// <summary>
        /// XAML resolves each attached property through its Property field and its static Get and
        /// Set methods, so renaming just one of them breaks markup that uses it.
        /// </summary>
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.CreateAttached("UseSafeArea", typeof(bool), typeof(Page), false);
        public static bool GetUseSafeArea(BindableObject bindable) => (bool) bindable.GetValue(UseSafeAreaProperty);
        public static void SetUseSafeArea(BindableObject bindable, bool useSafeArea) => bindable.SetValue(UseSafeAreaProperty, useSafeArea);

        public static readonly BindableProperty UseTopSafeAreaProperty = BindableProperty.CreateAttached("UseTopSafeArea", typeof(bool), typeof(Page), false);
        public static bool GetUseTopSafeArea(BindableObject bindable) => (bool) bindable.GetValue(UseTopSafeAreaProperty);
        public static void SetUseTopSafeArea(BindableObject bindable, bool useSafeArea) => bindable.SetValue(UseTopSafeAreaProperty, useSafeArea);
    }
}
