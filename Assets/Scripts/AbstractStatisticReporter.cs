// Where StatisticCollector sends its batches of events.
public abstract class AbstractStatisticReporter
{
    public abstract void Init();

    public abstract void Write(GameUpdate gameUpdate);

    public abstract void Shutdown();
}
