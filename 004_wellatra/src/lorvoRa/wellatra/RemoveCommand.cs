/*
 * Detaches an audit account by replacing a Finance.Account's Audit with a fresh AuditAccount whose
 * fields are null and -1. Parameters of other types are ignored, and CanExecute always returns
 * true.
 */
using System;
using System.Windows.Input;
using wellatra;

namespace lorvoRa.wellatra
{
  public class RemoveCommand : ICommand
  {
    public String Name
    {
      get
      {
        return Translator.GetString("RemoveAuditAccount");
      }
    }

    public void Execute(Object Parameter)
    {
      Finance.Account args = Parameter as Finance.Account;

      if (args != null)
      {
        args.Audit = new AuditAccount();
      }
    }

    public bool CanExecute(object Parameter)
    {
      return (true);
    }

    public event EventHandler CanExecuteChanged;
  }
}
