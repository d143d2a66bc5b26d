using System;
using UnityEngine;

namespace DlibFaceLandmarkDetector
{
	/// <summary>
	/// Holds a native handle; IntPtr.Zero means no native object is attached.
	/// </summary>
	public abstract class DisposableDlibObject : DisposableObject
	{
		#region -- static --
		#endregion
		
		#region --instance--
		internal IntPtr nativeObj;
		
		protected DisposableDlibObject() : this(true) { }
		
		protected DisposableDlibObject(IntPtr ptr) : this(ptr, true) { }
		
		protected DisposableDlibObject(bool isEnabledDispose) : this(IntPtr.Zero, isEnabledDispose) { }
		
		protected DisposableDlibObject(IntPtr ptr, bool isEnabledDispose) : base(isEnabledDispose)
		{
			this.nativeObj = ptr;
		}
		
		protected override void Dispose (bool disposing)
		{		
			// If disposing equals true, dispose all managed 
			// and unmanaged resources.
			try {
				if (disposing) {
					// Release managed resources.						
				}
				// Runs on both the Dispose and finalizer paths. The finally block still marks the
				// object disposed if this throws.
				nativeObj = IntPtr.Zero;				
				
			} finally {
				// Call Dispose in the base class.
				base.Dispose (disposing);
			}
		}
		
		#endregion
	}
}
