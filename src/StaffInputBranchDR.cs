/*
 * Reads the Branch column of one StaffInputBranch row as an int.
 */
using System.Data;

namespace Veldazo
{
  public class StaffInputBranchDR : BaseDR
  {
    public StaffInputBranchDR(DataRow row) : base(row)
    {
    }

    public int Branch
    {
      get { return (int) row["Branch"]; }
    }
  }
}
