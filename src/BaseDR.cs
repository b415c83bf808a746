using System.Data;

namespace Veldazo
{
  /// <summary>
  /// Read-only wrapper over one DataRow; each ...DR class names the columns of its table.
  /// </summary>
  public class BaseDR
  {
    protected readonly DataRow row;

    public BaseDR(DataRow row)
    {
      this.row = row;
    }
  }
}
