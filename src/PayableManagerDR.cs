using System.Data;

namespace Veldazo
{
  /// <summary>
  /// The PayableManager settings record. No member of it is read yet.
  /// </summary>
  public class PayableManagerDR : BaseDR
  {
    public PayableManagerDR(DataRow row) : base(row)
    {
    }
  }
}
