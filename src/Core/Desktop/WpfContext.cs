/*
 * A WpfContext captures the dispatcher of the thread that creates it. It runs async work on that
 * dispatcher and returns a task that completes or faults when the work does.
 */
namespace Ixdalin.MapView.Core.Desktop;

public enum EditMode
{
	Disabled,
	Default,
	AddingNewIntrusionAreaMapPolygon
}

public class WpfContext
{
	private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

	public bool HasAccess() => _dispatcher.CheckAccess();

	public Task InvokeAsync(Func<Task> action)
	{
		var completion = new TaskCompletionSource<bool>();
		// The async lambda runs as async void, so the completion source is what carries its result
		// or exception back to the caller.
		_dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(async () =>
		{
			try
			{
				await action();
				completion.SetResult(true);
			}
			catch (Exception exception)
			{
				completion.SetException(exception);
			}
		}));
		return completion.Task;
	}
}
