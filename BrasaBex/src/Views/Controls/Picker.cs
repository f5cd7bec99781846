using System;
using Xamarin.Forms;

namespace BrasaBex.Views.Controls
{
    /// <summary>
    /// Picker with a colour for its placeholder (the Title shown while nothing is picked); the
    /// platform renderer opens the options when OnShowOptions is raised.
    /// </summary>
    public class Picker : Xamarin.Forms.Picker
    {
        public static readonly BindableProperty PlaceholderColorProperty =
            BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(Picker), Color.Default);

        public Color PlaceholderColor
        {
            get => (Color)GetValue(PlaceholderColorProperty);
            set => SetValue(PlaceholderColorProperty, value);
        }

        public event EventHandler OnShowOptions;
    }
}
