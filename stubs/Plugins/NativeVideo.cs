// A stand-in for the Play Games plug-in's native layer (see README.md). Instead of the native
// library, a response is a block of memory that the pointer names: a 32-bit status at offset 0 and
// a pointer to the video capabilities at offset 8.
using System;
using System.Runtime.InteropServices;

namespace GooglePlayGames.Native.Cwrapper
{
    public static class CommonErrorStatus
    {
        /// <summary>The status code of a response; the codes come from the response itself.</summary>
        public enum ResponseStatus
        {
        }
    }

    public static class VideoManager
    {
        public static CommonErrorStatus.ResponseStatus VideoManager_GetCaptureCapabilitiesResponse_GetStatus(HandleRef self)
        {
            return (CommonErrorStatus.ResponseStatus)Marshal.ReadInt32(self.Handle);
        }

        public static IntPtr VideoManager_GetCaptureCapabilitiesResponse_GetVideocapabilities(HandleRef self)
        {
            return Marshal.ReadIntPtr(self.Handle, 8);
        }

        /// <summary>Frees the response's memory.</summary>
        public static void VideoManager_GetCaptureCapabilitiesResponse_Dispose(HandleRef self)
        {
            Marshal.FreeHGlobal(self.Handle);
        }
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    /// <summary>Holds a native handle and frees it once, on the first Dispose.</summary>
    public abstract class BaseReferenceHolder : IDisposable
    {
        HandleRef selfPointer;
        bool disposed;

        protected BaseReferenceHolder(IntPtr pointer) { selfPointer = new HandleRef(this, pointer); }

        protected abstract void CallDispose(HandleRef selfPointer);

        public HandleRef SelfPtr() { return selfPointer; }

        public void Dispose()
        {
            if (disposed) return;
            CallDispose(selfPointer);
            disposed = true;
            selfPointer = new HandleRef(this, IntPtr.Zero);
        }
    }

    /// <summary>The capabilities a response points at; they belong to the response's memory.</summary>
    public class NativeVideoCapabilities : BaseReferenceHolder
    {
        NativeVideoCapabilities(IntPtr pointer) : base(pointer) { }

        protected override void CallDispose(HandleRef selfPointer) { }

        public static NativeVideoCapabilities FromPointer(IntPtr pointer)
        {
            return pointer == IntPtr.Zero ? null : new NativeVideoCapabilities(pointer);
        }
    }
}
