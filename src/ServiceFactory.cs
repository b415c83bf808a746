using System.Data;
using MySqlConnector;

namespace Veldazo
{
  /// <summary>
  /// Hands out the services, each working on the MariaDB database that this factory's connection
  /// string names. A good login through its LoginService points the factory at that login's server
  /// and database. Every connection runs in MSSQL mode, so SQL written for SQL Server, such as
  /// [User], runs unchanged.
  /// </summary>
  public class ServiceFactory
  {
    private string connectionString;

    public ServiceFactory(string connectionString)
    {
      this.connectionString = connectionString;
    }

    public string ConnectionString
    {
      get { return connectionString; }
      set { connectionString = value; }
    }

    public LoginService GetLoginService()
    {
      return new LoginService(this);
    }

    public CommonService GetCommonService()
    {
      return new CommonService(this);
    }

    public StockService GetStockService()
    {
      return new StockService(this);
    }

    public TransportService GetTransportService()
    {
      return new TransportService(this);
    }

    public AdvertisingService GetAdvertisingService()
    {
      return new AdvertisingService(this);
    }

    public PayrollService GetPayrollService()
    {
      return new PayrollService(this);
    }

    public PayableService GetPayableService()
    {
      return new PayableService(this);
    }

    public ReceivableService GetReceivableService()
    {
      return new ReceivableService(this);
    }

    /// <summary>
    /// Runs sql with its parameters and adds the rows to ds as the table tableName.
    /// </summary>
    public DataTable Fill(DataSet ds, string tableName, string sql, params MySqlParameter[] parameters)
    {
      using (var connection = new MySqlConnection(connectionString))
      {
        connection.Open();
        using (var command = new MySqlCommand("SET SESSION sql_mode = 'MSSQL'", connection))
        {
          command.ExecuteNonQuery();
          command.CommandText = sql;
          command.Parameters.AddRange(parameters);
          new MySqlDataAdapter(command).Fill(ds, tableName);
        }
      }
      return ds.Tables[tableName];
    }

    /// <summary>
    /// The first row of a settings table such as DatabaseManager, or null when it has none.
    /// </summary>
    public DataRow GetFirstRow(string tableName)
    {
      var dt = Fill(new DataSet(), tableName, "SELECT * FROM " + tableName);
      if (dt.Rows.Count == 0) { return null; }
      return dt.Rows[0];
    }

    /// <summary>
    /// True when the database this factory works in holds the table: a module is installed when its
    /// manager table is there.
    /// </summary>
    public bool IsTableInDatabase(string tableName)
    {
      var dt = Fill(new DataSet(), "Tables",
        "SELECT TABLE_NAME FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @tableName",
        new MySqlParameter("@tableName", tableName));
      return dt.Rows.Count > 0;
    }
  }
}
