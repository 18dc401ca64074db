/*
 * Holds the scene list, the shown scene, and back and forward histories of scene ids. Assigning
 * SelectedScene records history. Show changes the scene without touching history and notifies
 * bindings and SelectedSceneChanged listeners.
 */
namespace Ixdalin.MapView.Core.Desktop.ViewModels;

public class SceneListViewModel : BaseEditorViewModel
{
	private readonly Stack<string> _backHistory = new Stack<string>();
	private readonly Stack<string> _forwardHistory = new Stack<string>();
	private Scene _selectedScene;

	public SceneListViewModel(IMapViewPolicy policy, SceneNodeViewModelFactory sceneNodeViewModelFactory,
		MapNotification notification, WpfContext wpfContext)
	{
	}

	public event Action<Scene> SelectedSceneChanged;

	public ObservableCollection<Scene> Scenes { get; } = new ObservableCollection<Scene>();

	public IMapViewMediator Mediator { get; set; }

	public bool CanNavigateBack => _backHistory.Count > 0;

	public bool CanNavigateForward => _forwardHistory.Count > 0;

	public Scene SelectedScene
	{
		get => _selectedScene;
		set
		{
			// History grows only when moving between two different non-null scenes. Any such move
			// also clears the forward history. For example, going from Site to Hall pushes Site
			// onto the back stack. The first selection, or a change to null, records nothing.
			if (_selectedScene != null && value != null && value != _selectedScene)
			{
				_backHistory.Push(_selectedScene.Id);
				_forwardHistory.Clear();
			}

			Show(value);
		}
	}

	public Task SelectHomeScene()
	{
		SelectedScene = Scenes.FirstOrDefault(scene => scene.IsHome);
		return Task.CompletedTask;
	}

	public Task NavigateToPreviousScene() => Navigate(_backHistory, _forwardHistory);

	public Task NavigateToNextScene() => Navigate(_forwardHistory, _backHistory);

	public async Task ReloadAsync()
	{
		var scenes = await Session.Current.MapViewClient.GetAsync<List<Scene>>("scenes");
		var shownId = _selectedScene?.Id;
		Scenes.Clear();
		scenes.ForEach(Scenes.Add);
		// After a reload, the previous scene is kept by id if it still exists. Otherwise the home
		// scene is shown, or null when there is none.
		Show(Find(shownId) ?? scenes.FirstOrDefault(scene => scene.IsHome));
	}

	public Task TerminateAsync()
	{
		Scenes.Clear();
		_backHistory.Clear();
		_forwardHistory.Clear();
		Show(null);
		return Task.CompletedTask;
	}

	private Task Navigate(Stack<string> from, Stack<string> to)
	{
		// A null shown scene fails here, and Pop throws on an empty stack. Find returns null when
		// the popped id's scene is gone after a reload.
		to.Push(_selectedScene.Id);
		Show(Find(from.Pop()));
		return Task.CompletedTask;
	}

	private Scene Find(string id) => Scenes.FirstOrDefault(scene => scene.Id == id);

	private void Show(Scene scene)
	{
		_selectedScene = scene;
		OnPropertyChanged(nameof(SelectedScene));
		SelectedSceneChanged?.Invoke(scene);
	}
}
