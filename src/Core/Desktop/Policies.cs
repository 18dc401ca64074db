/*
 * Combines authorization lookup with error handling. IsAuthorized finds the first policy of the
 * requested type and delegates to it. ExecuteAsync runs an action and passes any exception to the
 * exception policy. That policy logs every error and shows a message for most of them. An
 * unauthorized error instead forces a logoff once, until Reset clears the flag.
 */
namespace Ixdalin.MapView.Core.Desktop.Policies;

public class MapViewPolicy : IMapViewPolicy
{
	private readonly MapViewExceptionPolicy _exceptionPolicy;
	private readonly IAuthorizationPolicy[] _authorizationPolicies;

	public MapViewPolicy(MapViewExceptionPolicy exceptionPolicy, IAuthorizationPolicy[] authorizationPolicies)
	{
		_exceptionPolicy = exceptionPolicy;
		_authorizationPolicies = authorizationPolicies;
	}

	public bool IsAuthorized(AuthorizationPolicyType type, Session session)
		=> _authorizationPolicies.First(policy => policy.Type == type).IsAuthorized(session);

	public async Task ExecuteAsync(Func<Task> action, string errorMessage)
	{
		try
		{
			await action();
		}
		catch (Exception exception)
		{
			await _exceptionPolicy.HandleAsync(exception, errorMessage);
		}
	}

	public void Reset() => _exceptionPolicy.Reset();
}

public class MapViewExceptionPolicy
{
	private readonly Func<Task> _forceLogoff;
	/// <summary>
	/// Ensures that when several calls fail after the session is lost, only the first one triggers
	/// a logoff.
	/// </summary>
	private bool _hasForcedLogoff;

	public MapViewExceptionPolicy(Func<Task> forceLogoff) => _forceLogoff = forceLogoff;

	public async Task HandleAsync(Exception exception, string message)
	{
		Log.Error(exception, message);
		if (exception is not UnauthorizedAccessException)
		{
			await MessageBoxes.DoInfoAsync(message);
		}
		else if (!_hasForcedLogoff)
		{
			_hasForcedLogoff = true;
			await _forceLogoff();
		}
	}

	public void Reset() => _hasForcedLogoff = false;
}
