using System;
using System.Threading;
using System.Windows.Forms;

namespace WD_SmartWare_Upgrader.Utilities
{
	/// <summary>
	/// Provides a convenient wrapper for displaying wait cursor
    /// Designed for use within 'using' blocks
	/// </summary>
	public class WaitCursor : IDisposable
	{
		/// <summary>
		/// Shared by all instances, so nested waits restore the default cursor only when the
		/// outermost one is disposed.
		/// </summary>
		private static int refCount;

		public WaitCursor()
		{
			Interlocked.Increment( ref refCount );
			Cursor.Current = Cursors.WaitCursor;
		}

		public void Dispose()
		{
			// Only the last outstanding wait resets the cursor and pumps messages.
			if ( Interlocked.Decrement( ref refCount ) == 0 )
			{
				Cursor.Current = Cursors.Default;

				// Pump any pending Windows messages
				Application.DoEvents();
			}
		}
	}
}
