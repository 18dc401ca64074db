/*
 * Each policy class maps to one AuthorizationPolicyType through its class name. By default it
 * grants access when the session's account lists that type's name among its rights. Only the
 * divisions policy differs: it grants access when the account has at least one division.
 */
namespace Ixdalin.MapView.Core.Desktop.Authorization.Policies;

public abstract class AuthorizationPolicy : IAuthorizationPolicy
{
	protected AuthorizationPolicy()
	{
		// The type comes from the class name with the word AuthorizationPolicy removed. For
		// example, CanViewMapsAuthorizationPolicy gives CanViewMaps. If a subclass's trimmed name
		// is not an enum member, Enum.Parse throws at construction.
		Type = (AuthorizationPolicyType)Enum.Parse(typeof(AuthorizationPolicyType),
			GetType().Name.Replace(nameof(AuthorizationPolicy), ""));
	}

	public AuthorizationPolicyType Type { get; }

	public virtual bool IsAuthorized(Session session) => session.Account.Rights.Contains(Type.ToString());
}

public class DivisionsAuthorizationPolicy : AuthorizationPolicy
{
	public override bool IsAuthorized(Session session) => session.Account.Divisions.Count > 0;
}

public class CanViewMapsAuthorizationPolicy : AuthorizationPolicy
{
}

public class CanChangeMapsAuthorizationPolicy : AuthorizationPolicy
{
}

public class OnlineSwipeAuthorizationPolicy : AuthorizationPolicy
{
}

public class AlarmsAuthorizationPolicy : AuthorizationPolicy
{
}

public class CanHandleAlarmsAuthorizationPolicy : AuthorizationPolicy
{
}

public class ViewAlarmsChangeLogAuthorizationPolicy : AuthorizationPolicy
{
}

public class ConfigAlarmAuthorizationPolicy : AuthorizationPolicy
{
}
