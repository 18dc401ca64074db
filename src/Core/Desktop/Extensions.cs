/*
 * Defines the lifecycle of extension modules and one shared manager that runs each lifecycle step
 * on every registered module. Initialization hands each module the policy, version repository,
 * dialog service and notifications.
 */
namespace Ixdalin.MapView.Core.Desktop.Extensions;

public interface IExtensionModule
{
	Task InitializeAsync(IMapViewPolicy policy, IVersionRepository versionRepository, DialogService dialogService,
		NotificationManager notificationManager);

	Task RefreshAsync();

	Task TerminateAsync();
}

public class ExtensionManager
{
	public static ExtensionManager Instance { get; } = new ExtensionManager();

	public List<IExtensionModule> Modules { get; } = new List<IExtensionModule>();

	public Task LoadModulesAsync() => Task.CompletedTask;

	public Task InitializeModulesAsync(IMapViewPolicy policy, IVersionRepository versionRepository,
		DialogService dialogService, NotificationManager notificationManager)
	{
		// Modules run concurrently through Task.WhenAll. The returned task faults if any module
		// fails, and it completes at once when the list is empty.
		return Task.WhenAll(Modules.Select(module =>
			module.InitializeAsync(policy, versionRepository, dialogService, notificationManager)));
	}

	public Task RefreshModulesAsync() => Task.WhenAll(Modules.Select(module => module.RefreshAsync()));

	public Task TerminateModulesAsync() => Task.WhenAll(Modules.Select(module => module.TerminateAsync()));
}
