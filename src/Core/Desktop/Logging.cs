/*
 * Builds a Serilog logger that writes to MapView.log in the temp folder and also installs it as
 * the global Log.Logger.
 */
namespace Ixdalin.MapView.Core.Desktop.Common.Logging;

public static class LoggerFactory
{
	public static ILogger Create()
	{
		return Log.Logger = new LoggerConfiguration()
			.WriteTo.File(Path.Combine(Path.GetTempPath(), "MapView.log"))
			.CreateLogger();
	}
}
