using System.Data;

namespace Veldazo
{
  public class BranchDR : BaseDR
  {
    public BranchDR(DataSet ds) : base(ds.Tables["Branch"].Rows[0])
    {
    }

    public int Company
    {
      get { return (int) row["Company"]; }
    }

    public static string GetStaffInputBranchWhereClause(string prefixSQL, int branchOid, DataTable dtStaffInputBranch)
    {
      return GetStaffBranchWhereClause(prefixSQL, branchOid, dtStaffInputBranch);
    }

    public static string GetStaffReportingBranchWhereClause(string prefixSQL, int branchOid,
      DataTable dtStaffReportingBranch)
    {
      return GetStaffBranchWhereClause(prefixSQL, branchOid, dtStaffReportingBranch);
    }

    /// <summary>
    /// The condition a query appends to limit its Branch column, prefixSQL (as in "Invoice.")
    /// standing before the column name: the one branch when branchOid is not 0, and the branches
    /// of the staff table when there is one. For example " AND Invoice.Branch IN (1, 2)".
    /// </summary>
    private static string GetStaffBranchWhereClause(string prefixSQL, int branchOid, DataTable dtStaffBranch)
    {
      var result = "";
      if (branchOid != 0)
      {
        result += " AND " + prefixSQL + "Branch = " + branchOid;
      }
      if (dtStaffBranch != null)
      {
        var branchList = "";
        foreach (DataRow dr in dtStaffBranch.Rows)
        {
          branchList = HelperString.AddWithComma(branchList, dr["Branch"].ToString());
        }
        result += " AND " + prefixSQL + "Branch IN (" + branchList + ")";
      }
      return result;
    }
  }
}
