/*
 * Each authorization kind's name must match a policy class name without its suffix. Rights checks
 * compare these names with the account's rights.
 */
namespace Ixdalin.MapView.Core.Policies;

public enum AuthorizationPolicyType
{
	CanViewMaps,
	CanChangeMaps,
	Divisions,
	OnlineSwipe,
	Alarms,
	CanHandleAlarms,
	ViewAlarmsChangeLog,
	ConfigAlarm
}

public interface IMapViewPolicy
{
	bool IsAuthorized(AuthorizationPolicyType type, Session session);

	Task ExecuteAsync(Func<Task> action, string errorMessage);

	void Reset();
}
