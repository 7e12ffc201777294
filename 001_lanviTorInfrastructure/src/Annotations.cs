using System;

namespace lanviTor.Infrastructure.Annotations {
  /// <summary>
  /// Marks a value that is never null.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Delegate)]
  public sealed class NotNullAttribute : Attribute {
  }

  /// <summary>
  /// Marks a value that may be null.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Delegate)]
  public sealed class CanBeNullAttribute : Attribute {
  }

  /// <summary>
  /// Marks a method without side effects.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class PureAttribute : Attribute {
  }

  /// <summary>
  /// Describes how a method's output depends on its input, e.g. "name:null=&gt;false".
  /// </summary>
  [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
  public sealed class ContractAnnotationAttribute : Attribute {
    public ContractAnnotationAttribute(string contract) {
      Contract = contract;
    }

    public string Contract { get; private set; }
  }
}
