namespace Lib.Common.PDF
{
  /// <summary>
  /// A colour given by red, green, blue (0-255) and alpha.
  /// </summary>
  public class Color
  {
    public int R { get; private set; }
    public int G { get; private set; }
    public int B { get; private set; }
    public int A { get; private set; }

    public Color(int r, int g, int b, int a)
    {
      R = r;
      G = g;
      B = b;
      A = a;
    }
  }

} /* ... .Common.PDF namespace ... */
