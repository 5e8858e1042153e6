namespace lorvoRa.bradelor
{
    public class Password
    {
        public Password()
        {
        }
    }
}
