// Picture sizes for shares.
public enum ShareImageSize
{
    _120X120,
}
