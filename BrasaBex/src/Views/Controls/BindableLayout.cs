/*
 * Each attached property forwards its new value directly to the matching
 * Xamarin.Forms.BindableLayout property on the same object. This class keeps its own copy of each
 * value, and the framework does the work of building the items.
 */
using System.Collections;
using Xamarin.Forms;

namespace BrasaBex.Views.Controls
{
    /// <summary>
    /// Attached ItemsSource and ItemTemplate for a layout, passed on to Xamarin.Forms'
    /// BindableLayout, which builds one child per item and follows collection changes.
    /// </summary>
    public static class BindableLayout
    {
        /// <summary>
        /// Registered as "ItemsSource" and owned by this class; a null value is passed on as null.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable), typeof(BindableLayout), null,
                propertyChanged: (bindable, oldValue, newValue) => Xamarin.Forms.BindableLayout.SetItemsSource(bindable, (IEnumerable)newValue));

        /// <summary>
        /// The cast also accepts a DataTemplateSelector, because that type derives from
        /// DataTemplate.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(BindableLayout), null,
                propertyChanged: (bindable, oldValue, newValue) => Xamarin.Forms.BindableLayout.SetItemTemplate(bindable, (DataTemplate)newValue));

        /// <summary>
        /// Reads this class's copy, not the framework's, so setting the framework property directly
        /// would leave the two values different.
        /// </summary>
        public static IEnumerable GetItemsSource(BindableObject bindable) => (IEnumerable)bindable.GetValue(ItemsSourceProperty);

        public static void SetItemsSource(BindableObject bindable, IEnumerable value) => bindable.SetValue(ItemsSourceProperty, value);

        public static DataTemplate GetItemTemplate(BindableObject bindable) => (DataTemplate)bindable.GetValue(ItemTemplateProperty);

        public static void SetItemTemplate(BindableObject bindable, DataTemplate value) => bindable.SetValue(ItemTemplateProperty, value);
    }
}
