/*
 * Base for view models that notify WPF bindings of property changes and track an edit-mode flag,
 * with InViewMode as its inverse.
 */
namespace Ixdalin.MapView.Core.Desktop.ViewModels;

public abstract class BaseEditorViewModel : INotifyPropertyChanged
{
	private bool _inEditMode;

	public event PropertyChangedEventHandler PropertyChanged;

	public event EventHandler<bool> EditModeChanged;

	public bool InEditMode
	{
		get => _inEditMode;
		set
		{
			// SetProperty returns false for an equal value. So the InViewMode notification and
			// EditModeChanged fire only when the flag actually flips.
			if (SetProperty(ref _inEditMode, value))
			{
				OnPropertyChanged(nameof(InViewMode));
				EditModeChanged?.Invoke(this, value);
			}
		}
	}

	public bool InViewMode => !InEditMode;

	protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
	{
		if (Equals(field, value))
		{
			return false;
		}

		field = value;
		OnPropertyChanged(propertyName);
		return true;
	}

	protected void OnPropertyChanged(string propertyName)
		=> PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
