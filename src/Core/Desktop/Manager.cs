/*
 * Holds process-wide state: one version repository instance and the current edit mode. The edit
 * mode setter raises EditModeChanged on every assignment, even when the value is unchanged.
 */
namespace Ixdalin.MapView.Core.Desktop.Manager;

public class VersionManager : IVersionRepository
{
	public static VersionManager Instance { get; } = new VersionManager();
}

public static class EditModeManager
{
	private static EditMode _editMode;

	public static event Action<EditMode> EditModeChanged;

	public static EditMode EditMode
	{
		get => _editMode;
		set
		{
			_editMode = value;
			EditModeChanged?.Invoke(value);
		}
	}
}
