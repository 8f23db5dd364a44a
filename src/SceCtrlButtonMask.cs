using Sce.PlayStation.Core.Input;

namespace EarthAssault
{
	/// <summary>
	/// Pad button masks compared as ints with GamePadData.Buttons and ButtonsDown; each value is
	/// the GamePadButtons value it stands for.
	/// </summary>
	public enum SceCtrlButtonMask
	{
		LEFT = (int)GamePadButtons.Left,
		RIGHT = (int)GamePadButtons.Right,
		CROSS = (int)GamePadButtons.Cross
	}
}
