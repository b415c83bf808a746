/*
 * Typed read access to the DatabaseManager settings row that CommonService.GetDatabaseManagerDR
 * wraps, one column per property.
 */
using System.Data;

namespace Veldazo
{
  /// <summary>
  /// The company settings record, with the login details of the supplier (wholesaler) database.
  /// </summary>
  public class DatabaseManagerDR : BaseDR
  {
    public DatabaseManagerDR(DataRow row) : base(row)
    {
    }

    public int DefaultCompany
    {
      get { return (int) row["DefaultCompany"]; }
    }

    public int QuantityDecimalPlaces
    {
      get { return (int) row["QuantityDecimalPlaces"]; }
    }

    public int PriceDecimalPlaces
    {
      get { return (int) row["PriceDecimalPlaces"]; }
    }

    /// <summary>
    /// The string columns use as string, so a NULL column reads as null, while the int columns
    /// above are unboxing casts and throw on NULL.
    /// </summary>
    public string WholesalerWebSite
    {
      get { return row["WholesalerWebSite"] as string; }
    }

    public string WholesalerDatabase
    {
      get { return row["WholesalerDatabase"] as string; }
    }

    public string WholesalerUserID
    {
      get { return row["WholesalerUserID"] as string; }
    }

    public string WholesalerPassword
    {
      get { return row["WholesalerPassword"] as string; }
    }
  }
}
