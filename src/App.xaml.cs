namespace Ixdalin.MapViewer.App.Wpf;

public partial class App : Application
{
}
