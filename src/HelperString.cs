namespace Veldazo
{
  /// <summary>
  /// Text helpers for building SQL and readable lists.
  /// </summary>
  public static class HelperString
  {
    /// <summary>
    /// Makes text safe inside a quoted SQL literal. A quote is doubled, as SQL Server reads it, and
    /// so is a backslash, which MariaDB reads as an escape even in MSSQL mode.
    /// </summary>
    public static string SqlSafe(string text)
    {
      return text.Replace("\\", "\\\\").Replace("'", "''");
    }

    public static string AddWithComma(string list, string item)
    {
      return Add(list, ", ", item);
    }

    public static string AddWithOr(string list, string item)
    {
      return Add(list, " or ", item);
    }

    private static string Add(string list, string separator, string item)
    {
      if (string.IsNullOrEmpty(list)) { return item; }
      return list + separator + item;
    }
  }
}
