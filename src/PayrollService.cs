namespace Veldazo
{
  public class PayrollService : BaseService
  {
    public PayrollService(ServiceFactory factory) : base(factory)
    {
    }

    /// <summary>
    /// The module is installed when the signed-in database holds its PayManager table.
    /// </summary>
    public bool IsPayManagerInDatabase()
    {
      return factory.IsTableInDatabase("PayManager");
    }
  }
}
