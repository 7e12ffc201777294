namespace lanviTor.Infrastructure {
  /// <summary>
  /// Process exit codes of ProcessRunner; zero is left for success.
  /// </summary>
  public enum ExitCode {
    Error = 1,
    InvalidArguments = 2
  }
}
