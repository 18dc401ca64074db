// Stand-in for the MaterialDesignThemes package, which no registry here serves: the members Map View calls.
namespace MaterialDesignThemes.Wpf;

public interface ISnackbarMessageQueue
{
}

public class SnackbarMessageQueue : ISnackbarMessageQueue
{
}

public static class DialogHost
{
	public static Task<object> Show(object content, object dialogIdentifier)
	{
		new Window
		{
			Content = content,
			Owner = Application.Current.MainWindow,
			SizeToContent = SizeToContent.WidthAndHeight
		}.ShowDialog();
		return Task.FromResult<object>(null);
	}
}
