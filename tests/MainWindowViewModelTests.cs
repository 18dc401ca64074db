/*
 * End-to-end tests. Each one starts a Python test server on port 5080 over a copied data file and
 * builds the view model on its own dispatcher thread. It then drives logon, navigation, edit mode
 * and reload through commands. Edits to the data file between steps change what the server
 * returns.
 */
namespace Ixdalin.MapViewer.App.Wpf.Tests;

public class MainWindowViewModelTests
{
	[Fact]
	public Task AdminLogsOnNavigatesEditsAndIsLoggedOffWhenTheServerForgetsHim() => Run(async (viewModel, dataFile) =>
	{
		await LogonAsync(viewModel, "admin", "wrong");
		Assert.NotNull(viewModel.LogonViewModel.ErrorMessage);
		await LogonAsync(viewModel, "admin", "admin");
		var scenes = viewModel.SceneListViewModel;
		Assert.Equal("Site", scenes.SelectedScene.Name);
		Assert.All(viewModel.EditorViewModel.Lists, list => Assert.NotEmpty(list.Items));
		Assert.False(viewModel.SelectPreviousSceneCommand.CanExecute(null));
		// Moving from Site to the second scene pushes Site onto the back history, which is why
		// back and then forward give Site and Hall.
		scenes.SelectedScene = scenes.Scenes[1];
		await viewModel.SelectPreviousSceneCommand.ExecuteAsync();
		Assert.Equal("Site", scenes.SelectedScene.Name);
		await viewModel.SelectNextSceneCommand.ExecuteAsync();
		Assert.Equal("Hall", scenes.SelectedScene.Name);
		await viewModel.SelectHomeSceneCommand.ExecuteAsync();
		Assert.Equal("Site", scenes.SelectedScene.Name);
		// Entering edit mode disables back navigation, and leaving it enables back navigation
		// again.
		viewModel.ToggleEditModeCommand.Execute(null);
		Assert.Equal(EditMode.Default, EditModeManager.EditMode);
		Assert.False(viewModel.SelectPreviousSceneCommand.CanExecute(null));
		viewModel.ToggleEditModeCommand.Execute(null);
		Assert.True(viewModel.SelectPreviousSceneCommand.CanExecute(null));
		EditModeManager.EditMode = EditMode.AddingNewIntrusionAreaMapPolygon;
		Assert.True(viewModel.InPolygonDrawingMode);
		// Renaming the admin entry removes that account from the data file. The reload then gets
		// an unauthorized reply, and the exception policy forces a logoff.
		File.WriteAllText(dataFile, File.ReadAllText(dataFile).Replace("\"admin\": {", "\"former\": {"));
		await viewModel.ReloadCommand.ExecuteAsync();
		// After the forced logoff, the view is expected back at index 0 with every list emptied.
		Assert.Equal(0, viewModel.SelectedIndex);
		Assert.All(viewModel.EditorViewModel.Lists, list => Assert.Empty(list.Items));
		await LogonAsync(viewModel, "guest", "guest");
		// Logon as guest must fail, so LogonAsync ends the session and Current stays null.
		Assert.Null(Session.Current);
	});

	[Fact]
	public Task ViewerMayNotEditAndReloadShowsChangedData() => Run(async (viewModel, dataFile) =>
	{
		await LogonAsync(viewModel, "viewer", "viewer");
		Assert.False(viewModel.ToggleEditModeCommand.CanExecute(null));
		var scenes = viewModel.SceneListViewModel;
		scenes.SelectedScene = scenes.Scenes[1];
		// Renaming Hall checks that a reload keeps the shown scene by its id while picking up the
		// new scene and node names.
		File.WriteAllText(dataFile, File.ReadAllText(dataFile).Replace("Hall", "Workshop"));
		await viewModel.ReloadCommand.ExecuteAsync();
		Assert.Equal("Workshop", scenes.SelectedScene.Name);
		Assert.Equal("Workshop door", viewModel.EditorViewModel.Lists[0].Items[1].Name);
		Assert.False(viewModel.IsBusy);
	});

	private static Task LogonAsync(MainWindowViewModel viewModel, string userName, string password)
	{
		viewModel.LogonViewModel.UserName = userName;
		viewModel.LogonViewModel.Password = password;
		return viewModel.LogonViewModel.LogonCommand.ExecuteAsync();
	}

	private static async Task Run(Func<MainWindowViewModel, string, Task> test, [CallerFilePath] string source = null)
	{
		// The stubs folder is found relative to this source file through CallerFilePath.
		var stubs = Path.GetDirectoryName(source) + "/../stubs/";
		var dataFile = Path.GetTempFileName();
		File.Copy(stubs + "data.json", dataFile, true);
		var server = Process.Start(new ProcessStartInfo("python3", $"{stubs}server.py 5080 {dataFile}")
		{
			UseShellExecute = false,
			RedirectStandardOutput = true
		});
		// Waits for the server's first output line, so requests are not sent before it is ready.
		server.StandardOutput.ReadLine();
		var viewModel = new TaskCompletionSource<MainWindowViewModel>();
		// The view model is created on a background thread that then runs a dispatcher loop. This
		// way WpfContext captures a dispatcher that actually processes work.
		new Thread(() =>
		{
			viewModel.SetResult(new MainWindowViewModel(Log.Logger, new SnackbarMessageQueue()));
			Dispatcher.Run();
		}) { IsBackground = true }.Start();
		try
		{
			await test(await viewModel.Task, dataFile);
		}
		finally
		{
			// The server is killed in finally, so it stops even when the test fails.
			server.Kill();
		}
	}
}
