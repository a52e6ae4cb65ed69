using System;

namespace DataControls
{
	/// <summary>
	/// Base of the settings, registry and data access classes: a public Dispose that hands on to
	/// the overridable Dispose(bool) once, however often the derived classes call it back.
	/// </summary>
	public class BaseClass : IDisposable
	{
		private bool disposing;

		public void Dispose()
		{
			// The derived classes call Dispose() from inside their Dispose(bool); the second call
			// returns here instead of going round again.
			if (disposing)
				return;
			disposing = true;
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
