/*
 * Tests a double for NaN, the only value unequal to itself.
 */
namespace Utilities
{
  public static class DoubleExtensions
  {
    public static bool IsNaN(this double d)
    {
      double v = d;
      return d != v;
    }
  }
}
