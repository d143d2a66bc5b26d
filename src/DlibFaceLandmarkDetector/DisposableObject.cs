using System;
using UnityEngine;

namespace DlibFaceLandmarkDetector
{
	/// <summary>
	/// Dispose pattern: explicit Dispose and the finalizer share one Dispose(bool) path.
	/// </summary>
	public abstract class DisposableObject : IDisposable
	{	
		#region --instance--
		public bool IsDisposed { get; protected set; }
		public bool IsEnabledDispose { get; set; }
		
		protected DisposableObject() : this(true) { }
		
		protected DisposableObject(bool isEnabledDispose)
		{
			IsEnabledDispose = isEnabledDispose;
			IsDisposed = false;
		}
		
		public void Dispose()
		{
			// Dispose of the managed and unmanaged resources.
			Dispose(true);
			// Dispose(true) has already run, so the finalizer is skipped and cleanup doesn't
			// repeat.
			GC.SuppressFinalize(this);
		}
		
		protected virtual void Dispose (bool disposing)
		{		
			// This guard makes repeated Dispose calls do nothing.
			if(!IsDisposed)
			{
				// If disposing equals true, dispose all managed 
				// and unmanaged resources.
				if (disposing) 
				{
					// Release managed resources.						
				}
				
				// Release unmanaged resources. If disposing is false, 
				// only the following code is executed.
				
				// Note that this is not thread safe.
				// Another thread could start disposing the object
				// after the managed resources are disposed,
				// but before the disposed flag is set to true.
				// If thread safety is necessary, it must be
				// implemented by the client.
				
				// Indicate that the instance has been disposed.
				IsDisposed = true;			
			}
		}		
		
		~DisposableObject()
		{
			// Do not re-create Dispose clean-up code here.
			// Calling Dispose(false) is optimal in terms of
			// readability and maintainability.
			Dispose(false);		
		}
		
		/// <summary>
		/// Lets members fail with ObjectDisposedException once disposal has happened.
		/// </summary>
		public void ThrowIfDisposed ()
		{
			if (IsDisposed) {
				throw new ObjectDisposedException (GetType ().FullName);
			}
		}
		#endregion
	}
}
