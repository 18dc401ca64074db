/*
 * Contract for a check, keyed by a policy type, that grants or denies a session.
 */
namespace Ixdalin.MapView.Core.Authorization;

public interface IAuthorizationPolicy
{
	AuthorizationPolicyType Type { get; }

	bool IsAuthorized(Session session);
}
