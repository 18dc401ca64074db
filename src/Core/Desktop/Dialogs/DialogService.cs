/*
 * The about content is a padded text block showing the name and the entry assembly's version.
 */
namespace Ixdalin.MapView.Core.Desktop.Dialogs;

public class DialogService
{
}

public class AboutDialog : TextBlock
{
	public AboutDialog()
	{
		Text = "Map View " + Assembly.GetEntryAssembly().GetName().Version;
		Margin = new Thickness(24);
	}
}
