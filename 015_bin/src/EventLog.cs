namespace lorvoRa.bradelor
{
    public class EventLog
    {
    }
}
