/// <summary>
/// Scroll finger states: Up (0, the default), Down (1) and Dragging (2).
/// </summary>
public enum ScrollFingerState
{
	Up,
	Down,
	Dragging
}
