/*
 * Each list view model loads MapItem entries from its own server path through the current
 * session's client and shows them in an observable collection. The scene nodes list is built on
 * the repository's collection, so reloading it also fills the repository.
 */
namespace Ixdalin.MapView.Core.Desktop.ViewModels;

public abstract class ListViewModel
{
	private readonly string _path;

	protected ListViewModel(string path, ObservableCollection<MapItem> items = null)
	{
		_path = path;
		// When a collection is passed in, the list fills that shared instance instead of creating
		// its own.
		Items = items ?? new ObservableCollection<MapItem>();
	}

	public ObservableCollection<MapItem> Items { get; }

	public IMapViewMediator Mediator { get; set; }

	public async Task ReloadAsync()
	{
		// Needs a started session. Session.Current is null after logoff or a failed logon, and
		// then this line fails with a null reference.
		var items = await Session.Current.MapViewClient.GetAsync<List<MapItem>>(_path);
		// The list is cleared only after the fetch succeeds, so a failed request leaves the old
		// items showing.
		Items.Clear();
		items.ForEach(Items.Add);
	}

	public Task TerminateAsync()
	{
		Items.Clear();
		return Task.CompletedTask;
	}
}

public class AccessAreaListViewModel : ListViewModel
{
	public AccessAreaListViewModel() : base("accessAreas")
	{
	}
}

public class IntrusionAreaListViewModel : ListViewModel
{
	public IntrusionAreaListViewModel(IMapViewPolicy policy) : base("intrusionAreas")
	{
	}
}

public class SceneNodesViewModel : ListViewModel
{
	public SceneNodesViewModel(IMapViewPolicy policy, SceneNodeVisualRepository repository)
		: base("nodes", repository.Nodes)
	{
	}
}

public class AlarmListViewModel : ListViewModel
{
	public AlarmListViewModel(WpfContext wpfContext, SnackbarClient snackbarClient, AlarmsNotification notification,
		IMapViewPolicy policy) : base("alarms")
	{
	}

	/// <summary>
	/// With keepItems true the alarms stay in place. With false they are cleared like any other
	/// list.
	/// </summary>
	public Task TerminateAsync(bool keepItems) => keepItems ? Task.CompletedTask : TerminateAsync();
}

public class AccessEventsListViewModel : ListViewModel
{
	public AccessEventsListViewModel(AccessEventsDeviceConfigViewModel deviceConfig, WpfContext wpfContext,
		SnackbarClient snackbarClient, AccessEventNotification notification, IMapViewPolicy policy)
		: base("accessEvents")
	{
	}
}

public class AccessEventsDeviceConfigViewModel
{
	public AccessEventsDeviceConfigViewModel(SceneNodeVisualRepository repository)
	{
	}
}
