// A gold pack: the rubies it costs and the gold it gives.
public class GoldPackConfig
{
    public int Ruby;
    public int Gold;
}
