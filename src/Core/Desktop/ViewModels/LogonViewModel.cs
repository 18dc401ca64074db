/*
 * Drives logon. It asks the server for an account, starts a session with it, runs each preload
 * step in order, and then calls the completion callback.
 */
namespace Ixdalin.MapView.Core.Desktop.ViewModels;

public class LogonViewModel : BaseEditorViewModel
{
	private readonly IEnumerable<Func<Task>> _preloadTasks;
	private readonly Func<Task> _onLogonCompleted;
	private readonly IMapViewPolicy _policy;
	private readonly AmsLoginClient _loginClient;
	private readonly DefaultOptionsProvider _optionsProvider;
	private string _errorMessage;

	public LogonViewModel(IEnumerable<Func<Task>> preloadTasks, Func<Task> onLogonCompleted, IMapViewPolicy policy,
		AmsLoginClient loginClient, DefaultOptionsProvider optionsProvider)
	{
		_preloadTasks = preloadTasks;
		_onLogonCompleted = onLogonCompleted;
		_policy = policy;
		_loginClient = loginClient;
		_optionsProvider = optionsProvider;
		// Always enabled. LogonAsync catches its own exceptions, so the command's logging path is
		// not reached from here.
		LogonCommand = new RelayAsyncCommand(LogonAsync, () => true);
	}

	public string UserName { get; set; }

	public string Password { get; set; }

	public string ErrorMessage
	{
		get => _errorMessage;
		set => SetProperty(ref _errorMessage, value);
	}

	public RelayAsyncCommand LogonCommand { get; }

	/// <summary>
	/// Any failure ends the session and shows the exception's message, so a partly loaded session
	/// does not remain current. Failures include a wrong password, a server error or a failing
	/// preload step.
	/// </summary>
	private async Task LogonAsync()
	{
		try
		{
			// Cleared first so that a message from an earlier failed attempt disappears on the
			// next try.
			ErrorMessage = null;
			var server = _optionsProvider.ServerUrl;
			Session.Start(new Session(server, await _loginClient.LogonAsync(server, UserName, Password), _policy));
			foreach (var preloadTask in _preloadTasks)
			{
				await preloadTask();
			}

			await _onLogonCompleted();
		}
		catch (Exception exception)
		{
			Session.End();
			ErrorMessage = exception.Message;
		}
	}
}
