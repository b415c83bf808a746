/*
 * Builds both test databases from scratch: it drops and recreates them, then runs schema.sql
 * followed by each database's rows as one command text. Finally it points the shared manager at
 * the server with no database chosen, so each Login names the database. xUnit makes one instance
 * for the test class through IClassFixture.
 */
using System;
using System.IO;
using MySqlConnector;

namespace Veldazo.Tests
{
  /// <summary>
  /// Makes the main and the national stock databases from db/schema.sql with the rows that the
  /// tests read, and gives ClientApplicationManager its factory. The national stock database also
  /// serves as the supplier's.
  /// </summary>
  public class DatabaseFixture
  {
    /// <summary>
    /// No Database is named here; Execute appends one and Login supplies its own.
    /// </summary>
    public const string ServerConnection = "Server=127.0.0.1;User ID=veldazo;Password=veldazo";
    public const string MainDatabase = "veldazo_test";
    public const string NationalDatabase = "veldazo_national_test";

    /// <summary>
    /// SAM is user 2, staff 1 in branch 1 (company 7), with input branches 1 and 2 and reporting
    /// branch 3. NINA is staff 2 with branch 0, while ADMIN and NOBODY have staff 0.
    /// </summary>
    private const string MainRows = @"
      INSERT INTO Branch VALUES (1, 7), (2, 8), (3, 9);
      INSERT INTO Staff VALUES (1, 'Sam Staff', 1), (2, 'Nina Staff', 0);
      INSERT INTO StaffInputBranch VALUES (1, 1, 1), (2, 1, 2);
      INSERT INTO StaffReportingBranch VALUES (1, 1, 3);
      INSERT INTO [User] VALUES (1, 'ADMIN', 'pw', 'Ada Admin', 0, TRUE, 0, 0, 0, 0),
        (2, 'SAM', 'pw', 'Sam Smith', 1, FALSE, -65536, -256, -16776961, -16711936),
        (3, 'NINA', 'pw', 'Nina Null', 2, FALSE, 0, 0, 0, 0),
        (4, 'NOBODY', 'pw', 'No Body', 0, FALSE, 0, 0, 0, 0);
      INSERT INTO UserXAccount VALUES (1, 2, 50), (2, 2, 51);
      INSERT INTO SecurityRole VALUES (1, 'TDACCTS', 'Trade Desktop Accounts'), (2, 'SALES', 'Sales'),
        (3, 'STOCK', 'Stock Control'), (4, 'Q''\\', 'Quoted');
      INSERT INTO UserXSecurityRole VALUES (1, 2, 2);
      INSERT INTO UserXSecurityGroup VALUES (1, 2, 10);
      INSERT INTO SecurityGroupXSecurityRole VALUES (1, 10, 3);
      INSERT INTO DatabaseManager VALUES (1, 5, 2, 0, 'https://supplier.example', 'veldazo_national_test',
        'SUPPLIER', 'pw');
      INSERT INTO StockManager VALUES (1, 'https://stock.example', 'veldazo_national_test', 'NATIONAL', 'pw');
      INSERT INTO PayableManager VALUES (1);
      INSERT INTO ReceivableManager VALUES (1);
      CREATE TABLE TransportManager (Oid INT NOT NULL PRIMARY KEY);
      CREATE TABLE PayManager (Oid INT NOT NULL PRIMARY KEY);";

    /// <summary>
    /// Only four User columns are given. NATIONAL and SUPPLIER use "pw", matching the credentials
    /// stored in StockManager and DatabaseManager.
    /// </summary>
    private const string NationalRows = @"
      INSERT INTO [User] (Oid, Code, Password, Description) VALUES (1, 'NATIONAL', 'pw', 'National Stock'),
        (2, 'SUPPLIER', 'pw', 'Supplier');
      INSERT INTO SecurityRole VALUES (1, 'PBASECLIENT', 'Powerbase Client');
      INSERT INTO UserXSecurityRole VALUES (1, 1, 1);";

    public DatabaseFixture()
    {
      var schema = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql"));
      foreach (var database in new[] { MainDatabase, NationalDatabase })
      {
        // This uses an empty database name because the databases being dropped and created cannot
        // be the connection's default.
        Execute("DROP DATABASE IF EXISTS " + database + "; CREATE DATABASE " + database, "");
      }
      // The schema comes first in the same text, so that the tables exist before the inserts run.
      Execute(schema + MainRows, MainDatabase);
      Execute(schema + NationalRows, NationalDatabase);
      ClientApplicationManager.Instance.Factory = new ServiceFactory(ServerConnection);
    }

    public static void Execute(string sql, string database)
    {
      using (var connection = new MySqlConnection(ServerConnection + ";Database=" + database))
      {
        connection.Open();
        // Each call opens its own connection and runs the whole text as a single command.
        new MySqlCommand(sql, connection).ExecuteNonQuery();
      }
    }
  }
}
