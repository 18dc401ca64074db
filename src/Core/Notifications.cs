/*
 * Notification channels share an initialize and terminate lifecycle, and the base versions of both
 * complete at once. NotificationManager keeps four channels, exposes the map, alarms and
 * access-event ones, and starts or stops all of them together.
 */
namespace Ixdalin.MapView.Core.Notifications;

public abstract class Notification
{
	public Task InitializeAsync() => Task.CompletedTask;

	public Task TerminateAsync() => Task.CompletedTask;
}

public class MapNotification : Notification
{
	public MapNotification(IMapViewPolicy policy, ISessionProvider sessionProvider)
	{
	}
}

public class StatesNotification : Notification
{
	public StatesNotification(IMapViewPolicy policy, ISessionProvider sessionProvider)
	{
	}
}

public class AlarmsNotification : Notification
{
	public AlarmsNotification(IMapViewPolicy policy, ISessionProvider sessionProvider)
	{
	}
}

public class AccessEventNotification : Notification
{
	public AccessEventNotification(IMapViewPolicy policy, ISessionProvider sessionProvider)
	{
	}
}

public class NotificationManager
{
	private readonly Notification[] _notifications;

	public NotificationManager(MapNotification map, StatesNotification states, AlarmsNotification alarms,
		AccessEventNotification accessEvents)
	{
		Map = map;
		Alarms = alarms;
		AccessEvents = accessEvents;
		// States has no property of its own, but it is still in this array, so it takes part in
		// initialize and terminate.
		_notifications = new Notification[] { map, states, alarms, accessEvents };
	}

	public MapNotification Map { get; }

	public AlarmsNotification Alarms { get; }

	public AccessEventNotification AccessEvents { get; }

	/// <summary>
	/// All channels start concurrently through Task.WhenAll. The returned task faults if any one of
	/// them does.
	/// </summary>
	public Task InitializeAsync()
		=> Task.WhenAll(_notifications.Select(notification => notification.InitializeAsync()));

	public Task TerminateAsync() => Task.WhenAll(_notifications.Select(notification => notification.TerminateAsync()));
}
