/*
 * Creates the main view model with a file logger. It also copies the password box text into the
 * logon view model, because PasswordBox.Password cannot be bound.
 */
namespace Ixdalin.MapViewer.App.Wpf;

public partial class MainWindow : Window
{
	public MainWindow()
	{
		InitializeComponent();
		DataContext = new MainWindowViewModel(LoggerFactory.Create(), new SnackbarMessageQueue());
	}

	private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
		=> ((MainWindowViewModel)DataContext).LogonViewModel.Password = ((PasswordBox)sender).Password;
}
