namespace Veldazo
{
  public class AdvertisingService : BaseService
  {
    public AdvertisingService(ServiceFactory factory) : base(factory)
    {
    }

    /// <summary>
    /// The module is installed when the signed-in database holds its AdvertisingManager table.
    /// </summary>
    public bool IsAdvertisingManagerInDatabase()
    {
      return factory.IsTableInDatabase("AdvertisingManager");
    }
  }
}
