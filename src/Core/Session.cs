/*
 * A session pairs the logged-on account with a client that sends its token. One static Current
 * slot holds the active session between Start and End.
 */
namespace Ixdalin.MapView.Core;

public class Session
{
	private readonly IMapViewPolicy _policy;

	public Session(Uri server, Account account, IMapViewPolicy policy)
	{
		Account = account;
		_policy = policy;
		MapViewClient = new MapViewClient(server, account.Token);
	}

	public static Session Current { get; private set; }

	public Account Account { get; private set; }

	public MapViewClient MapViewClient { get; }

	public static void Start(Session session) => Current = session;

	public static void End() => Current = null;

	public bool IsAuthorized(AuthorizationPolicyType type) => _policy.IsAuthorized(type, this);

	public Task<bool> CanLogoffAsync() => MessageBoxes.DoQuestionAsync("Do you want to log off?");

	/// <summary>
	/// The empty string, unlike null, makes GetAsync send a POST.
	/// </summary>
	public Task LogoffAsync() => MapViewClient.GetAsync<object>("logoff", "");

	/// <summary>
	/// Replaces the account with the server's current version, so rights and divisions can change
	/// during a session.
	/// </summary>
	public async Task RefreshAsync() => Account = await MapViewClient.GetAsync<Account>("session");
}

public interface ISessionProvider
{
	Session Session { get; }
}

public interface IVersionRepository
{
}
