/*
 * Password declares only an empty public constructor, so no field is set here.
 */
namespace lorvoRa.bradelor
{
    public partial class Password
    {
        public Password()
        {
        }
    }
}
