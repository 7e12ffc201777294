using System.Reflection;

namespace lanviTor.Infrastructure {
  public static class AssemblyExtensions {
    /// <summary>
    /// The AssemblyProduct text, or null when the assembly has none.
    /// </summary>
    public static string GetProduct(this Assembly assembly) {
      var attribute = assembly.GetCustomAttribute<AssemblyProductAttribute>();
      return attribute != null ? attribute.Product : null;
    }
  }
}
