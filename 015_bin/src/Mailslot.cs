namespace lorvoRa.bradelor
{
    public class Mailslot
    {
    }
}
