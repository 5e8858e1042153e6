/*
 * Maps a clearing office number to its name; zero gives an empty string.
 */
namespace lorvoRa.wellatra
{
  public class ClearingOffice
  {
    public static string GetName(int i, bool IsClearing)
    {
      if (i == 0) return "";
      return lorvoRa.bradelor.Shortcut.GetClearingOfficeName(i, IsClearing?1:0);
    }
  }
}
