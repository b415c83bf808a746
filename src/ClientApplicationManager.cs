/*
 * Holds client session state for the whole process in one lazily created instance: the service
 * factories, the logged-in user's record and colours, and cached staff, branch, security role and
 * manager rows. Login sends the credentials through the main factory's login service, and
 * SetUpUserDetails then loads the user, staff, branch and linked account rows and clears the
 * cached tables so their getters query again for the new user. Most getters query through Factory
 * on first use and keep the result, so Factory must be set before Login or any of them. Members
 * that read userDR also need a successful Login first. Role checks come in pairs: DoesUser…
 * methods return a bool, while Check… methods throw an exception whose message names the roles
 * that are missing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;

namespace Veldazo
{
  public class ClientApplicationManager
  {
    /// <summary>
    /// Created on first read of Instance and kept for the life of the process; the constructor is
    /// private, so Instance is the only way to obtain it.
    /// </summary>
    private static ClientApplicationManager theInstance = null;
    private static readonly object padlock = new object();

    /// <summary>
    /// These are the colours used until Login replaces them with the user's stored colours in
    /// SetUpUserDetails.
    /// </summary>
    private ClientApplicationManager()
    {
      inputForeColour = Color.Black;
      inputBackColour = Color.White;
      readOnlyForeColour = Color.Magenta;
      readOnlyBackColour = Color.DimGray;
    }

    public static ClientApplicationManager Instance
    {
      get
      {
        // The lock lets only one thread at a time test and create the instance, so two first
        // callers cannot each build their own copy.
        lock (padlock)
        {
          if (theInstance == null)
          {
            theInstance = new ClientApplicationManager();
          }
          return theInstance;
        }
      }
    }

    /// <summary>
    /// Login overwrites this field and the three colour fields after it; there is no setter, so
    /// only SetUpUserDetails changes them.
    /// </summary>
    private Color inputForeColour = Color.Black;
    public Color InputForeColour
    {
      get { return inputForeColour; }
    }

    private Color inputBackColour = Color.White;
    public Color InputBackColour
    {
      get { return inputBackColour; }
    }

    private Color readOnlyForeColour = Color.Magenta;
    public Color ReadOnlyForeColour
    {
      get { return readOnlyForeColour; }
    }

    private Color readOnlyBackColour = Color.DimGray;
    public Color ReadOnlyBackColour
    {
      get { return readOnlyBackColour; }
    }

    /// <summary>
    /// Fixed colour that does not depend on the user; Login never changes it.
    /// </summary>
    public Color FocusBackColour
    {
      get { return Color.PaleGoldenrod; }
    }

    /// <summary>
    /// Main service factory. Almost every lazy getter and check in this class calls it, so it must
    /// be assigned before Login and before any of those members are used.
    /// </summary>
    private ServiceFactory factory;
    public ServiceFactory Factory
    {
      get { return factory; }
      set { factory = value; }
    }

    /// <summary>
    /// Remains null unless set from outside; IsPowerbaseAlriNia returns false and
    /// LoginNationalStock throws while it is null.
    /// </summary>
    private ServiceFactory nationalStockFactory;
    public ServiceFactory NationalStockFactory
    {
      get { return nationalStockFactory; }
      set { nationalStockFactory = value; }
    }


    private ServiceFactory wholesalerFactory;
    public ServiceFactory WholesalerFactory
    {
      get { return wholesalerFactory; }
      set { wholesalerFactory = value; }
    }

    private bool onlyShowBrowseInAllLookups;
    public bool OnlyShowBrowseInAllLookups
    {
      get { return onlyShowBrowseInAllLookups; }
      set { onlyShowBrowseInAllLookups = value; }
    }

    private bool showCodeInAllLookups;
    public bool ShowCodeInAllLookups
    {
      get { return showCodeInAllLookups; }
      set { showCodeInAllLookups = value; }
    }

    /// <summary>
    /// The checked flag is set before the lookup runs, so a single failed attempt caches false for
    /// the rest of the session, and the lookup is never retried.
    /// </summary>
    private bool isPowerbaseAlriNiaChecked = false;
    private bool powerbaseAlriNia = false;
    public bool IsPowerbaseAlriNia
    {
      get
      {
        if (isPowerbaseAlriNiaChecked) { return powerbaseAlriNia; }
        isPowerbaseAlriNiaChecked = true;
        powerbaseAlriNia = false;
        // Any failure is caught below and leaves the result false. This covers missing settings, a
        // rejected login, a null main factory and an empty result table.
        try
        {
          if (nationalStockFactory == null) { return powerbaseAlriNia; }
          // The national stock settings come from the stock manager row read through the main
          // factory, while the login and the later queries go through nationalStockFactory.
          var stockService = factory.GetStockService();
          var drStockManager = stockService.GetStockManagerDR();
          if (string.IsNullOrEmpty(drStockManager.NationalStockWebSite))
          {
            throw new Exception("The national stock web site has not been setup on the database manager");
          }
          if (string.IsNullOrEmpty(drStockManager.NationalStockDatabase))
          {
            throw new Exception("The national stock database has not been setup on the database manager");
          }
          var loginService = nationalStockFactory.GetLoginService();
          loginService.Login(drStockManager.NationalStockUserID, drStockManager.NationalStockPassword, "", "", "",
            drStockManager.NationalStockDatabase);
          var commonService = nationalStockFactory.GetCommonService();
          // Looks up the national user's row by code. The result is true only if that user also
          // has the security role whose code is PBASECLIENT.
          var dtUser = commonService.GetDataTableFromSql("SELECT * from [User] where Code = '" +
                                                         HelperString.SqlSafe(drStockManager.NationalStockUserID) +
                                                         "'");
          if (dtUser.Rows.Count > 0)
          {
            // The user's OID is read from the first row only; any further rows with the same code
            // are ignored.
            var oidUser = (int) dtUser.Rows[0]["OID"];
            var sql = "SELECT SecurityRole.OID from [UserXSecurityRole] ";
            sql += " inner join SecurityRole on SecurityRole.Oid = UserXSecurityRole.SecurityRole ";
            sql += " WHERE UserXSecurityRole.[User] = " + oidUser + " AND SecurityRole.Code = 'PBASECLIENT' ";
            var dtUserRole = commonService.GetDataTableFromSql(sql);
            if (dtUserRole.Rows.Count > 0)
            {
              powerbaseAlriNia = true;
            }
          }
        }
        catch (Exception)
        {
        }
        return powerbaseAlriNia;
      }
    }
    private bool transportSystemChecked = false;
    private bool transportSystemActive = false;
    public bool IsTransportSystemActive
    {
      get
      {
        // The flag is set only after the service call returns, so an exception here leaves the
        // flag false and the next read calls the service again. This differs from
        // IsPowerbaseAlriNia, which never retries.
        if (transportSystemChecked) { return transportSystemActive; }
        var transportService = factory.GetTransportService();
        transportSystemActive = transportService.IsTransportManagerInDatabase();
        transportSystemChecked = true;
        return transportSystemActive;
      }
    }

    private bool advertisingSystemChecked = false;
    private bool advertisingSystemActive = false;
    public bool IsAdvertisingSystemActive
    {
      get
      {
        // Same caching pattern as IsTransportSystemActive: the cached value is kept only after the
        // service call returns without an exception.
        if (advertisingSystemChecked) { return advertisingSystemActive; }
        var advertisingService = factory.GetAdvertisingService();
        advertisingSystemActive = advertisingService.IsAdvertisingManagerInDatabase();
        advertisingSystemChecked = true;
        return advertisingSystemActive;
      }
    }

    private bool payrollSystemChecked = false;
    private bool payrollSystemActive = false;
    public bool IsPayrollSystemActive
    {
      get
      {
        // Same caching pattern: a failed service call is not cached, and the next read tries
        // again.
        if (payrollSystemChecked) { return payrollSystemActive; }
        var payrollService = factory.GetPayrollService();
        payrollSystemActive = payrollService.IsPayManagerInDatabase();
        payrollSystemChecked = true;
        return payrollSystemActive;
      }
    }

    /// <summary>
    /// Throws instead of returning when the national stock setup is incomplete. Callers that only
    /// need a yes or no use IsPowerbaseAlriNia.
    /// </summary>
    public void LoginNationalStock()
    {
      if (nationalStockFactory == null)
      {
        throw new Exception("The national stock web site has not been setup on the stock manager");
      }
      // The settings are read from the stock manager row through the main factory each time this
      // is called; nothing here caches them. The login itself uses nationalStockFactory.
      var stockService = factory.GetStockService();
      var drStockManager = stockService.GetStockManagerDR();
      if (string.IsNullOrEmpty(drStockManager.NationalStockWebSite))
      {
        throw new Exception("The national stock web site has not been setup on the database manager");
      }
      if (string.IsNullOrEmpty(drStockManager.NationalStockDatabase))
      {
        throw new Exception("The national stock database has not been setup on the database manager");
      }
      var loginService = nationalStockFactory.GetLoginService();
      loginService.Login(drStockManager.NationalStockUserID, drStockManager.NationalStockPassword, "", "", "",
        drStockManager.NationalStockDatabase);
    }

    public void LoginSupplierService()
    {
      if (wholesalerFactory == null)
      {
        throw new Exception("The supplier service has not been setup on the database manager");
      }
      // Reads a fresh database manager row on each call instead of the cached DatabaseManagerDR
      // property, so recent changes to the wholesaler settings are picked up.
      var commonService = factory.GetCommonService();
      var drDatabaseManager = commonService.GetDatabaseManagerDR();
      if (string.IsNullOrEmpty(drDatabaseManager.WholesalerWebSite))
      {
        throw new Exception("The supplier service has not been setup on the database manager");
      }
      if (string.IsNullOrEmpty(drDatabaseManager.WholesalerDatabase))
      {
        throw new Exception("The supplier service database has not been setup on the database manager");
      }
      var loginService = wholesalerFactory.GetLoginService();
      loginService.Login(drDatabaseManager.WholesalerUserID, drDatabaseManager.WholesalerPassword, "", "", "",
        drDatabaseManager.WholesalerDatabase);
    }

    private string databaseName;
    public string DatabaseName
    {
      get { return databaseName; }
    }

    private string serverName;
    public string ServerName
    {
      get { return serverName; }
    }

    /// <summary>
    /// Every field in this group is reset and filled by SetUpUserDetails. Before a successful
    /// Login, userDR is null, so the properties that read it throw.
    /// </summary>
    private DataSet userDataSet;
    private UserDR userDR;
    private DataSet staffDataSet;
    private StaffDR staffDR;
    private BranchDR staffBranchDR;

    public int UserOid
    {
      get
      {
        return userDR.Oid;
      }
    }

    public string UserCode
    {
      get
      {
        return userDR.Code;
      }
    }

    public string UserPassword
    {
      get
      {
        return userDR.Password;
      }
    }

    public string UserDescription
    {
      get
      {
        return userDR.Description;
      }
    }

    /// <summary>
    /// Reads the staff link straight from the user row, which works even when no staff row has been
    /// loaded. A value of 0 means the user has no staff record.
    /// </summary>
    public int StaffOid
    {
      get
      {
        return userDR.Staff;
      }
    }

    public string StaffDescription
    {
      get
      {
        var result = "";
        if (staffDR != null) result = staffDR.Description;
        return result;
      }
    }

    /// <summary>
    /// Returns 0 when the user has no staff row; SetUpUserDetails only loads one when userDR.Staff
    /// is not zero.
    /// </summary>
    public int StaffBranchOid
    {
      get
      {
        if (staffDR == null) return 0;
        return staffDR.Branch;
      }
    }

    /// <summary>
    /// Chooses the company in this order: the staff member's branch company, then the database
    /// manager's default company, then 0. Note that reading DatabaseManagerDR may query the
    /// database the first time.
    /// </summary>
    public int StaffCompanyOid
    {
      get
      {
        if (staffBranchDR != null) { return staffBranchDR.Company; }
        var drDatabaseManager = DatabaseManagerDR;
        if (drDatabaseManager != null) { return drDatabaseManager.DefaultCompany; }
        return 0;
      }
    }

    private DataTable staffInputBranchDT;
    public DataTable StaffInputBranchDT
    {
      get
      {
        // A table that has been loaded is kept even when it has no rows, so it is not queried
        // again until the next Login clears it. Callers still get null for an empty table.
        if (staffInputBranchDT == null && StaffOid != 0)
        {
          var commonService = factory.GetCommonService();
          var dsStaff = commonService.GetStaffDataSet(false, StaffOid, false, true, false);
          staffInputBranchDT = dsStaff.Tables["StaffInputBranch"];
        }
        if (staffInputBranchDT == null || staffInputBranchDT.Rows.Count == 0) return null;
        return staffInputBranchDT;
      }
    }

    /// <summary>
    /// Admins pass without any lookup. Other users need a StaffInputBranch row whose Branch
    /// matches; a missing or empty table throws a message that differs from the message for a
    /// branch that is simply not listed.
    /// </summary>
    public void CheckStaffHasBranchInputAccess(int branchOid)
    {
      if (userDR.IsAdmin) { return; }
      var dtInputBranch = StaffInputBranchDT;
      if (dtInputBranch == null)
        throw new Exception("Staff Input Branch table not found");
      foreach (DataRow dr in dtInputBranch.Rows)
      {
        var drInput = new StaffInputBranchDR(dr);
        if (drInput.Branch == branchOid) { return; }
      }
      throw new Exception("Access Restriction Staff not permitted to access branch details");
    }

    private DataTable staffReportingBranchDT;
    public DataTable StaffReportingBranchDT
    {
      get
      {
        // Same caching rule as StaffInputBranchDT. The last argument to GetStaffDataSet here asks
        // for the reporting branch table instead of the input branch table.
        if (staffReportingBranchDT == null && StaffOid != 0)
        {
          var commonService = factory.GetCommonService();
          var dsStaff = commonService.GetStaffDataSet(false, StaffOid, false, false, true);
          staffReportingBranchDT = dsStaff.Tables["StaffReportingBranch"];
        }
        if (staffReportingBranchDT == null || staffReportingBranchDT.Rows.Count == 0) return null;
        return staffReportingBranchDT;
      }
    }

    private DataTable authorisedSecurityRoleDT;
    public DataTable AuthorisedSecurityRoleDT
    {
      get
      {
        // Roles come from two sources: roles assigned to the user directly, and roles granted
        // through any security group the user belongs to. OR joins the two sets, so each role row
        // appears once.
        if (authorisedSecurityRoleDT == null && UserOid != 0)
        {
          try
          {
            string sql = "SELECT * FROM SecurityRole ";
            sql += " WHERE SecurityRole.OID in ( ";
            sql += "	SELECT UserXSecurityRole.SecurityRole from UserXSecurityRole where UserXSecurityRole.[User] = " +
                   UserOid;
            sql += "	)  ";
            sql += " OR SecurityRole.OID in ( ";
            sql += "	SELECT SecurityGroupXSecurityRole.SecurityRole ";
            sql += "	from UserXSecurityGroup ";
            sql +=
                   "	INNER JOIN SecurityGroupXSecurityRole on SecurityGroupXSecurityRole.SecurityGroup = UserXSecurityGroup.SecurityGroup  ";
            sql += "	where UserXSecurityGroup.[User]  = " + UserOid;
            sql += " ) ";
            var commonService = factory.GetCommonService();
            authorisedSecurityRoleDT = commonService.GetDataTableFromSql(sql);
          }
          catch
          {
          }
        }
        return authorisedSecurityRoleDT;
      }
    }

    private DatabaseManagerDR databaseManagerDR;

    private PayableManagerDR _payableManagerDR;

    /// <summary>
    /// Loaded through the payable service on the first read and kept. A null result is not cached,
    /// so the service is called again on the next read.
    /// </summary>
    public PayableManagerDR PayableManagerDR
    {
      get
      {
        if (_payableManagerDR == null)
        {
          var payableService = factory.GetPayableService();
          _payableManagerDR = payableService.GetPayableManagerDR();
        }
        return _payableManagerDR;
      }
    }

    private ReceivableManagerDR _receivableManagerDR;

    public ReceivableManagerDR ReceivableManagerDR
    {
      get
      {
        if (_receivableManagerDR == null)
        {
          var receivableService = factory.GetReceivableService();
          _receivableManagerDR = receivableService.GetReceivableManagerDR();
        }
        return _receivableManagerDR;
      }
    }
    /// <summary>
    /// Cached the same way. LoginSupplierService does not use this cache; it reads its own copy.
    /// </summary>
    public DatabaseManagerDR DatabaseManagerDR
    {
      get
      {
        if (databaseManagerDR == null)
        {
          var commonService = factory.GetCommonService();
          databaseManagerDR = commonService.GetDatabaseManagerDR();
        }
        return databaseManagerDR;
      }
    }

    public int QuantityDecimalPlaces
    {
      get
      {
        var drDatabaseManager = DatabaseManagerDR;
        // Falls back to 1 only when there is no manager row. A stored value of 0 is returned as 0.
        if (drDatabaseManager == null) { return 1; }
        return drDatabaseManager.QuantityDecimalPlaces;
      }
    }

    public int PriceDecimalPlaces
    {
      get
      {
        var drDatabaseManager = DatabaseManagerDR;
        if (drDatabaseManager == null) { return 3; }
        // Unlike quantity, a stored value of 0 also falls back to 3. For example, a stored 0 gives
        // 3 and a stored 4 gives 4.
        if (drDatabaseManager.PriceDecimalPlaces == 0) { return 3; }
        return drDatabaseManager.PriceDecimalPlaces;
      }
    }

    public bool IsUserAdmin
    {
      get { return userDR.IsAdmin; }
    }

    public void CheckUserIsAdmin()
    {
      if (userDR.IsAdmin) { return; }
      throw new Exception("ACCESS RESTRICTION : " + userDR.Description + " is not an Administrator");
    }

    /// <summary>
    /// The exception message built here is its own comma-joined list from one query per role; it
    /// does not reuse the or-joined message that DoesUserContainSecurityRole produced. An OID with
    /// no SecurityRole row makes Rows[0] throw instead of raising the access message.
    /// </summary>
    public void CheckUserContainsSecurityRole(List<int> validSecurityRoleList)
    {
      string errorMessage;
      if (DoesUserContainSecurityRole(validSecurityRoleList, out errorMessage)) { return; }
      var commonService = factory.GetCommonService();
      var securityRoleList = "";
      foreach (int securityRoleOid in validSecurityRoleList)
      {
        if (securityRoleOid != 0)
        {
          var result = commonService.GetDataSetFromSql("SELECT * FROM SecurityRole WHERE oid = " + securityRoleOid);
          var dtSecurityRole = result.Tables[0];
          var drSecurityRole = new SecurityRoleDR(dtSecurityRole.Rows[0]);
          securityRoleList = HelperString.AddWithComma(securityRoleList, drSecurityRole.Description);
        }
      }

      throw new Exception("ACCESS RESTRICTION : " + userDR.Description + " is not a member of the [" +
                          securityRoleList + "] Security Role(s)");
    }

    public void CheckUserContainsSecurityRole(int securityRoleOid)
    {
      // An OID of 0 counts as no restriction, so the method returns without reading the role
      // table.
      if (DoesUserContainSecurityRole(securityRoleOid)) { return; }
      var commonService = factory.GetCommonService();
      var result = commonService.GetDataSetFromSql("SELECT * FROM SecurityRole WHERE oid = " + securityRoleOid);
      var dtSecurityRole = result.Tables[0];
      var drSecurityRole = new SecurityRoleDR(dtSecurityRole.Rows[0]);

      throw new Exception("ACCESS RESTRICTION : " + userDR.Description + " is not a member of the [" +
                          drSecurityRole.Description + "] Security Role");
    }

    public void CheckUserContainsSecurityRole(string securityRoleCode)
    {
      // An empty or null code fails the check and falls through to the lookup. If no role has that
      // code, Rows[0] throws instead of raising the access message.
      if (DoesUserContainSecurityRole(securityRoleCode)) { return; }
      var commonService = factory.GetCommonService();
      var result =
        commonService.GetDataSetFromSql("SELECT * FROM SecurityRole WHERE Code = '" +
                                        HelperString.SqlSafe(securityRoleCode) + "' ");
      var dtSecurityRole = result.Tables[0];
      var drSecurityRole = new SecurityRoleDR(dtSecurityRole.Rows[0]);

      throw new Exception("ACCESS RESTRICTION : " + userDR.Description + " is not a member of the [" +
                          drSecurityRole.Description + "] Security Role");
    }

    public void CheckUserContainsTradeDesktopAccountRole()
    {
      if (DoesUserContainSecurityRole("TDACCTS")) { return; }
      throw new Exception("ACCESS RESTRICTION : " + userDR.Description +
        " is not a member of the [TDACCTS] 'Trade Desktop Accounts' security role");
    }

    private List<int> accountOidList;
    private int accountOid = 0;

    public int AccountOid
    {
      get
      {
        // The value comes from the last UserXAccount row that SetUpUserDetails read. A user with
        // no linked account keeps 0, so this getter throws.
        if (accountOid != 0) { return accountOid; }
        throw new Exception("ACCESS RESTRICTION : " + userDR.Description +
          " requires an associated account to be set up.  Please contact the system administrator");
      }
    }

    public bool DoesUserContainSecurityRole(int securityRoleOid)
    {
      // Admins pass every role check. An OID of 0 means no role is required.
      if (IsUserAdmin) { return true; }
      if (securityRoleOid == 0) { return true; }
      var dtAuthorised = AuthorisedSecurityRoleDT;

      if (dtAuthorised != null)
      {
        foreach (DataRow dr in dtAuthorised.Rows)
        {
          var drRole = new SecurityRoleDR(dr);
          if (drRole.Oid == securityRoleOid) { return true; }
        }
      }
      return false;
    }

    public bool DoesUserContainSecurityRole(string securityRoleCode)
    {
      if (IsUserAdmin) { return true; }
      // Unlike the OID overload, an empty code fails the check instead of passing.
      if (string.IsNullOrEmpty(securityRoleCode)) { return false; }
      var dtAuthorised = AuthorisedSecurityRoleDT;

      if (dtAuthorised != null)
      {
        foreach (DataRow dr in dtAuthorised.Rows)
        {
          var drRole = new SecurityRoleDR(dr);
          if (drRole.Code == securityRoleCode) { return true; }
        }
      }
      return false;
    }

    public bool DoesUserContainSecurityRole(List<int> validSecurityRoleList, out string errorMessage)
    {
      errorMessage = "";
      if (IsUserAdmin) { return true; }
      var securityRolesFound = false;
      // Zero entries are skipped. If the list is empty or holds only zeros, the loop sets nothing
      // and the method returns true with an empty message, just like an admin.
      foreach (int securityRoleOid in validSecurityRoleList)
      {
        if (securityRoleOid != 0)
        {
          securityRolesFound = true;
          if (DoesUserContainSecurityRole(securityRoleOid)) { return true; }
        }
      }

      if (securityRolesFound)
      {
        errorMessage = "ACCESS RESTRICTION : " + userDR.Description + " requires ";
        var securityRoleList = "";
        var securityRoleListOids = "";
        // Builds the list of OIDs for the IN clause, skipping zeros. For example, [0, 5, 9] gives
        // " 5 , 9 ", because a comma is added only once the string is already non-empty.
        foreach (int securityRoleOid in validSecurityRoleList)
        {
          if (securityRoleOid != 0)
          {
            if (securityRoleListOids.Length > 0) { securityRoleListOids += ","; }
            securityRoleListOids += " " + securityRoleOid + " ";
          }
        }

        var commonService = factory.GetCommonService();
        var result =
          commonService.GetDataSetFromSql("SELECT * FROM SecurityRole WHERE oid in ( " + securityRoleListOids + ")");
        var dtSecurityRole = result.Tables[0];
        // Role descriptions are joined with AddWithOr in the order the query returns them, which
        // may differ from the order of the list.
        foreach (DataRow dr in dtSecurityRole.Rows)
        {
          var drSecurityRole = new SecurityRoleDR(dr);
          securityRoleList = HelperString.AddWithOr(securityRoleList, drSecurityRole.Description);
        }
        errorMessage = errorMessage + securityRoleList + " Security Role(s)";
        return false;
      }
      return true;
    }

    /// <summary>
    /// Unlike DoesUserContainSecurityRole, this has no admin bypass and no rule that 0 passes. Only
    /// the roles actually granted to the user count.
    /// </summary>
    public bool DoesUserContainSpecificSecurityRole(int securityRoleOid)
    {
      var dtAuth = AuthorisedSecurityRoleDT;

      if (dtAuth != null)
      {
        foreach (DataRow dr in dtAuth.Rows)
        {
          var drRole = new SecurityRoleDR(dr);
          if (drRole.Oid == securityRoleOid) { return true; }
        }
      }
      return false;
    }

    public DataSet Login(string userCode, string password, string serverName, string serverUserID, string serverPassword,
      string databaseName)
    {
      DataSet ds = null;
      // The database name is cleared before the attempt, so a failed login leaves DatabaseName
      // empty, while ServerName keeps its previous value.
      this.databaseName = "";
      try
      {
        var loginService = factory.GetLoginService();
        ds = loginService.Login(userCode, password, serverName, serverUserID, serverPassword, databaseName);
        // A null data set from the login service means the credentials were rejected. It is turned
        // into an exception here so that it is wrapped below like any other login failure.
        if (ds == null)
        {
          throw new Exception("Invalid User and/or Password");
        }
        this.databaseName = databaseName;
        this.serverName = serverName;
        SetUpUserDetails(ds);
      }
      catch (Exception ex)
      {
        // Every failure, including the invalid-credential case, is rethrown with this prefix and
        // with the original exception kept as the inner exception.
        throw new Exception("ApplicationManager.Login :: Login failed (" + ex.Message + ")", ex);
      }
      return ds;
    }

    /// <summary>
    /// Returns the first column of the first row as a string. Any failure returns an empty string,
    /// including a failed query, no rows, or a value that is not a string.
    /// </summary>
    public string GetReloadDetails(string sql)
    {
      try
      {
        var commonService = factory.GetCommonService();
        var ds = commonService.GetDataSetFromSql(sql);
        return (string) ds.Tables[0].Rows[0][0];
      }
      catch
      {
        return "";
      }
    }

    public string GetStaffReportingBranchWhereClause(string prefixSQL, int branchOid)
    {
      // Passes the reporting branch table, which may be null if the staff member has no reporting
      // branch rows.
      return BranchDR.GetStaffReportingBranchWhereClause(prefixSQL, branchOid, StaffReportingBranchDT);
    }


    public string GetStaffInputBranchWhereClause(string prefixSQL, int branchOid)
    {
      return BranchDR.GetStaffInputBranchWhereClause(prefixSQL, branchOid, StaffInputBranchDT);
    }


    private void SetUpUserDetails(DataSet ds)
    {
      userDataSet = ds;
      userDR = new UserDR(ds);

      // Each stored colour is a 32-bit ARGB integer, and Color.FromArgb(int) takes its alpha from
      // the high byte.
      inputForeColour = Color.FromArgb(userDR.StyleForeColour);
      inputBackColour = Color.FromArgb(userDR.StyleBackColour);
      readOnlyForeColour = Color.FromArgb(userDR.BorderForeColour);
      readOnlyBackColour = Color.FromArgb(userDR.BorderBackColour);

      // Clearing the staff, branch and role data makes the lazy getters reload them for the new user.
      staffDataSet = null;
      staffDR = null;
      staffBranchDR = null;
      staffInputBranchDT = null;
      staffReportingBranchDT = null;
      authorisedSecurityRoleDT = null;

      // Staff and branch rows are loaded only when the user links to a staff record and that
      // record links to a branch. Otherwise they stay null, and the getters use their fallbacks.
      if (userDR.Staff != 0)
      {
        var commonService = factory.GetCommonService();
        staffDataSet = commonService.GetStaffDataSet(false, userDR.Staff, false, false, false);
        staffDR = new StaffDR(staffDataSet);

        if (staffDR.Branch != 0)
        {
          var dsBranch = commonService.GetBranchDataSet(false, staffDR.Branch);
          staffBranchDR = new BranchDR(dsBranch);
        }
      }

      accountOidList = null;
      accountOid = 0;
      // The UserXAccount table must be present in the login data set; this code does not check for
      // it.
      var dt = userDataSet.Tables["UserXAccount"];
      accountOidList = new List<int>();
      // Every linked account goes into the list, and accountOid keeps the last one. For example,
      // rows with Account 12 and then 30 give the list [12, 30] and AccountOid 30.
      foreach (DataRow dr in dt.Rows)
      {
        var drUserAccount = new UserXAccountDR(dr);
        accountOid = drUserAccount.Account;
        accountOidList.Add(accountOid);
      }
    }
  }
}
