/*
 * Adds the dispose pattern to BaseViewModel: Dispose() and the finalizer both route to
 * Dispose(bool), which logs the concrete type at debug level.
 */
using System;
using System.Reflection;

using log4net;

using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;

namespace Symenex.DocumentAnalysis.AddIn.UI {
	public abstract class DisposableViewModel : BaseViewModel, IDisposable {
		private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private bool _disposed;

		~DisposableViewModel() {
			Dispose(false);
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only the first call logs; later calls stop at the _disposed check and do nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (_disposed) {
				return;
			}

			Logger.Debug($"{GetType()}.Dispose({disposing})");
			_disposed = true;
		}
	}
}
