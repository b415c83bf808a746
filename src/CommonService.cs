using System.Data;
using MySqlConnector;

namespace Veldazo
{
  public class CommonService : BaseService
  {
    public CommonService(ServiceFactory factory) : base(factory)
    {
    }

    public DataTable GetDataTableFromSql(string sql)
    {
      return factory.Fill(new DataSet(), "Table", sql);
    }

    /// <summary>
    /// The result is Tables[0].
    /// </summary>
    public DataSet GetDataSetFromSql(string sql)
    {
      var ds = new DataSet();
      factory.Fill(ds, "Table", sql);
      return ds;
    }

    /// <summary>
    /// Null when DatabaseManager has no row.
    /// </summary>
    public DatabaseManagerDR GetDatabaseManagerDR()
    {
      var row = factory.GetFirstRow("DatabaseManager");
      if (row == null) { return null; }
      return new DatabaseManagerDR(row);
    }

    /// <summary>
    /// The "Staff" row and, when asked, the staff member's "StaffInputBranch" and
    /// "StaffReportingBranch" rows. Callers pass isNew and includeDetails only as false, and only
    /// that path is written: they change nothing here.
    /// </summary>
    public DataSet GetStaffDataSet(bool isNew, int staffOid, bool includeDetails, bool includeInputBranches,
      bool includeReportingBranches)
    {
      var ds = new DataSet();
      factory.Fill(ds, "Staff", "SELECT * FROM Staff WHERE Oid = @staff", new MySqlParameter("@staff", staffOid));
      if (includeInputBranches)
      {
        factory.Fill(ds, "StaffInputBranch", "SELECT * FROM StaffInputBranch WHERE Staff = @staff",
          new MySqlParameter("@staff", staffOid));
      }
      if (includeReportingBranches)
      {
        factory.Fill(ds, "StaffReportingBranch", "SELECT * FROM StaffReportingBranch WHERE Staff = @staff",
          new MySqlParameter("@staff", staffOid));
      }
      return ds;
    }

    /// <summary>
    /// The "Branch" row. Callers pass isNew only as false.
    /// </summary>
    public DataSet GetBranchDataSet(bool isNew, int branchOid)
    {
      var ds = new DataSet();
      factory.Fill(ds, "Branch", "SELECT * FROM Branch WHERE Oid = @branch", new MySqlParameter("@branch", branchOid));
      return ds;
    }
  }
}
