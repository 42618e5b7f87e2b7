using System.Windows.Controls;

namespace evranex.com.magic.view
{
	/// <summary>
	/// Interaction logic for ErrorBox.xaml
	/// </summary>
	public partial class ErrorBox : UserControl
	{
		public ErrorBox()
		{
			// Loads the XAML; errorMsg stays null until this runs.
			InitializeComponent(  );
		}
	}
}
