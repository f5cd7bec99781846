/*
 * Slides the inner BackgroundLoadingGrid into place or away whenever the bindable IsRunning flag
 * changes. Setting IsRunning, either directly or through its two-way binding, calls
 * OnIsRunningChanged, which starts a 300 ms eased translation of that grid.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrasaBex.Views.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BackgroundActivityIndicator : Grid
	{
		public BackgroundActivityIndicator()
		{
			InitializeComponent();
		}

		#region Public Properties

		/// <summary>
		/// Defaults to false and binds two-way, so a view model can both drive and observe it.
		/// </summary>
		public static readonly BindableProperty IsRunningProperty =
			BindableProperty.Create(
			nameof(IsRunning),
			typeof(bool),
			typeof(BackgroundActivityIndicator),
			false,
			BindingMode.TwoWay,
			propertyChanged: OnIsRunningChanged);

		public bool IsRunning
		{
			get { return (bool)GetValue(IsRunningProperty); }
			set { SetValue(IsRunningProperty, value); }
		}

		#endregion	

		#region Private Methods

		private static void OnIsRunningChanged(
			BindableObject bindable,
			object oldValue,
			object newValue)
		{
			if (oldValue != newValue)
			{
				switch ((bool)newValue)
				{
					case true:

						var showingIndicator = (BackgroundActivityIndicator)bindable;
						// True returns the grid to its unshifted position (Y offset 0); the
						// animation is started but not awaited.
						showingIndicator.BackgroundLoadingGrid.TranslateTo(0, 0, 300, Easing.CubicInOut);

						break;

					case false:

						var hidingIndicator = (BackgroundActivityIndicator)bindable;
						// False shifts the grid 40 units down from its resting position.
						hidingIndicator.BackgroundLoadingGrid.TranslateTo(0, 40, 300, Easing.CubicInOut);

						break;
				}
			}
		}

		#endregion
	}
}
