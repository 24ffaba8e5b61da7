using UnityEngine;

namespace Google.Developers {
/// <summary>
/// A helper class for subscribing to events from the Java interface.
/// </summary>
public abstract class JavaInterfaceProxy : AndroidJavaProxy {
  /// <summary>
  /// interfaceName is the fully qualified Java interface that the proxy implements. Subclasses
  /// supply the callback methods.
  /// </summary>
  public JavaInterfaceProxy(string interfaceName)
      : base(interfaceName) {
  }
}

}  // namespace Google.Developers
