namespace lanviTor.Infrastructure {
  /// <summary>
  /// A one-based row and column in a text.
  /// </summary>
  public struct TokenPoint {
    public TokenPoint(int row, int column) {
      Row = row;
      Column = column;
    }

    public int Row { get; private set; }
    public int Column { get; private set; }
  }

  /// <summary>
  /// A span of text from Start to End, both ends included.
  /// </summary>
  public class TokenLocation {
    public TokenLocation(TokenPoint start, TokenPoint end) {
      Start = start;
      End = end;
    }

    public TokenPoint Start { get; private set; }
    public TokenPoint End { get; private set; }

    /// <summary>
    /// True when the one-based row and column lie between Start and End.
    /// </summary>
    public bool IsInside(int row, int column) {
      bool afterStart = row > Start.Row || (row == Start.Row && column >= Start.Column);
      bool beforeEnd = row < End.Row || (row == End.Row && column <= End.Column);
      return afterStart && beforeEnd;
    }
  }
}
