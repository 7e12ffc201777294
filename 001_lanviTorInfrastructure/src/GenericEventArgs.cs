using System;

namespace lanviTor.Infrastructure {
  public class GenericEventArgs<T> : EventArgs {
    public GenericEventArgs(T value) {
      Value = value;
    }

    public T Value { get; private set; }
  }

  public delegate void GenericEventHandler<T>(object sender, GenericEventArgs<T> e);
}
