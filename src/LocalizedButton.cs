using pumpkin.display;

/// <summary>
/// A button labelled through LocalizationUtils; its mouse events reach the interface with it.
/// </summary>
public class LocalizedButton
{
	public enum ButtonType { small }
	public enum Alignment { left, center, right }

	public MovieClip mc;

	public LocalizedButton(MovieClip _mc)
	{
		mc = _mc;
	}
}
