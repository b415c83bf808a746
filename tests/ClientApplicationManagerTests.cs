/*
 * Tests ClientApplicationManager against the MariaDB databases that DatabaseFixture builds. They
 * cover sign-in, roles held directly and through groups, branch checks and where clauses, the
 * linked account, company settings, module flags, and the national stock and supplier sign-ins.
 * Because the manager is shared, each test starts with its own Login, and several tests sign in a
 * second user to show that nothing from the first user remains. The expected outcomes trace back
 * to the rows in DatabaseFixture.MainRows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using Xunit;

namespace Veldazo.Tests
{
  /// <summary>
  /// Each test signs in through the one ClientApplicationManager of the process. The answers it keeps
  /// for the whole process (the module flags, IsPowerbaseAlriNia, the manager records) are each read
  /// by one test only, which checks them at that first read.
  /// </summary>
  public class ClientApplicationManagerTests : IClassFixture<DatabaseFixture>
  {
    /// <summary>
    /// Every fixture user has the password "pw". The server arguments are left empty and the
    /// database is always MainDatabase.
    /// </summary>
    private static ClientApplicationManager LoginAs(string userCode)
    {
      var manager = ClientApplicationManager.Instance;
      manager.Login(userCode, "pw", "", "", "", DatabaseFixture.MainDatabase);
      return manager;
    }

    /// <summary>
    /// Assert.Throws matches the exact type, so a refusal thrown as a subclass of Exception would
    /// fail the test rather than return its message.
    /// </summary>
    private static string Refusal(Action action)
    {
      return Assert.Throws<Exception>(action).Message;
    }

    /// <summary>
    /// The refusal while an update is in force in the main database; undo then puts the row back.
    /// </summary>
    private static string RefusalWhile(string update, string undo, Action action)
    {
      DatabaseFixture.Execute(update, DatabaseFixture.MainDatabase);
      try
      {
        return Refusal(action);
      }
      finally
      {
        // The undo runs in finally, so the main database is restored even when the refusal does
        // not happen, and later tests in the shared fixture read the original row.
        DatabaseFixture.Execute(undo, DatabaseFixture.MainDatabase);
      }
    }

    private static string CurrentDatabase(ServiceFactory factory)
    {
      // SELECT DATABASE() shows which database the factory's connection string names after a
      // sign-in.
      return (string) factory.GetCommonService().GetDataTableFromSql("SELECT DATABASE()").Rows[0][0];
    }

    [Fact]
    public void LoginLoadsUserStaffAndColoursAndRefusesAWrongPassword()
    {
      var manager = ClientApplicationManager.Instance;
      // An explicit server is passed here only so that ServerName can be checked.
      manager.Login("SAM", "pw", "127.0.0.1", "", "", DatabaseFixture.MainDatabase);
      Assert.Equal(2, manager.UserOid);
      Assert.Equal("SAM", manager.UserCode);
      Assert.Equal("Sam Smith", manager.UserDescription);
      Assert.Equal(1, manager.StaffOid);
      // The chain runs from SAM (user 2) to staff 1 ("Sam Staff", branch 1) to Branch 1, whose
      // company is 7.
      Assert.Equal("Sam Staff", manager.StaffDescription);
      Assert.Equal(1, manager.StaffBranchOid);
      Assert.Equal(7, manager.StaffCompanyOid);
      Assert.Equal(DatabaseFixture.MainDatabase, manager.DatabaseName);
      Assert.Equal("127.0.0.1", manager.ServerName);
      Assert.Equal(Color.Red.ToArgb(), manager.InputForeColour.ToArgb());
      Assert.Equal(Color.Yellow.ToArgb(), manager.InputBackColour.ToArgb());
      Assert.Equal(Color.Blue.ToArgb(), manager.ReadOnlyForeColour.ToArgb());
      Assert.Equal(Color.Lime.ToArgb(), manager.ReadOnlyBackColour.ToArgb());

      // The password is compared case for case.
      Assert.Equal("ApplicationManager.Login :: Login failed (Invalid User and/or Password)",
        Refusal(() => manager.Login("SAM", "PW", "", "", "", DatabaseFixture.MainDatabase)));
      // A refused login leaves DatabaseName empty rather than keeping the previous sign-in's
      // database.
      Assert.Equal("", manager.DatabaseName);
    }

    [Fact]
    public void AdminPassesEveryRoleAndBranchCheck()
    {
      var manager = LoginAs("ADMIN");
      Assert.True(manager.IsUserAdmin);
      manager.CheckUserIsAdmin();
      // ADMIN has no role rows in the fixture, yet every check here passes; the specific check
      // below is the exception and ignores admin status.
      manager.CheckUserContainsSecurityRole(1);
      manager.CheckUserContainsSecurityRole("TDACCTS");
      manager.CheckUserContainsSecurityRole(new List<int> { 1 });
      manager.CheckUserContainsTradeDesktopAccountRole();
      manager.CheckStaffHasBranchInputAccess(3);
      Assert.False(manager.DoesUserContainSpecificSecurityRole(1));

      manager = LoginAs("SAM");
      Assert.False(manager.IsUserAdmin);
      Assert.Equal("ACCESS RESTRICTION : Sam Smith is not an Administrator", Refusal(() => manager.CheckUserIsAdmin()));
    }

    [Fact]
    public void UserRolesComeDirectlyAndThroughGroups()
    {
      // SAM holds SALES directly (UserXSecurityRole user 2, role 2) and STOCK through group 10.
      // The codes are sorted so that the test does not depend on row order.
      var manager = LoginAs("SAM");
      var codes = manager.AuthorisedSecurityRoleDT.Rows.Cast<DataRow>().Select(dr => new SecurityRoleDR(dr).Code);
      Assert.Equal(new[] { "SALES", "STOCK" }, codes.OrderBy(code => code));
      Assert.True(manager.DoesUserContainSecurityRole(3));
      Assert.False(manager.DoesUserContainSecurityRole(1));
      // Role 0 counts as held by anyone, an empty code counts as not held, and the specific check
      // treats 0 as not held.
      Assert.True(manager.DoesUserContainSecurityRole(0));
      Assert.True(manager.DoesUserContainSecurityRole("SALES"));
      Assert.False(manager.DoesUserContainSecurityRole(""));
      Assert.True(manager.DoesUserContainSpecificSecurityRole(2));
      Assert.False(manager.DoesUserContainSpecificSecurityRole(0));
      string message;
      // The list check passes when any one role is held: 3 is held here and 1 is not.
      Assert.True(manager.DoesUserContainSecurityRole(new List<int> { 1, 3 }, out message));
      Assert.True(manager.DoesUserContainSecurityRole(new List<int> { 0 }, out message));
    }

    [Fact]
    public void RoleChecksNameTheMissingRoles()
    {
      // Signed in after a user with roles, so none of those roles may be kept.
      LoginAs("SAM");
      // NOBODY has no role rows, direct or through a group.
      var manager = LoginAs("NOBODY");
      Assert.False(manager.DoesUserContainSecurityRole("SALES"));
      string message;
      Assert.False(manager.DoesUserContainSecurityRole(new List<int> { 1, 0, 2 }, out message));
      // For the list {1, 0, 2}, the message names roles 1 and 2 by description, joined with "or",
      // and leaves out 0.
      Assert.Equal("ACCESS RESTRICTION : No Body requires Trade Desktop Accounts or Sales Security Role(s)", message);

      var refusal = "ACCESS RESTRICTION : No Body is not a member of the [Trade Desktop Accounts] Security Role";
      Assert.Equal(refusal, Refusal(() => manager.CheckUserContainsSecurityRole(1)));
      Assert.Equal(refusal, Refusal(() => manager.CheckUserContainsSecurityRole("TDACCTS")));
      Assert.Equal("ACCESS RESTRICTION : No Body is not a member of the [Trade Desktop Accounts, Sales] Security Role(s)",
        Refusal(() => manager.CheckUserContainsSecurityRole(new List<int> { 1, 2 })));
      // Unlike the checks above, this refusal names the role code TDACCTS as well as its
      // description.
      Assert.Equal("ACCESS RESTRICTION : No Body is not a member of the [TDACCTS] 'Trade Desktop Accounts' security role",
        Refusal(() => manager.CheckUserContainsTradeDesktopAccountRole()));
      // A quote and a backslash in the code stay inside the SQL literal.
      Assert.Equal("ACCESS RESTRICTION : No Body is not a member of the [Quoted] Security Role",
        Refusal(() => manager.CheckUserContainsSecurityRole("Q'\\")));
    }

    [Fact]
    public void StaffBranchAccessAndWhereClauses()
    {
      var manager = LoginAs("SAM");
      // SAM's input branches are 1 and 2 (StaffInputBranch rows for staff 1), so branch 2 passes
      // and branch 3 is refused.
      manager.CheckStaffHasBranchInputAccess(2);
      Assert.Equal("Access Restriction Staff not permitted to access branch details",
        Refusal(() => manager.CheckStaffHasBranchInputAccess(3)));
      // A non-zero branch adds the "=" part before the staff IN list.
      Assert.Equal(" AND Invoice.Branch = 2 AND Invoice.Branch IN (1, 2)",
        manager.GetStaffInputBranchWhereClause("Invoice.", 2));
      // Branch 0 adds no "=" part, and SAM's only reporting branch is 3.
      Assert.Equal(" AND Branch IN (3)", manager.GetStaffReportingBranchWhereClause("", 0));

      // NINA is staff 2, who has no input or reporting branch rows.
      manager = LoginAs("NINA");
      Assert.Equal("Staff Input Branch table not found", Refusal(() => manager.CheckStaffHasBranchInputAccess(1)));
      // An empty staff table would give "IN ()", so this empty result shows that no staff branch
      // list is applied for NINA.
      Assert.Equal("", manager.GetStaffInputBranchWhereClause("Invoice.", 0));
      Assert.Equal(" AND Branch = 4", manager.GetStaffReportingBranchWhereClause("", 4));
    }

    [Fact]
    public void AccountOidIsTheLastLinkedAccount()
    {
      // SAM's accounts are 50 and 51, linked by Oid 1 and Oid 2. LoginService orders them by Oid,
      // and the last one, 51, is the result.
      Assert.Equal(51, LoginAs("SAM").AccountOid);
      var manager = LoginAs("NOBODY");
      // NOBODY has no UserXAccount rows, so reading AccountOid throws instead of returning a
      // value.
      Assert.Equal("ACCESS RESTRICTION : No Body requires an associated account to be set up.  " +
        "Please contact the system administrator", Assert.Throws<Exception>(() => manager.AccountOid).Message);
    }

    [Fact]
    public void CompanySettingsComeFromTheManagerRecords()
    {
      // NINA's staff member has no branch, so the company is the database's default, even after a
      // user whose staff branch has one, and before anything else has read DatabaseManagerDR.
      LoginAs("SAM");
      var manager = LoginAs("NINA");
      Assert.Equal(5, manager.StaffCompanyOid);
      Assert.Equal(5, manager.DatabaseManagerDR.DefaultCompany);
      // The DatabaseManager row holds 5, 2 and 0 after its Oid, read here as the default company,
      // quantity places 2, and the stored price places.
      Assert.Equal(2, manager.QuantityDecimalPlaces);
      // A stored 0 reads as 3.
      Assert.Equal(3, manager.PriceDecimalPlaces);
      // PayableManager and ReceivableManager each hold one row in the fixture.
      Assert.NotNull(manager.PayableManagerDR);
      Assert.NotNull(manager.ReceivableManagerDR);
    }

    [Fact]
    public void ModulesAreInstalledWhenTheirManagerTableIsThere()
    {
      var manager = LoginAs("SAM");
      // MainRows creates TransportManager and PayManager, and no AdvertisingManager table is made,
      // so advertising reads false.
      Assert.True(manager.IsTransportSystemActive);
      Assert.False(manager.IsAdvertisingSystemActive);
      Assert.True(manager.IsPayrollSystemActive);
    }

    [Fact]
    public void NationalStockSignsInWithTheStockManagerDetails()
    {
      var manager = LoginAs("SAM");
      // Before NationalStockFactory is set, the call is refused with this message, even though
      // StockManager holds a web site.
      Assert.Equal("The national stock web site has not been setup on the stock manager",
        Refusal(() => manager.LoginNationalStock()));
      manager.NationalStockFactory = new ServiceFactory(DatabaseFixture.ServerConnection);
      manager.LoginNationalStock();
      // After the sign-in, the national factory's connection names StockManager's
      // NationalStockDatabase.
      Assert.Equal(DatabaseFixture.NationalDatabase, CurrentDatabase(manager.NationalStockFactory));
      // NationalRows gives the NATIONAL user the PBASECLIENT role.
      Assert.True(manager.IsPowerbaseAlriNia);
      // An empty national database name is refused, and the undo restores the fixture's value.
      Assert.Equal("The national stock database has not been setup on the database manager",
        RefusalWhile("UPDATE StockManager SET NationalStockDatabase = ''",
          "UPDATE StockManager SET NationalStockDatabase = 'veldazo_national_test'", () => manager.LoginNationalStock()));
    }

    [Fact]
    public void SupplierServiceSignsInWithTheWholesalerDetails()
    {
      var manager = LoginAs("SAM");
      // Before WholesalerFactory is set, the supplier sign-in is refused.
      Assert.Equal("The supplier service has not been setup on the database manager",
        Refusal(() => manager.LoginSupplierService()));
      manager.WholesalerFactory = new ServiceFactory(DatabaseFixture.ServerConnection);
      manager.LoginSupplierService();
      // The supplier database is DatabaseManager's WholesalerDatabase, which the fixture points at
      // the national stock database.
      Assert.Equal(DatabaseFixture.NationalDatabase, CurrentDatabase(manager.WholesalerFactory));
      // A NULL WholesalerDatabase is refused, just as an empty NationalStockDatabase is above.
      Assert.Equal("The supplier service database has not been setup on the database manager",
        RefusalWhile("UPDATE DatabaseManager SET WholesalerDatabase = NULL",
          "UPDATE DatabaseManager SET WholesalerDatabase = 'veldazo_national_test'", () => manager.LoginSupplierService()));
    }

    [Fact]
    public void ReloadDetailsGiveTheFirstValueOrEmpty()
    {
      var manager = LoginAs("SAM");
      // Returns the first column of the first row, or "" when the query finds no rows.
      Assert.Equal("Sam Smith", manager.GetReloadDetails("SELECT Description FROM [User] WHERE Code = 'SAM'"));
      Assert.Equal("", manager.GetReloadDetails("SELECT Description FROM [User] WHERE Code = 'NONE'"));
    }
  }
}
