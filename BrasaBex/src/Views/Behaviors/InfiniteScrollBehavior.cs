/*
 * Attaches to a ListView and runs LoadMoreCommand when a trigger row appears. In a flat IList
 * source the trigger is the last row; in a grouped source it is the row five from the end of the
 * last group. The behavior copies the list's BindingContext onto itself so that LoadMoreCommand
 * can bind against the same view model as the list. Handlers are added on attach and removed on
 * detach.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace BrasaBex.Views.Behaviors
{
    public class InfiniteScrollBehavior : Behavior<ListView>
    {
        /// <summary>
        /// Used only for grouped sources: with a last group of 12 rows, index 12 - 5 = 7 triggers,
        /// and a last group of fewer than 5 rows never triggers.
        /// </summary>
        private const int LoadMoreThreshold = 5;

        public static readonly BindableProperty LoadMoreCommandProperty = BindableProperty.Create("LoadMoreCommand", typeof(ICommand), typeof(InfiniteScrollBehavior), null, BindingMode.TwoWay);

        public ICommand LoadMoreCommand
        {
            get => GetValue(LoadMoreCommandProperty) as ICommand;
            set => SetValue(LoadMoreCommandProperty, value);
        }

        public ListView ListView { get; private set; }
        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            ListView = bindable;
            bindable.BindingContextChanged += OnListViewBindingContextChanged;
            bindable.ItemAppearing += OnListViewItemAppearing;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Without this copy, a binding on LoadMoreCommand would resolve against the behavior's
            // own context, which is never otherwise set.
            BindingContext = ListView.BindingContext;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.BindingContextChanged -= OnListViewBindingContextChanged;
            bindable.ItemAppearing -= OnListViewItemAppearing;
        }

        private void OnListViewBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        private void OnListViewItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Checked before IList, since a grouped source that is also an IList would otherwise
            // have its last group compared against row items.
            if (ListView.ItemsSource is System.Collections.Generic.IEnumerable<System.Collections.Generic.IEnumerable<object>> groupsSource)
            {
                // Grouped list view case
                var lastGroupSource = groupsSource.LastOrDefault();
                var itemIndex = lastGroupSource.Count() - LoadMoreThreshold;
                // The != here compares object references, so the appearing row must be the very
                // instance held in the source.
                if (itemIndex < 0 || (e.Item != lastGroupSource.ElementAt(itemIndex)))
                {
                    // We are not in the item to raise the event
                    return;
                }
            }
            else if (ListView.ItemsSource is System.Collections.IList listViewModels)
            {
                // Simple list view case
                if (e.Item != listViewModels[listViewModels.Count - 1])
                {
                    // we are not in the last item of list source
                    return;
                }
            }
            else
            {
                // Any other source type, including a null ItemsSource, never triggers loading.
                return;
            }
            InvokeCommand();
        }

        private void InvokeCommand()
        {
            // CanExecute is checked with a null parameter, so the command can refuse further
            // loads.
            if (LoadMoreCommand != null && LoadMoreCommand.CanExecute(null))
            {
                LoadMoreCommand.Execute(null);
            }
            
        }
    }
}
