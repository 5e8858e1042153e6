/*
 * Holds one audit account as a code, a name and a display text, plus three integer slots that
 * start at -1. Two accounts count as equal when their Code strings match, whatever their names or
 * indexes.
 */
using System;

namespace lorvoRa.wellatra
{
  public class AuditAccount : IEquatable<AuditAccount>
  {
    public string Code { get; set; }
    public string Name { get; set; }
    public string Text { get; set; }

    public int Kind;
    public int Type;
    public int LocalIndex;

    public AuditAccount()
    {
      this.Code = null;
      this.Name = null;
      this.Text = null;
      this.Kind = -1;
      this.Type = -1;
      this.LocalIndex = -1; // '-1' for not set
    }

    /// <summary>
    /// Text is built only when both parts are non-empty, so ("4000", "") gives an empty Text rather
    /// than "4000 ".
    /// </summary>
    public AuditAccount(string sCode, string sName)
    {
      this.Code = sCode;
      this.Name = sName;
      if (!String.IsNullOrEmpty(sCode) && !String.IsNullOrEmpty(sName))
      {
        this.Text = (sCode + " " + sName);
      }
      else
      {
        this.Text = "";
      }
      this.Kind = -1;
      this.Type = -1;
      this.LocalIndex = -1; // '-1' for not set
    }

    public Boolean Equals(AuditAccount Other)
    {
      if (Other == null)
      {
        return false;
      }

      if (this.Code == Other.Code)
      {
        return (true);
      }
      return (false);
    }
  }
}
