/// <summary>
/// Kinds of match animation; NIL is the default value.
/// </summary>
public enum AnimationMatchType
{
	NIL, MATCH_THREE_CLEAR, MATCH_SCALE_UP, MATCH_PULL_IN
}
