/*
 * Signs in from the command line through the process-wide ClientApplicationManager, then prints
 * the user, staff, company, decimal places, admin flag and role codes it holds. The factory is set
 * from the first argument before Login is called, and the three server arguments of Login are left
 * empty.
 */
using System;
using System.Data;

namespace Veldazo.Examples
{
  /// <summary>
  /// Signs in as a desktop client does and prints what ClientApplicationManager then knows.
  /// Arguments: connection string, database, user code, password.
  /// </summary>
  public class Program
  {
    public static int Main(string[] args)
    {
      if (args.Length != 4)
      {
        Console.WriteLine("usage: SignIn <connection string> <database> <user code> <password>");
        return 2;
      }
      var manager = ClientApplicationManager.Instance;
      manager.Factory = new ServiceFactory(args[0]);
      try
      {
        // The argument order differs from the command line: user code, password, then the database
        // that was given second.
        manager.Login(args[2], args[3], "", "", "", args[1]);
      }
      catch (Exception ex)
      {
        Console.WriteLine(ex.Message);
        return 1;
      }
      var roles = "";
      foreach (DataRow dr in manager.AuthorisedSecurityRoleDT.Rows)
      {
        // Builds a comma list of role codes: SALES and then STOCK give "SALES, STOCK", and a user
        // with no roles prints an empty list.
        roles = HelperString.AddWithComma(roles, new SecurityRoleDR(dr).Code);
      }
      Console.WriteLine("User: " + manager.UserCode + " (" + manager.UserDescription + ")");
      Console.WriteLine("Staff: " + manager.StaffDescription);
      Console.WriteLine("Company: " + manager.StaffCompanyOid);
      Console.WriteLine("Quantity decimal places: " + manager.QuantityDecimalPlaces);
      Console.WriteLine("Price decimal places: " + manager.PriceDecimalPlaces);
      Console.WriteLine("Administrator: " + manager.IsUserAdmin);
      Console.WriteLine("Roles: " + roles);
      return 0;
    }
  }
}
