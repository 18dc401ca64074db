/*
 * User-facing messages for a missing map permission and a failed map refresh.
 */
namespace Ixdalin.MapViewer.App.Wpf.Properties;

public static class Resources
{
	public const string MsgNotAuthorizedToMapApplication = "You are not authorized to use the map application.";
	public const string MsgErrorCouldNotRefreshMapsError = "The maps could not be refreshed.";
}
