/*
 * Small desktop helpers: commands that delegate to callbacks, message boxes shown on the UI
 * thread, opening a help file, and the server URL read from app settings.
 */
namespace Ixdalin.MapView.Core.Desktop.Common;

public class RelayCommand : ICommand
{
	private readonly Action _execute;
	private readonly Func<bool> _canExecute;

	public RelayCommand(Action execute, Func<bool> canExecute)
	{
		_execute = execute;
		_canExecute = canExecute;
	}

	public event EventHandler CanExecuteChanged;

	/// <summary>
	/// The predicate is re-evaluated on each query. CanExecuteChanged fires only when
	/// RaiseCanExecuteChanged is called.
	/// </summary>
	public bool CanExecute(object parameter) => _canExecute();

	public virtual void Execute(object parameter) => _execute();

	public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
}

public class RelayAsyncCommand : RelayCommand
{
	private readonly Func<Task> _execute;

	/// <summary>
	/// Null goes to the base as its action because Execute is overridden and never reaches it.
	/// </summary>
	public RelayAsyncCommand(Func<Task> execute, Func<bool> canExecute) : base(null, canExecute) => _execute = execute;

	public Task ExecuteAsync() => _execute();

	/// <summary>
	/// This is async void because ICommand.Execute cannot return a task. Failures here are logged
	/// instead of escaping. ExecuteAsync lets a caller await the work and see its exceptions.
	/// </summary>
	public override async void Execute(object parameter)
	{
		try
		{
			await ExecuteAsync();
		}
		catch (Exception exception)
		{
			Log.Error(exception, "Command failed");
		}
	}
}

public static class MessageBoxes
{
	/// <summary>
	/// Must be set before either helper runs, as both dispatch through it.
	/// </summary>
	public static WpfContext WpfContext { get; set; }

	public static Task DoInfoAsync(string message)
	{
		return WpfContext.InvokeAsync(() =>
		{
			MessageBox.Show(message);
			return Task.CompletedTask;
		});
	}

	public static async Task<bool> DoQuestionAsync(string question)
	{
		// Starts as No, so only an explicit Yes returns true.
		var answer = MessageBoxResult.No;
		await WpfContext.InvokeAsync(() =>
		{
			answer = MessageBox.Show(question, "", MessageBoxButton.YesNo);
			return Task.CompletedTask;
		});
		return answer == MessageBoxResult.Yes;
	}
}

public class SnackbarClient
{
	public SnackbarClient(ISnackbarMessageQueue queue)
	{
	}
}

public static class HelpAssist
{
	public static void ShowHelp(string file, string topic)
		=> Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file));
}

public class DefaultOptionsProvider
{
	public static DefaultOptionsProvider Instance { get; } = new DefaultOptionsProvider();

	/// <summary>
	/// Read once when Instance is created. A missing ServerUrl setting makes the Uri constructor
	/// throw at that point.
	/// </summary>
	public Uri ServerUrl { get; } = new Uri(ConfigurationManager.AppSettings["ServerUrl"]);
}
