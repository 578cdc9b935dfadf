/*
 * Collects the disposable objects created during one resolution so they can be disposed together.
 */
using System;
using System.Collections.Generic;

namespace Belrorix.Licensing.Client.Configuration
{
  internal class Lifetime : IDisposable
  {
    private readonly List<IDisposable> disposables;

    public Lifetime() => disposables = new List<IDisposable>();

    public void Add(object obj)
    {
      // Objects that do not implement IDisposable are ignored, so callers can pass every created
      // instance.
      if (!(obj is IDisposable disposable))
        return;
      disposables.Add(disposable);
    }

    public void Dispose()
    {
      // Disposes in the order the objects were added.
      foreach (var disposable in disposables)
        disposable.Dispose();
    }
  }
}
