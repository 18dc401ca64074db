/*
 * Holds the shared observable collection of scene nodes and empties it on termination. The scene
 * nodes list view model fills this same collection when it reloads.
 */
namespace Ixdalin.MapView.Core.Desktop.SceneNodes;

public class SceneNodeVisualRepository
{
	public SceneNodeVisualRepository(ExtensionManager extensionManager, WpfContext wpfContext)
	{
	}

	public ObservableCollection<MapItem> Nodes { get; } = new ObservableCollection<MapItem>();

	public Task TerminateAsync()
	{
		Nodes.Clear();
		return Task.CompletedTask;
	}
}

public class SceneNodeViewModelFactory
{
	public SceneNodeViewModelFactory(ExtensionManager extensionManager, IMapViewPolicy policy,
		SceneNodeVisualRepository repository)
	{
	}
}
