/*
 * Looks up a patient's name by database key; key zero gives an empty string.
 */
namespace lorvoRa.wellatra
{
  public class Patient
  {
    public static string GetName(ulong uDbKey)
    {
      if (uDbKey == 0) return "";
      return lorvoRa.bradelor.Shortcut.GetPatientName((int)uDbKey);
    }
  }
}
