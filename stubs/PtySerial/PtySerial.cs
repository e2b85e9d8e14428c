/*
 * Stand-in helper for the stand-in reader's serial and USB links (not part of the product): lets mono's
 * SerialPort open the pty that socat links to the stand-in. Mono 6.8 takes only EINVAL from the
 * modem-line ioctl as "a pty without modem lines"; Linux 5.13 and later answer ENOTTY, so Open fails
 * on a pty. Allow() maps mono's set_signal to a harmless libc call (abs), leaving its other serial
 * calls as they are. Call it once, before the first SerialPort is opened; it does nothing on .NET.
 */
using System;
using System.Runtime.InteropServices;

namespace SOLRINIX.Stubs
{
    public static class PtySerial
    {
        [DllImport("__Internal")]
        private static extern void mono_dllmap_insert(IntPtr assembly, string dll, string func, string tdll, string tfunc);

        public static void Allow()
        {
            if (Type.GetType("Mono.Runtime") == null) return;
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", "set_signal", "libc.so.6", "abs");
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", null, "libMonoPosixHelper.so", null);
        }
    }
}
