/*
 * Groups the map with the list view models that the editor shows.
 */
namespace Ixdalin.MapView.Core.Desktop.ViewModels;

public class EditorViewModel : BaseEditorViewModel
{
	public EditorViewModel(SceneListViewModel sceneList, SceneNodesViewModel sceneNodes, MapViewModel map,
		AlarmListViewModel alarms, AccessAreaListViewModel accessAreas, IntrusionAreaListViewModel intrusionAreas,
		AccessEventsListViewModel accessEvents)
	{
		Map = map;
		// This order fixes the Lists indexes: scene nodes at 0, then alarms, access areas,
		// intrusion areas and access events. The scene list is not part of Lists.
		Lists = new ListViewModel[] { sceneNodes, alarms, accessAreas, intrusionAreas, accessEvents };
	}

	public MapViewModel Map { get; }

	public ListViewModel[] Lists { get; }

	/// <summary>
	/// Only the map reloads here. Each list reloads through its own ReloadAsync.
	/// </summary>
	public Task ReloadAsync() => Map.ReloadAsync();
}

public class MapViewModel
{
	public MapViewModel(SceneListViewModel sceneList, IMapViewPolicy policy,
		SceneNodeViewModelFactory sceneNodeViewModelFactory, ISnackbarMessageQueue snackbarMessageQueue)
	{
	}

	public IMapViewMediator Mediator { get; set; }

	public Task ReloadAsync() => Task.CompletedTask;
}
