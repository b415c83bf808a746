/*
 * Reads the Account column of one UserXAccount row as an int.
 */
using System.Data;

namespace Veldazo
{
  public class UserXAccountDR : BaseDR
  {
    public UserXAccountDR(DataRow row) : base(row)
    {
    }

    public int Account
    {
      get { return (int) row["Account"]; }
    }
  }
}
