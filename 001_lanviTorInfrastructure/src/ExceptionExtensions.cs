/*
 * Classifies I/O, security and access-denied exceptions as file-write failures; null gives false.
 */
using System;

namespace lanviTor.Infrastructure {
  public static class ExceptionExtensions {
    public static bool IsWriteFileException(this Exception ex) {
      return ex != null && (ex is System.IO.IOException || ex is System.Security.SecurityException || ex is UnauthorizedAccessException);
    }
  }
}
