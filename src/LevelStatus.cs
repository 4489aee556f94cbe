/// <summary>
/// The state of a level in the level menu: locked, available or finished.
/// </summary>
public enum LevelStatus
{
	LS_OFF,
	LS_AVAILABLE,
	LS_FINISHED
}
