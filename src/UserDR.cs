/*
 * Typed read access to one User row. The constructor takes Rows[0] of the DataSet's "User" table,
 * so it needs the DataSet from a good LoginService.Login, not the null returned for a refused one.
 */
using System.Data;

namespace Veldazo
{
  /// <summary>
  /// The signed-in user: the row of the "User" table that the login service returns.
  /// </summary>
  public class UserDR : BaseDR
  {
    public UserDR(DataSet ds) : base(ds.Tables["User"].Rows[0])
    {
    }

    /// <summary>
    /// The int and bool properties are unboxing casts, so a NULL column throws rather than reading
    /// as 0 or false, while the strings read NULL as null.
    /// </summary>
    public int Oid
    {
      get { return (int) row["Oid"]; }
    }

    public string Code
    {
      get { return row["Code"] as string; }
    }

    public string Password
    {
      get { return row["Password"] as string; }
    }

    public string Description
    {
      get { return row["Description"] as string; }
    }

    public int Staff
    {
      get { return (int) row["Staff"]; }
    }

    public bool IsAdmin
    {
      get { return (bool) row["IsAdmin"]; }
    }

    public int StyleForeColour
    {
      get { return (int) row["StyleForeColour"]; }
    }

    public int StyleBackColour
    {
      get { return (int) row["StyleBackColour"]; }
    }

    public int BorderForeColour
    {
      get { return (int) row["BorderForeColour"]; }
    }

    public int BorderBackColour
    {
      get { return (int) row["BorderBackColour"]; }
    }
  }
}
