/// <summary>
/// The state of a scroll. Play and eScrolling are other names of Normal: one running state.
/// </summary>
public enum ScrollState
{
	eScrollState_Stop,
	eScrollState_Pause,
	eScrollState_Normal,
	eScrollState_Play = eScrollState_Normal,
	eScrolling = eScrollState_Normal
}
