/*
 * Reads the first PayableManager row through the factory and wraps it, or returns null when the
 * table is empty.
 */
namespace Veldazo
{
  public class PayableService : BaseService
  {
    public PayableService(ServiceFactory factory) : base(factory)
    {
    }

    public PayableManagerDR GetPayableManagerDR()
    {
      var row = factory.GetFirstRow("PayableManager");
      if (row == null) { return null; }
      return new PayableManagerDR(row);
    }
  }
}
