// In the order of SFXManager's AudioSource components.
public enum Clip
{
	/// <summary>
	/// Reordering or inserting values changes which AudioSource each one plays.
	/// </summary>
	Button, Swap, TileMerge, Clear, CascadeClear, SpecialButterflyClear, SpecialCandyClear, SpecialWhirlpoolClear, SpecialRestClear
}
