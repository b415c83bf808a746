/*
 * Typed access to one SecurityRole row; Program and the tests wrap the rows of
 * AuthorisedSecurityRoleDT with it to read Code.
 */
using System.Data;

namespace Veldazo
{
  public class SecurityRoleDR : BaseDR
  {
    public SecurityRoleDR(DataRow row) : base(row)
    {
    }

    public int Oid
    {
      get { return (int) row["Oid"]; }
    }

    public string Code
    {
      get { return row["Code"] as string; }
    }

    public string Description
    {
      get { return row["Description"] as string; }
    }
  }
}
