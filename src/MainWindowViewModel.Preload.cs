/*
 * Lists the logon preload steps in run order: permission check, extension setup, scenes, each
 * editor list, then notifications. LogonAsync awaits them one at a time, so the lists load after
 * the scenes.
 */
namespace Ixdalin.MapViewer.App.Wpf.ViewModels;

public partial class MainWindowViewModel
{
	private IEnumerable<Func<Task>> GetPreloadTasks()
	{
		yield return CheckPermissionsAsync;
		yield return InitializeExtensionManager;
		yield return SceneListViewModel.ReloadAsync;
		foreach (var list in EditorViewModel.Lists)
		{
			yield return list.ReloadAsync;
		}

		yield return _notificationManager.InitializeAsync;
	}
}
