/*
 * Turns horizontal drags on a SwipeableView into swipe updates, and plain touches into taps. A
 * drag becomes a swipe only once its horizontal movement is larger than its vertical movement and
 * passes the system touch slop. From then on, each move reports the change in dp, and the release
 * reports the velocity. While a swipe is tracked, ancestors are told not to intercept touches, and
 * pull-to-refresh on an enclosing ListView is switched off. Both are restored when the gesture
 * ends.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using BrasaBex.Droid.Renderers;
using BrasaBex.Views.Templates;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(SwipeableView), typeof(SwipeableViewRenderer))]
namespace BrasaBex.Droid.Renderers
{
    public class SwipeableViewRenderer : ViewRenderer
    {
        private SwipeableView SwipeableView => Element as SwipeableView;

        private int touchSlop;
        /// <summary>
        /// Raw screen coordinates from the last event used. Each move is measured from these.
        /// </summary>
        private double previousX, previousY;
        /// <summary>
        /// Set once a drag has been recognised as a horizontal swipe. Reset on every down event.
        /// </summary>
        private bool isTracking;
        /// <summary>
        /// The ListView's pull-to-refresh setting as first seen, restored when a swipe ends. Read
        /// only once.
        /// </summary>
        private bool? isPullToRefreshEnabled;
        private VelocityTracker velocityTracker;

        public SwipeableViewRenderer(Context context) : base(context)
        {
            // Touch slop in pixels: the distance a finger can move before the movement counts as a
            // drag.
            touchSlop = ViewConfiguration.Get(Context).ScaledTouchSlop;
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // Also tracks gestures that pass on to child views. The base result still decides
            // whether touches are intercepted.
            HandleTouch(ev);
            return base.OnInterceptTouchEvent(ev);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            return HandleTouch(e);
        }

        private bool HandleTouch(MotionEvent e)
        {
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    // Returning true on down keeps the move and up events coming to this view.
                    return OnActionDown(e);
                case MotionEventActions.Move:
                    return OnActionMove(e);
                case MotionEventActions.Up:
                    return OnActionFinish(e);
                case MotionEventActions.Cancel:
                    // A cancel ends a swipe like an up does, but it never counts as a tap.
                    return OnActionFinish(e);
                default:
                    return false;
            }
        }

        private bool OnActionFinish(MotionEvent e)
        {
            var velocity = this.velocityTracker?.GetXVelocity(e.GetPointerId(e.ActionIndex));
            // GetXVelocity returns pixels per millisecond, given the units of 1 set in
            // OnActionMove. This converts it to dp, and to 0 when there is no tracker.
            var adjustedVelocity = Context.FromPixels(velocity ?? 0);

            RecycleVelocityTracker();
            if (isTracking)
            {
                // The final call passes no distance, only the release velocity, with the flag set
                // to mark the end of the swipe.
                SwipeableView.OnSwipe(0, adjustedVelocity, true);
                DisallowInterceptTouchEvent(false);
                return true;
            }
            else
            {
                if (e.Action == MotionEventActions.Up)
                {
                    SwipeableView.ExecuteOnTap();
                }
            }

            return false;
        }

        private bool OnActionMove(MotionEvent e)
        {
            velocityTracker?.AddMovement(e);
            // A units value of 1 gives the velocity in pixels per millisecond.
            velocityTracker?.ComputeCurrentVelocity(1);

            var distanceX = e.RawX - previousX;
            var distanceY = e.RawY - previousY;

            if (isTracking)
            {
                // Reports only the distance since the previous move, in dp, not the total distance
                // since the down event.
                SwipeableView.OnSwipe(Context.FromPixels(distanceX), 0, false);

                previousX = e.RawX;
                previousY = e.RawY;
                return true;
            }
            else if (Math.Abs(distanceX) > Math.Abs(distanceY) && Math.Abs(distanceX) > touchSlop)
            {
                DisallowInterceptTouchEvent(true);

                isTracking = true;
                previousX = e.RawX;
                previousY = e.RawY;
                return true;
            }

            return false;
        }

        private bool OnActionDown(MotionEvent e)
        {
            if (velocityTracker == null)
            {
                // Reuses the existing tracker when there is one. A tracker is released only at the
                // end of a gesture or on dispose.
                velocityTracker = VelocityTracker.Obtain();
            }
            else
            {
                velocityTracker.Clear();
            }

            velocityTracker.AddMovement(e);

            previousX = e.RawX;
            previousY = e.RawY;
            isTracking = false;
            return true;
        }

        private void RecycleVelocityTracker()
        {
            velocityTracker?.Recycle();
            velocityTracker = null;
        }

        private void DisallowInterceptTouchEvent(bool disallow)
        {
            // Tells the direct parent, and through Android's chain every ancestor above it, not to
            // intercept.
            Parent.RequestDisallowInterceptTouchEvent(disallow);

            // The enclosing ListViewRenderer is expected exactly five parents up. At any other
            // depth only the direct parent is told.
            if (!(Parent?.Parent?.Parent?.Parent?.Parent is ListViewRenderer listViewRenderer))
            {
                return;
            }

            if (!isPullToRefreshEnabled.HasValue)
            {
                isPullToRefreshEnabled = listViewRenderer.Element.IsPullToRefreshEnabled;
            }

            listViewRenderer.RequestDisallowInterceptTouchEvent(disallow);

            // While a swipe is in progress, pull-to-refresh is off. Afterwards it returns to its
            // first-seen value, so a ListView that had it off stays off.
            listViewRenderer.Element.IsPullToRefreshEnabled = !disallow && isPullToRefreshEnabled.Value;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // Returns the tracker so it can be reused, and clears the field so it is not used
                // again.
                RecycleVelocityTracker();
            }
        }
    }
}
