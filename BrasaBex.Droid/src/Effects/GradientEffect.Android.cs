/*
 * Paints a multi-color linear gradient behind a view, with the colors, orientation, bounds and
 * corner radius read from attached properties on the element. An ImageView gets a top-to-bottom
 * GradientDrawable as its foreground. A view group instead gets an extra child view at index 0, so
 * it sits behind the other children; its PaintDrawable uses a shader factory that builds the
 * gradient for the drawable's current size. Relevant property changes, size changes and a renderer
 * change rebuild the gradient on the main thread. Detaching clears the effect reference first,
 * which sends the view-group path into its removal branch.
 */
using System.ComponentModel;
using System.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Renderscripts;
using Android.Util;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;
using Element = Xamarin.Forms.Element;
using View = Android.Views.View;
using Orientation = Android.Graphics.Drawables.GradientDrawable.Orientation;
using Android.App;
using BrasaBex.Droid.Effects;

[assembly:ExportEffect(typeof(GradientEffect), nameof(GradientEffect))]

namespace BrasaBex.Droid.Effects
{
    public class GradientEffect : PlatformEffect
    {
        /// <summary>
        /// Name of the element property raised when its platform renderer changes; the gradient is
        /// rebuilt then too.
        /// </summary>
        private const string PlatformRendererProperty = "Renderer";

        /// <summary>
        /// Non-null while attached; null makes UpdateViewGroupGradient tear down the gradient view.
        /// </summary>
        private BrasaBex.Views.Effects.GradientEffect? gradientEffect;
        /// <summary>
        /// Created once per attachment and reused; its null state also marks whether the gradient
        /// view exists.
        /// </summary>
        private PaintDrawable? paintDrawable;
        private View? gradientView;
        private Bitmap? originalBitmap;

        protected override void OnAttached()
        {
            gradientEffect = (BrasaBex.Views.Effects.GradientEffect?)Element.Effects.FirstOrDefault(e => e is BrasaBex.Views.Effects.GradientEffect);
            UpdateGradient();
        }

        protected override void OnDetached()
        {
            // Cleared before the update so that UpdateViewGroupGradient takes its removal branch.
            gradientEffect = null;
            try
            {
                UpdateGradient();
            }
            catch(System.ObjectDisposedException)
            {
                // Do nothing, View was already disposed.
            }
        }

        protected override void OnElementPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(args);

            // Size changes are included because the gradient view's bounds are computed from the
            // group's width and height.
            if (args.PropertyName == BrasaBex.Views.Effects.GradientEffect.ColorsProperty.PropertyName
            ||  args.PropertyName == BrasaBex.Views.Effects.GradientEffect.OrientationProperty.PropertyName
            ||  args.PropertyName == BrasaBex.Views.Effects.GradientEffect.BoundsProperty.PropertyName
            ||  args.PropertyName == BrasaBex.Views.Effects.GradientEffect.RadiusProperty.PropertyName
            ||  args.PropertyName == VisualElement.WidthProperty.PropertyName
            ||  args.PropertyName == VisualElement.HeightProperty.PropertyName
            ||  args.PropertyName == PlatformRendererProperty)
            {
                // Posted to the main thread because the update creates, positions or removes
                // Android views.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        UpdateGradient();
                    }
                    catch (System.ObjectDisposedException e)
                    {
                        System.Console.WriteLine($"Cannot update gradient on this view. Error: {e.Message}");
                    }
                });
            }
        }

        private void UpdateGradient()
        {
            // ImageViews are handled separately through their foreground, so no extra child view
            // is added to them.
            if (Control is ImageView)
            {
                UpdateImageViewGradient();
                return;
            }

            // Falls back to the container when the control is null or not a view group.
            if ((Control ?? Container) is ViewGroup vg)
            {
                UpdateViewGroupGradient(vg);
            }
        }

        private void UpdateImageViewGradient()
        {
            var colorList = BrasaBex.Views.Effects.GradientEffect.GetColors(Element);
            // With no colors the foreground is left as it was.
            if (colorList.Any())
            {
                // Android stores colors as packed ARGB integers, so each Forms color is converted
                // and cast.
                int[] colors = colorList.Select(color => (int)color.ToAndroid()).ToArray();

                GradientDrawable gradient = new GradientDrawable(Orientation.TopBottom, colors);
                var corner = BrasaBex.Views.Effects.GradientEffect.GetRadius(Element);
                
                // The radius is passed as given; Android reads this value in pixels.
                gradient.SetCornerRadius((float)corner);
                Control.Foreground = gradient;
            }
        }

        private void UpdateViewGroupGradient(ViewGroup viewGroup)
        {
            if (gradientEffect is not null)
            {
                DisplayMetrics metrics = Android.App.Application.Context.Resources.DisplayMetrics;

                if (paintDrawable == null)
                {
                    paintDrawable = new PaintDrawable
                    {
                        Shape = new RectShape()
                    };
                    // The factory builds a LinearGradient whenever the drawable is resized, so the
                    // gradient always covers the drawable's current size.
                    paintDrawable.SetShaderFactory(new GradientFactory(Element));

                    /* This is the view that will paint the gradient, since we cannot paint viewGroup.Background directly */
                    gradientView = new View(viewGroup.Context);

                    double radius = BrasaBex.Views.Effects.GradientEffect.GetRadius(Element);
                    // A radius of zero or less leaves square corners.
                    if (radius > 0)
                    {
                        // Converts the radius from dp to pixels; for example 8 dp at density 2
                        // becomes 16 px.
                        float radiusDpSize = TypedValue.ApplyDimension(ComplexUnitType.Dip, (float)radius, metrics);
                        paintDrawable.SetCornerRadius(radiusDpSize);
                    }
                    gradientView.Background = paintDrawable;

                    // Index 0 keeps the gradient behind the group's existing children.
                    viewGroup.AddView(gradientView, 0);
                }

                // Uses the group's whole area, in the group's own coordinates, as the default area
                // for the gradient.
                Rect rectangle = new Rect(0, 0, viewGroup.Width, viewGroup.Height);

                // An empty rectangle means the group has no size yet, so the gradient view is not
                // positioned until a later width or height change.
                if (!rectangle.IsEmpty)
                {
                    Rectangle bounds = BrasaBex.Views.Effects.GradientEffect.GetBounds(Element);
                    if (!bounds.IsEmpty)
                    {
                        // Turns the bounds into pixels inside the group; see
                        // RectangleExtensions.ToRect for how proportional and absolute values are
                        // mixed.
                        rectangle = bounds.ToRect(rectangle, metrics);
                    }

                    // Sets the layout edges directly instead of going through layout parameters.
                    gradientView.Left = rectangle.Left;
                    gradientView.Top = rectangle.Top;
                    gradientView.Right = rectangle.Right;
                    gradientView.Bottom = rectangle.Bottom;
                }
            }
            else
            {
                // Removal only runs when a gradient view was created, so a second detach does
                // nothing.
                if (paintDrawable != null)
                {
                    viewGroup?.RemoveView(gradientView);

                    gradientView.Background = null;
                    gradientView.Dispose();
                    gradientView = null;

                    paintDrawable.Dispose();
                    paintDrawable = null;
                }
            }
        }

        /// <summary>
        /// Supplies the shader for the PaintDrawable, reading the element's current colors and
        /// orientation each time it is asked.
        /// </summary>
        class GradientFactory : ShapeDrawable.ShaderFactory
        {
            public GradientFactory(Element element)
            {
                Element = element;
            }

            Element Element { get; }

            /// <summary>
            /// Called whenever the drawable's size changes; the orientation's 0..1 points are
            /// scaled to pixels. For example Diagonal on 200x100 runs from (0,0) to (200,100).
            /// </summary>
            public override Shader? Resize(int width, int height)
            {
                // Colors are taken from the element at resize time, not when the factory is
                // created.
                var colors = BrasaBex.Views.Effects.GradientEffect.GetColors(Element);
                return new LinearGradient(
                    BrasaBex.Views.Effects.GradientEffect.GetOrientation(Element).ToStartPoint().X * width,
                    BrasaBex.Views.Effects.GradientEffect.GetOrientation(Element).ToStartPoint().Y * height,
                    BrasaBex.Views.Effects.GradientEffect.GetOrientation(Element).ToEndPoint().X * width,
                    BrasaBex.Views.Effects.GradientEffect.GetOrientation(Element).ToEndPoint().Y * height,
                    colors.Select(c => c.ToAndroid().ToArgb()).ToArray(),
                    positions: null,
                    Shader.TileMode.Clamp
                );
            }
        }
    }
}
