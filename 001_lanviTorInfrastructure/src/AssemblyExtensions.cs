using System.Reflection;

namespace lanviTor.Infrastructure {
  public static class AssemblyExtensions {
    /// <summary>
    /// The AssemblyProduct text, or null when there is no assembly or it has none.
    /// </summary>
    public static string GetProduct(this Assembly assembly) {
      var attribute = assembly != null ? assembly.GetCustomAttribute<AssemblyProductAttribute>() : null;
      return attribute != null ? attribute.Product : null;
    }
  }
}
