namespace Veldazo
{
  /// <summary>
  /// A service works through the factory that made it, in that factory's database.
  /// </summary>
  public class BaseService
  {
    protected readonly ServiceFactory factory;

    public BaseService(ServiceFactory factory)
    {
      this.factory = factory;
    }
  }
}
