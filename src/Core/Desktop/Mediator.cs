/*
 * The mediator receives the editor, scene list, scene nodes and intrusion area view models at
 * construction.
 */
namespace Ixdalin.MapView.Core.Desktop.Mediator;

public interface IMapViewMediator
{
}

public class MapViewMediator : IMapViewMediator
{
	public MapViewMediator(EditorViewModel editor, SceneListViewModel sceneList, SceneNodesViewModel sceneNodes,
		IntrusionAreaListViewModel intrusionAreas)
	{
	}
}
