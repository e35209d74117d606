//whether a hint may be shown: set when a move has settled on the board
public static class Hint
{
    public static bool HintActive;
}
