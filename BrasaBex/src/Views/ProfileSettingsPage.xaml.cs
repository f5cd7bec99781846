/*
 * Page deriving from BasePage; its constructor only loads the XAML-defined layout.
 */
namespace BrasaBex.Views {
	
	
	public partial class ProfileSettingsPage : BrasaBex.Views.BasePage {
		
		public ProfileSettingsPage() {
			// Builds the controls declared in the XAML markup before the page is used.
			this.InitializeComponent();
		}
	}
}
