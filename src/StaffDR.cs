/*
 * Wraps the first row of the "Staff" table of a DataSet, as GetStaffDataSet fills it.
 */
using System.Data;

namespace Veldazo
{
  public class StaffDR : BaseDR
  {
    public StaffDR(DataSet ds) : base(ds.Tables["Staff"].Rows[0])
    {
    }

    public string Description
    {
      get { return row["Description"] as string; }
    }

    public int Branch
    {
      get { return (int) row["Branch"]; }
    }
  }
}
