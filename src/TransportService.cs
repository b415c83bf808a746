namespace Veldazo
{
  public class TransportService : BaseService
  {
    public TransportService(ServiceFactory factory) : base(factory)
    {
    }

    /// <summary>
    /// The module is installed when the signed-in database holds its TransportManager table.
    /// </summary>
    public bool IsTransportManagerInDatabase()
    {
      return factory.IsTableInDatabase("TransportManager");
    }
  }
}
