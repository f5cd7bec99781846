/*
 * Adds item binding to a FlexLayout. Each time ItemsSource is set, all children are removed and
 * rebuilt, with one view per item made from ItemTemplate and bound to that item.
 */
using System.Collections;
using Xamarin.Forms;

namespace BrasaBex.Views.Controls
{
    public class ExtendedFlexLayout : FlexLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(ExtendedFlexLayout), default(IEnumerable), propertyChanged: OnItemsSourceChanged);
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create("ItemTemplate", typeof(DataTemplate), typeof(ExtendedFlexLayout), default(DataTemplate));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        static void OnItemsSourceChanged(BindableObject bindable, object oldVal, object newVal)
        {
            var newValue = newVal as IEnumerable;
            var layout = (ExtendedFlexLayout)bindable;
            // Replacing the source drops every earlier child view. A null or non-enumerable value
            // leaves the layout empty.
            layout.Children.Clear();

            if (newValue != null)
                foreach (var item in newValue)
                {
                    layout.Children.Add(layout.CreateChildView(item));
                }
        }

        View CreateChildView(object item)
        {
            // The item is set as the template's own BindingContext before CreateContent, so the
            // new view takes it. ItemTemplate must be non-null whenever ItemsSource has items.
            ItemTemplate.SetValue(BindableObject.BindingContextProperty, item);
            // The template content must be a View, or the cast throws.
            return (View)ItemTemplate.CreateContent();
        }
    }
}
