// Score points of the board's pieces that are worth more than an element.
public class TilePointValues
{
    public static TilePointValues Instance = new TilePointValues();

    // a hidden crystal found under a cleared tile
    public int Crystal = 250;
    // a big hidden gem, spread over four tiles
    public int GemBig = 1000;
}
