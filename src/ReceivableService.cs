/*
 * Reads the first ReceivableManager row through the factory and wraps it, or returns null when the
 * table has no rows.
 */
namespace Veldazo
{
  public class ReceivableService : BaseService
  {
    public ReceivableService(ServiceFactory factory) : base(factory)
    {
    }

    public ReceivableManagerDR GetReceivableManagerDR()
    {
      var row = factory.GetFirstRow("ReceivableManager");
      if (row == null) { return null; }
      return new ReceivableManagerDR(row);
    }
  }
}
