// Stands in for Xamarin.CommunityToolkit's XAML namespace (the Xamarin.CommunityToolkit package):
// maps http://xamarin.com/schemas/2020/toolkit to the namespaces of the toolkit stand-ins the
// app's XAML names.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Converters")]
