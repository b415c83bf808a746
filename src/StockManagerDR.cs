using System.Data;

namespace Veldazo
{
  /// <summary>
  /// The stock settings record, with the login details of the national stock database.
  /// </summary>
  public class StockManagerDR : BaseDR
  {
    public StockManagerDR(DataRow row) : base(row)
    {
    }

    public string NationalStockWebSite
    {
      get { return row["NationalStockWebSite"] as string; }
    }

    public string NationalStockDatabase
    {
      get { return row["NationalStockDatabase"] as string; }
    }

    public string NationalStockUserID
    {
      get { return row["NationalStockUserID"] as string; }
    }

    public string NationalStockPassword
    {
      get { return row["NationalStockPassword"] as string; }
    }
  }
}
