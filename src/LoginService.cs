using System.Data;
using MySqlConnector;

namespace Veldazo
{
  public class LoginService : BaseService
  {
    public LoginService(ServiceFactory factory) : base(factory)
    {
    }

    /// <summary>
    /// A server, server user or server password that is not empty replaces the factory's, and
    /// databaseName picks the database. Returns the matching "User" row with that user's
    /// "UserXAccount" rows, or null when no user has that code and password. Only a good login
    /// points the factory at the new server and database.
    /// </summary>
    public DataSet Login(string userCode, string password, string serverName, string serverUserID,
      string serverPassword, string databaseName)
    {
      var builder = new MySqlConnectionStringBuilder(factory.ConnectionString);
      if (!string.IsNullOrEmpty(serverName)) { builder.Server = serverName; }
      if (!string.IsNullOrEmpty(serverUserID)) { builder.UserID = serverUserID; }
      if (!string.IsNullOrEmpty(serverPassword)) { builder.Password = serverPassword; }
      if (!string.IsNullOrEmpty(databaseName)) { builder.Database = databaseName; }
      var loginFactory = new ServiceFactory(builder.ConnectionString);

      var ds = new DataSet();
      var dtUser = loginFactory.Fill(ds, "User", "SELECT * FROM [User] WHERE Code = @code AND Password = @password",
        new MySqlParameter("@code", userCode), new MySqlParameter("@password", password));
      if (dtUser.Rows.Count == 0) { return null; }
      loginFactory.Fill(ds, "UserXAccount", "SELECT * FROM UserXAccount WHERE [User] = @user ORDER BY Oid",
        new MySqlParameter("@user", dtUser.Rows[0]["Oid"]));
      factory.ConnectionString = loginFactory.ConnectionString;
      return ds;
    }
  }
}
