/*
 * Builds the map viewer's whole object graph in the constructor and wires it into one shared
 * policy and one mediator. The policy combines the authorization policies with an exception policy
 * that can force a logoff, and the four notification channels feed the scene, alarm and access
 * event lists. SelectedIndex switches between the logon page (0) and the main page (1): a
 * completed logon sets 1 and Logoff sets 0. Logoff moves onto the UI context, then tears down
 * notifications, view models, the repository, extension modules and the session in a fixed order.
 * Reload refreshes the session and modules, then reloads every sub view model concurrently under
 * the policy's error handling.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Ixdalin.MapView.Client;
using Ixdalin.MapView.Core;
using Ixdalin.MapView.Core.Authorization;
using Ixdalin.MapView.Core.Desktop;
using Ixdalin.MapView.Core.Desktop.Authorization;
using Ixdalin.MapView.Core.Desktop.Authorization.Policies;
using Ixdalin.MapView.Core.Desktop.Common;
using Ixdalin.MapView.Core.Desktop.Common.Logging;
using Ixdalin.MapView.Core.Desktop.Dialogs;
using Ixdalin.MapView.Core.Desktop.Extensions;
using Ixdalin.MapView.Core.Desktop.Manager;
using Ixdalin.MapView.Core.Desktop.Mediator;
using Ixdalin.MapView.Core.Desktop.Policies;
using Ixdalin.MapView.Core.Desktop.SceneNodes;
using Ixdalin.MapView.Core.Desktop.ViewModels;
using Ixdalin.MapView.Core.Notifications;
using Ixdalin.MapView.Core.Policies;
using Ixdalin.MapViewer.App.Wpf.Properties;
using MaterialDesignThemes.Wpf;
using Serilog;
using AuthorizationPolicyType = Ixdalin.MapView.Core.Policies.AuthorizationPolicyType;

namespace Ixdalin.MapViewer.App.Wpf.ViewModels
{
	public partial class MainWindowViewModel : BaseEditorViewModel
    {
	    /// <summary>
	    /// DialogHost.Show finds the open dialog host by this identifier, so ShowAbout opens the
	    /// about dialog in the host with this name.
	    /// </summary>
	    private const string MainWindowDialogHost = "MainWindowDialogHost";

		private readonly ILogger _logger;
		private readonly SceneNodesViewModel _sceneNodesViewModel;
		private readonly AlarmListViewModel _alarmListViewModel;
		private readonly AccessAreaListViewModel _accessAreaListViewModel;
		private readonly IntrusionAreaListViewModel _intrusionAreaListViewModel;
        private readonly AccessEventsListViewModel _accessEventsListViewModel;
		private readonly IMapViewPolicy _policy;
		private readonly DialogService _dialogService;
		private readonly IVersionRepository _versionRepository;
		private readonly NotificationManager _notificationManager;
		private readonly SceneNodeVisualRepository _sceneNodeRepository;
		private readonly IMapViewMediator _mediator;
		private readonly SnackbarClient _snackbarClient;
		private readonly WpfContext _wpfContext;
		/// <summary>
		/// Re-entry guard for Logoff: it is set before teardown starts and cleared in its finally
		/// block.
		/// </summary>
		private bool _isLoggingOff;

		
		public EditorViewModel EditorViewModel { get; }

		public LogonViewModel LogonViewModel { get; }

		public SceneListViewModel SceneListViewModel { get; }
		public RelayAsyncCommand SelectHomeSceneCommand { get; }
		public RelayAsyncCommand SelectPreviousSceneCommand { get; }
		public RelayAsyncCommand SelectNextSceneCommand { get; }
		public RelayAsyncCommand ReloadCommand { get; }
		public RelayCommand ToggleEditModeCommand { get; }
		public RelayCommand ShowHelpCommand { get; }
		public RelayAsyncCommand ShowAboutCommand { get; }
		public RelayAsyncCommand LogoffCommand { get; }

		/// <summary>
		/// 0 is the logon page and 1 the main page; Logoff treats 0 as already logged off and
		/// ignores the request.
		/// </summary>
		public int SelectedIndex
	    {
		    get => _selectedIndex;
		    set => SetProperty(ref _selectedIndex, value);
	    }

	    /// <summary>
	    /// Computed from InEditMode, so ToggleEditMode raises its change notification itself.
	    /// </summary>
	    public bool IsArrowButtonChecked => !InEditMode;

	    /// <summary>
	    /// Computed from the static EditModeManager, so EditModeManager_EditModeChanged raises the
	    /// notification for it.
	    /// </summary>
	    public bool InPolygonDrawingMode =>
		    EditModeManager.EditMode == EditMode.AddingNewIntrusionAreaMapPolygon;

		#region Constructors

		/// <summary>
		/// Both arguments are required. The snackbar queue is shared by the SnackbarClient and the
		/// MapViewModel.
		/// </summary>
		public MainWindowViewModel(ILogger logger, ISnackbarMessageQueue snackbarMessageQueue)
		{
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
			if (snackbarMessageQueue == null)
			{
				throw new ArgumentNullException(nameof(snackbarMessageQueue));
			}

			_logger.Verbose("Initializing MainWindowViewModel...");

			_snackbarClient = new SnackbarClient(snackbarMessageQueue);
			_wpfContext = new WpfContext();
			// MessageBoxes is static and gets the context here, before CheckPermissionsAsync or
			// any other caller can show a message box through it.
			MessageBoxes.WpfContext = _wpfContext;

			// The exception policy is given ForceLogoff, so a failure it handles can end the
			// session without asking Session.CanLogoffAsync.
			var exceptionPolicy = new MapViewExceptionPolicy(ForceLogoff);
			var authorizationPolicies = new IAuthorizationPolicy[]
			{
				new CanViewMapsAuthorizationPolicy(),
				new CanChangeMapsAuthorizationPolicy(),
				new DivisionsAuthorizationPolicy(),
				new OnlineSwipeAuthorizationPolicy(),
				new AlarmsAuthorizationPolicy(),
				new CanHandleAlarmsAuthorizationPolicy(),
				new ViewAlarmsChangeLogAuthorizationPolicy(),
				new ConfigAlarmAuthorizationPolicy()
			};
			// This single policy instance is passed to every view model, notification channel and
			// extension module, and OnLogonCompleted resets it.
			_policy = new MapViewPolicy(exceptionPolicy, authorizationPolicies);
		    var sessionProvider = new DefaultSessionProvider();

			_dialogService = new DialogService();
			_versionRepository = VersionManager.Instance;
			// The channels share the policy and session provider. Their Map, Alarms and
			// AccessEvents members feed the list view models below, and Logoff stops all four
			// channels first.
			_notificationManager = new NotificationManager(new MapNotification(_policy, sessionProvider),
				new StatesNotification(_policy, sessionProvider), new AlarmsNotification(_policy, sessionProvider),
                new AccessEventNotification(_policy, sessionProvider));
			_sceneNodeRepository = new SceneNodeVisualRepository(ExtensionManager.Instance, _wpfContext);
			var sceneNodeViewModelFactory = new SceneNodeViewModelFactory(ExtensionManager.Instance, _policy, _sceneNodeRepository);
			SceneListViewModel = new SceneListViewModel(_policy, sceneNodeViewModelFactory, _notificationManager.Map, _wpfContext);
			_sceneNodesViewModel = new SceneNodesViewModel(_policy, _sceneNodeRepository);
			var mapViewModel = new MapViewModel(SceneListViewModel, _policy, sceneNodeViewModelFactory, snackbarMessageQueue);
			_alarmListViewModel = new AlarmListViewModel(_wpfContext, _snackbarClient, _notificationManager.Alarms, _policy);
			_accessAreaListViewModel = new AccessAreaListViewModel();
			_intrusionAreaListViewModel = new IntrusionAreaListViewModel(_policy);
			var accessEventsDeviceConfigViewModel = new AccessEventsDeviceConfigViewModel(_sceneNodeRepository);
			_accessEventsListViewModel = new AccessEventsListViewModel(accessEventsDeviceConfigViewModel, _wpfContext, _snackbarClient,
				_notificationManager.AccessEvents, _policy);

			// The editor aggregates the scene list, nodes, map and the four list view models, and
			// it also receives the edit mode state.
			EditorViewModel = new EditorViewModel(SceneListViewModel, _sceneNodesViewModel, mapViewModel, _alarmListViewModel, 
				_accessAreaListViewModel, _intrusionAreaListViewModel, _accessEventsListViewModel);

			// Edit mode changes are mirrored into the editor and refresh the enabled state of the
			// commands.
			EditModeChanged += MainWindowViewModel_EditModeChanged;

			// The second lambda decides when a command may run. Scene navigation is only allowed
			// in view mode, and previous or next also need history in that direction. Reload,
			// help, about and logoff are always enabled.
			SelectHomeSceneCommand = new RelayAsyncCommand(SelectHomeScene, () => InViewMode);
			SelectPreviousSceneCommand =
				new RelayAsyncCommand(SceneListViewModel.NavigateToPreviousScene,
					() => InViewMode && SceneListViewModel.CanNavigateBack);
			SelectNextSceneCommand =
				new RelayAsyncCommand(SceneListViewModel.NavigateToNextScene,
					() => InViewMode && SceneListViewModel.CanNavigateForward);
			ReloadCommand = new RelayAsyncCommand(Reload, () => true);
			ToggleEditModeCommand = new RelayCommand(ToggleEditMode, CanToggleEditMode);
			ShowHelpCommand = new RelayCommand(ShowHelp, () => true);
			ShowAboutCommand = new RelayAsyncCommand(ShowAbout, () => true);
			LogoffCommand = new RelayAsyncCommand(() => Logoff(false), () => true);
			// The logon view model calls OnLogonCompleted once logon succeeds, which switches
			// SelectedIndex to the main page.
			LogonViewModel = new LogonViewModel(GetPreloadTasks(), OnLogonCompleted, _policy,
				new AmsLoginClient(), DefaultOptionsProvider.Instance);

			// A new scene changes CanNavigateBack and CanNavigateForward, so the command
			// predicates must be re-queried.
			SceneListViewModel.SelectedSceneChanged += scene => UpdateCommands();
			// The mediator needs the editor and the lists, so it is built after them and then
			// handed to each view model.
			_mediator = new MapViewMediator(EditorViewModel, SceneListViewModel, _sceneNodesViewModel, _intrusionAreaListViewModel);
			SceneListViewModel.Mediator = _mediator;
			_sceneNodesViewModel.Mediator = _mediator;
			_accessAreaListViewModel.Mediator = _mediator;
			_intrusionAreaListViewModel.Mediator = _mediator;
			_alarmListViewModel.Mediator = _mediator;
			mapViewModel.Mediator = _mediator;
			_accessEventsListViewModel.Mediator = _mediator;
			EditModeManager.EditModeChanged += EditModeManager_EditModeChanged;
		}

		private void EditModeManager_EditModeChanged(EditMode editMode)
		{
			OnPropertyChanged(nameof(InPolygonDrawingMode));
		}

		#endregion

		/// <summary>
		/// Checks the map and division rights, then makes a version request to confirm the session
		/// can reach the server. Any failure, including the exceptions thrown here, shows the not
		/// authorized message and is rethrown unchanged.
		/// </summary>
		private static async Task CheckPermissionsAsync()
		{
			try
			{
				if (!Session.Current.IsAuthorized(AuthorizationPolicyType.CanViewMaps))
				{
					throw new UnauthorizedAccessException("Operator is not granted to view maps");
				}

				if (!Session.Current.IsAuthorized(AuthorizationPolicyType.Divisions))
				{
					throw new UnauthorizedAccessException("Operator is not granted to work for any division");
				}

				await Session.Current.MapViewClient.Version.GetAsync().ConfigureAwait(false);
			}
			catch (Exception)
			{
				await MessageBoxes.DoInfoAsync(Resources.MsgNotAuthorizedToMapApplication);
				throw;
			}
		}

		private static Task ShowAbout()
		{
			return DialogHost.Show(new AboutDialog(), MainWindowDialogHost);
		}

		/// <summary>
		/// Modules are loaded only when none are loaded yet, so repeated calls from Reload keep the
		/// loaded modules. Initialization still runs on every call. Failures are logged and
		/// rethrown so the caller's policy sees them.
		/// </summary>
		private async Task InitializeExtensionManager()
		{
			try
			{
				var extensionManager = ExtensionManager.Instance;
				if (extensionManager.Modules.Count == 0)
				{
					await extensionManager.LoadModulesAsync();
				}
				await extensionManager.InitializeModulesAsync(_policy, _versionRepository, _dialogService, _notificationManager);
			}
			catch (Exception ex)
			{
				_logger.Error(ex, "Extension manager initialization failed");
				throw;
			}
		}

		/// <summary>
		/// Errors are logged and swallowed so that Logoff still goes on to end the session.
		/// </summary>
		private async Task TerminateExtensionManagerAsync()
		{
			try
			{
				var extensionManager = ExtensionManager.Instance;
				if (extensionManager != null)
				{
					await extensionManager.TerminateModulesAsync();
				}
			}
			catch (Exception ex)
			{
				_logger.Error(ex, "Error when terminating extension modules");
			}
		}

		/// <summary>
		/// Shows the main page, starts in view mode and resets the shared policy for the new
		/// session.
		/// </summary>
		private Task OnLogonCompleted()
		{
            SelectedIndex = 1;
			InEditMode = false;
			_policy.Reset();

			return Task.CompletedTask;
		}

	    private Task ForceLogoff()
	    {
		    return Logoff(true);
	    }

		/// <summary>
		/// If the caller is not on the UI context, the whole logoff is re-run there. A normal
		/// logoff first asks the session whether it may end, and a forced one skips that check. A
		/// request on the logon page, or one that comes in during a running logoff, is ignored.
		/// </summary>
		private async Task Logoff(bool forceLogoff = false)
		{
			if (!_wpfContext.HasAccess())
			{
				await _wpfContext.InvokeAsync(() => Logoff(forceLogoff));
				return;
			}

			if (!forceLogoff && Session.Current != null && !await Session.Current.CanLogoffAsync())
			{
				_logger.Warning("Logoff was canceled");
				return;
			}

			if (_selectedIndex == 0 || _isLoggingOff)
			{
				_logger.Warning("Ignoring logoff, already logged off or logoff in progress");
				return;
			}

			_isLoggingOff = true;

			try
			{
				// Notification channels stop before the view models they feed are terminated.
				// Extension modules and the session logoff come last.
				await _notificationManager.TerminateAsync();
				await _alarmListViewModel.TerminateAsync(false);
				await SceneListViewModel.TerminateAsync();
				await _accessAreaListViewModel.TerminateAsync();
				await _intrusionAreaListViewModel.TerminateAsync();
				await _accessEventsListViewModel.TerminateAsync();
				await _sceneNodeRepository.TerminateAsync();
				await TerminateExtensionManagerAsync();

				if (Session.Current != null)
				{
					await Session.Current.LogoffAsync();
				}
			}
			finally
			{
				// The session ends even when a teardown step above throws.
				Session.End();

				// Switching back to the logon page is the final step, also when a step above throws.
				// The flag is cleared only afterwards, so a new logon cannot overlap the teardown.
				SelectedIndex = 0;
				_isLoggingOff = false;
			}
		}

		/// <summary>
		/// Without a session, edit mode cannot be toggled.
		/// </summary>
		private static bool CanToggleEditMode()
		{
			return Session.Current?.IsAuthorized(AuthorizationPolicyType.CanChangeMaps) ?? false;
		}

		private void MainWindowViewModel_EditModeChanged(object sender, bool value)
		{
			EditorViewModel.InEditMode = value;
		    UpdateCommands();
		}

		private static void ShowHelp()
		{ 
			HelpAssist.ShowHelp("AMS_Map_View.chm", null);
		}

		private Task SelectHomeScene()
		{
			// Falls back to a completed task when the scene list is null.
			return SceneListViewModel?.SelectHomeScene() ?? Task.CompletedTask;
		}

		/// <summary>
		/// IsBusy stays true for the whole refresh, and the finally block clears it even when the
		/// policy rethrows. Errors are routed through the policy with the "could not refresh maps"
		/// message.
		/// </summary>
		private async Task Reload()
		{
			_logger.Verbose("Refreshing application...");

			try
			{
				IsBusy = true;

				await _policy.ExecuteAsync(async () =>
				{
					var session = Session.Current;
					if (session != null)
					{
						await session.RefreshAsync();
					}

					// The session refresh, module initialization and module refresh run one after
					// another, before any view model reloads.
					await InitializeExtensionManager();
					
					if (ExtensionManager.Instance != null)
					{
						await ExtensionManager.Instance.RefreshModulesAsync();
					}

					// The view model reloads run concurrently. Awaiting WhenAll waits for all of
					// them and rethrows the first failure.
					var tasks = new List<Task>();

					if (EditorViewModel != null)
					{
						tasks.Add(EditorViewModel.ReloadAsync());
					}

					if (_sceneNodesViewModel != null)
					{
						tasks.Add(_sceneNodesViewModel.ReloadAsync());
					}

					if (SceneListViewModel != null)
					{
						tasks.Add(SceneListViewModel.ReloadAsync());
					}

					if (_accessAreaListViewModel != null)
					{
						tasks.Add(_accessAreaListViewModel.ReloadAsync());
					}

					if (_intrusionAreaListViewModel != null)
					{
						tasks.Add(_intrusionAreaListViewModel.ReloadAsync());
					}

					if (_alarmListViewModel != null)
					{
						tasks.Add(_alarmListViewModel.ReloadAsync());
					}

                    if (_accessEventsListViewModel != null)
					{
						tasks.Add(_accessEventsListViewModel.ReloadAsync());
                    }

					await Task.WhenAll(tasks).ConfigureAwait(false);
				}, Resources.MsgErrorCouldNotRefreshMapsError);
			}
			finally
			{
				IsBusy = false;
			}
		}

		private void ToggleEditMode()
		{
			// For example, in view mode InEditMode becomes true and EditModeManager switches to
			// Default. Toggling back sets Disabled.
			InEditMode = !InEditMode;
			EditModeManager.EditMode = InEditMode ? EditMode.Default : EditMode.Disabled;
			OnPropertyChanged(nameof(IsArrowButtonChecked));
		}

        /// <summary>
        /// Makes the bound controls re-query each command's predicate after a change in scene, edit
        /// mode or session.
        /// </summary>
        private void UpdateCommands()
        {
            SelectHomeSceneCommand.RaiseCanExecuteChanged();
            SelectPreviousSceneCommand.RaiseCanExecuteChanged();
            SelectNextSceneCommand.RaiseCanExecuteChanged();
            ReloadCommand.RaiseCanExecuteChanged();
            ToggleEditModeCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Set only by Reload in this class, around the refresh.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        private int _selectedIndex;
        private bool _isBusy;
    }
}
