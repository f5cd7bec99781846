/*
 * A Grid that stacks a content view over a hidden actions view and slides the content left,
 * following swipe deltas, to uncover the actions. Gesture code calls OnSwipe with each delta.
 * TranslateLayouts keeps the content's TranslationX between minus its width and zero. On the call
 * marked ended, MoveToFinalState animates the content either open or back to rest. A new binding
 * context snaps it back at once. ContentView and ActionsView must both be set before any swipe,
 * because the adjustment methods use both without null checks.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BrasaBex.Extensions;
using Xamarin.Forms;

namespace BrasaBex.Views.Templates
{
    public class SwipeableView : Grid
    {
        private const int AnimationMs = 350;

        /// <summary>
        /// True only while the content sits left of its resting position. TranslateLayouts uses it
        /// to decide whether the actions are shown.
        /// </summary>
        public bool IsTranslationInitialized => _contentView.TranslationX < 0;

        public static readonly BindableProperty IsSwipeEnabledProperty =
            BindableProperty.Create(
                nameof(IsSwipeEnabled),
                typeof(bool),
                typeof(SwipeableView),
                true,
                BindingMode.TwoWay);

        public static readonly BindableProperty OnTappedCommandProperty =
            BindableProperty.Create(
                nameof(OnTappedCommand),
                typeof(ICommand),
                typeof(SwipeableView),
                null,
                BindingMode.TwoWay);

        public bool IsSwipeEnabled
        {
            get => (bool)GetValue(IsSwipeEnabledProperty);
            set => SetValue(IsSwipeEnabledProperty, value);
        }

        private View _contentView;
        private View _actionsView;

        public View ContentView
        {
            get => _contentView;
            set => AddContentView(value);
        }

        public View ActionsView
        {
            get => _actionsView;
            set => AddActionsView(value);
        }

        public ICommand OnTappedCommand
        {
            get => GetValue(OnTappedCommandProperty) as ICommand;
            set => SetValue(OnTappedCommandProperty, value);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A zero duration resets at once, so a view left open under the previous binding
            // context starts closed under the new one.
            MoveToDefaultState(true).FireAndForgetSafeAsync();
        }

        private void AddContentView(View view)
        {
            // Only the first assignment is kept; later ones are ignored and the first view stays
            // in Children.
            if (_contentView != null)
            {
                return;
            }

            _contentView = view;
            Children.Add(view);
        }

        private void AddActionsView(View view)
        {
            if (_actionsView != null)
            {
                return;
            }

            _actionsView = view;
            Children.Add(view);
            // Hidden until the content has been moved left.
            _actionsView.IsVisible = false;
        }

        public void OnSwipe(double amount, double velocity, bool ended = false)
        {
            if (!IsSwipeEnabled)
            {
                return;
            }

            // Negative velocity (leftward motion) counts as opening.
            TranslateLayouts(amount, ended, velocity < 0);
        }

        public void ExecuteOnTap()
        {
            OnTappedCommand?.Execute(null);
        }

        #region Adjustments

        private void TranslateLayouts(double amount, bool ended, bool isOpening = false)
        {
            // This reads the translation before the current delta is applied, so visibility
            // reflects the previous step.
            ActionsView.IsVisible = IsTranslationInitialized;

            var translationX = ContentView.TranslationX + amount;

            // Clamps to [-Width, 0]. With Width 300 and TranslationX -50, an amount of -280 gives
            // -330, which becomes -300. An amount of +80 gives 30, which becomes 0.
            ContentView.TranslationX = translationX < 0 ?
                                       translationX > ContentView.Width * -1 ?
                                       translationX :
                                       ContentView.Width * -1 : 0;

            if (ended)
            {
                MoveToFinalState(isOpening);
            }
        }

        /// <summary>
        /// Opens when the content's remaining visible width is less than the centre of the actions.
        /// With Width 300 and TranslationX -250 the distance is 50. With actions at X 200 and width
        /// 100 the centre is 250, so the view opens.
        /// </summary>
        private void MoveToFinalState(bool isOpening)
        {
            if (isOpening)
            {
                var distanceToActions = ContentView.TranslationX + ContentView.Width;
                var actionsCenter = ActionsView.X + ActionsView.Width / 2;

                if (Math.Abs(distanceToActions) < actionsCenter)
                {
                    MoveToOpenState().FireAndForgetSafeAsync();
                }
                else
                {
                    MoveToDefaultState().FireAndForgetSafeAsync();
                }
            }
            else
            {
                var distanceToActions = ContentView.TranslationX + ContentView.Width;
                var actionsCenter = ActionsView.X + ActionsView.Width / 2;

                if (Math.Abs(distanceToActions) < actionsCenter)
                {
                    MoveToOpenState().FireAndForgetSafeAsync();
                }
                else
                {
                    MoveToDefaultState().FireAndForgetSafeAsync();
                }
            }
        }

        private Task MoveToDefaultState(bool instantly = false)
        {
            // The instant case passes 0 ms, which the binding-context reset uses.
            return ContentView.TranslateTo(0, 0, (uint)(instantly ? 0 : AnimationMs), Easing.SpringOut);
        }

        private Task MoveToOpenState()
        {
            // With ActionsView.X 200, content width 300 and zero margins, this gives -100, so the
            // content's right edge lands at the actions' left edge.
            var translationValue = ActionsView.X - AnimationViewOffset();

            return ContentView.TranslateTo(translationValue, 0, AnimationMs, Easing.SpringOut);
        }

        private double AnimationViewOffset()
        {
            return ContentView.Width + ContentView.Margin.Left + ActionsView.Margin.Left;
        }

        #endregion
    }
}
