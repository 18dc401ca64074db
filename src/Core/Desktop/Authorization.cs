/*
 * Supplies the session last set by Session.Start, or null after Session.End.
 */
namespace Ixdalin.MapView.Core.Desktop.Authorization;

public class DefaultSessionProvider : ISessionProvider
{
	public Session Session => Session.Current;
}
