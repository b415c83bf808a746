/*
 * Reads the first StockManager row and wraps it as StockManagerDR, or returns null when the table
 * is empty.
 */
namespace Veldazo
{
  public class StockService : BaseService
  {
    public StockService(ServiceFactory factory) : base(factory)
    {
    }

    public StockManagerDR GetStockManagerDR()
    {
      var row = factory.GetFirstRow("StockManager");
      if (row == null) { return null; }
      return new StockManagerDR(row);
    }
  }
}
