namespace lanviTor.Infrastructure {
  /// <summary>
  /// The double counterpart of RangeF.
  /// </summary>
  public struct Range {
    private readonly double minimum;
    private readonly double maximum;

    public Range(double minimum, double maximum) {
      this.minimum = minimum;
      this.maximum = maximum;
    }

    public double Minimum {
      get { return minimum; }
    }

    public double Maximum {
      get { return maximum; }
    }

    public double Difference {
      get { return maximum - minimum; }
    }
  }
}
