using System.Data;

namespace Veldazo
{
  /// <summary>
  /// The ReceivableManager settings record. No member of it is read yet.
  /// </summary>
  public class ReceivableManagerDR : BaseDR
  {
    public ReceivableManagerDR(DataRow row) : base(row)
    {
    }
  }
}
