/*
 * Base for the dispose pattern: Dispose() passes true and the finalizer passes false to the
 * subclass's Dispose(bool).
 */
using System;

namespace Symenex.DocumentAnalysis.AddIn.UI {
	public abstract class Disposable : IDisposable {
		~Disposable() {
			Dispose(false);
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected abstract void Dispose(bool disposing);
	}
}
