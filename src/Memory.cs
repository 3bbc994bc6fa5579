using System;
using System.Runtime.InteropServices;


namespace PoRoBa
{

	/// <summary>
	/// This class is used by the DataRef class to store data on the Windows CE heap. 
	/// </summary>
	public class Memory
	{

		#region Constants

		//https://msdn.microsoft.com/en-us/library/windows/desktop/aa366771%28v=vs.85%29.aspx
		private const UInt32 LMEM_FIXED = 0x0000; // The block is initialized and locked with a pointer to the memory block.
		/// <summary>
		/// Alloc passes only LMEM_ZEROINIT, which is the same as LMEM_FIXED plus zeroing, so the
		/// result is a direct pointer rather than a movable handle.
		/// </summary>
		private const UInt32 LMEM_MOVEABLE = 0x0002; // Allocates movable memory. Memory blocks are never moved in physical memory, but they can be moved within the default heap. The return value is a handle to the memory object. To access the actual memory, pass the handle to the LocalLock function.
		private const UInt32 LMEM_ZEROINIT = 0x0040; // Initializes memory contents to zero.

		#endregion


		#region Imports

		[DllImport ("coredll.dll", SetLastError = true)]
		private static extern unsafe void* LocalAlloc (UInt32 uFlags, UInt32 uBytes);

		[DllImport ("coredll.dll", SetLastError = true)]
		private static extern IntPtr LocalFree (IntPtr handle);

		[DllImport ("coredll.dll", SetLastError = true)]
		private static extern unsafe void* LocalReAlloc (IntPtr hMem, UInt32 uBytes, UInt32 fuFlags);

		[DllImport ("coredll.dll", SetLastError = true)]
		private static extern UInt32 LocalSize (IntPtr hMem);

		#endregion


		#region constructor

		//Disable the default constructor
		private Memory ()
		{
		}

		#endregion


		/// <summary>
		/// Allocates the specified number of bytes. 
		/// </summary>
		public static unsafe void* Alloc (int size)
		{
			void * p;
			p = LocalAlloc (LMEM_ZEROINIT, (UInt32)size);
			if (p == null)
				throw new OutOfMemoryException ();
			return p;
		}

		/// <summary>
		/// This function frees memory allocated using the LocalAlloc or Alloc functions. 
		/// </summary>
		public static unsafe void Free (void* block)
		{
			if (LocalFree ((IntPtr)block) != IntPtr.Zero)
				throw new System.Runtime.InteropServices.ExternalException ();
		}

		/// <summary>
		/// The LocalSize function retrieves the size, in bytes, of the specified local memory object. 
		/// </summary>
		public static unsafe uint SizeOf (void * block)
		{
			return LocalSize ((IntPtr)block);
		}
	}
}
