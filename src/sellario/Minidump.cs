/*
 * Writes a dump of the current process through dbghelp's MiniDumpWriteDump to a file under the
 * application folder. trydump creates the folder if needed, opens the file in create mode and
 * passes the file's handle along with the requested dump type. The private write helper fills the
 * exception record only when exception pointers are available; otherwise it calls the overload
 * without one. The nested flag enum supplies the dump-type bits passed to the native call.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace sellario
{
    class Minidump
    {
        /// <summary>
        /// Two declarations of one native entry point: this one passes the exception record by
        /// reference, and the other passes a null pointer when there is no record.
        /// </summary>
        [DllImport("dbghelp.dll", EntryPoint="MiniDumpWriteDump", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Unicode, ExactSpelling=true, SetLastError=true)]
        private static extern Boolean MiniDumpWriteDump(IntPtr hprocess, UInt32 processid, Microsoft.Win32.SafeHandles.SafeFileHandle hfile, UInt32 dumptype, ref Minidump.minidumpexceptioninformation expparam, IntPtr userstreamparam, IntPtr callbackparam);

        [DllImport("dbghelp.dll", EntryPoint = "MiniDumpWriteDump", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        private static extern Boolean MiniDumpWriteDump(IntPtr hprocess, UInt32 processid, Microsoft.Win32.SafeHandles.SafeFileHandle hfile, UInt32 dumptype, IntPtr expparam, IntPtr userstreamparam, IntPtr callbackparam);

        [DllImport("kernel32.dll", EntryPoint="GetCurrentThreadId", ExactSpelling=true)]
        private static extern UInt32 GetCurrentThreadId();
        /* Minidump显式记录指定的进程信息 */
        private static bool write(Microsoft.Win32.SafeHandles.SafeFileHandle filehandle, Minidump.option options, Minidump.exceptioninfo exceptioninfo)
        {
            /* 获取调用进程的句柄和ID */
            Process process = Process.GetCurrentProcess();
            IntPtr hprocess = process.Handle;
            UInt32 processid = (UInt32)process.Id;
            /* 线程参数：线程ID、线程信息、异常信息指针和线程上下文的有效性标志 */
            Minidump.minidumpexceptioninformation exceptionparam;

            // The native thread id is used because the record refers to an operating-system
            // thread.
            exceptionparam.threadid = GetCurrentThreadId();

            // False because the exception pointers are addresses in this process, which the native
            // side reads directly.
            exceptionparam.clientpointers = false;

            exceptionparam.exceptionpointers = System.IntPtr.Zero;
            // The public path passes none, so exceptionpointers stays zero and the overload
            // without exception data is used.
            if (exceptioninfo == Minidump.exceptioninfo.present)
            {
                // GetExceptionPointers yields zero when no exception is being handled, which falls
                // through to the plain call below.
                exceptionparam.exceptionpointers = System.Runtime.InteropServices.Marshal.GetExceptionPointers();
            }

            if (exceptionparam.exceptionpointers == System.IntPtr.Zero)
                return MiniDumpWriteDump(hprocess, processid, filehandle, (UInt32)options, System.IntPtr.Zero, System.IntPtr.Zero, System.IntPtr.Zero);
            else
                return MiniDumpWriteDump(hprocess, processid, filehandle, (UInt32)options, ref exceptionparam, System.IntPtr.Zero, System.IntPtr.Zero);
        }

        private static Boolean write(Microsoft.Win32.SafeHandles.SafeFileHandle filehandle, Minidump.option dumptype)
        {
            return Minidump.write(filehandle, dumptype, Minidump.exceptioninfo.none);
        }

        public static Boolean trydump(String dmppath, Minidump.option dmptype = Minidump.option.normal)
        {
            // A relative dmppath is placed under the app path, while Path.Combine returns an
            // absolute dmppath unchanged.
            String absolutepath = System.IO.Path.Combine(Define.APP_PATH, dmppath);
            String directoryname = System.IO.Path.GetDirectoryName(absolutepath);
            // GetDirectoryName returns null for a root path, and in that case folder creation is
            // skipped.
            if (directoryname != null && System.IO.Directory.Exists(directoryname)==false)System.IO.Directory.CreateDirectory(directoryname);
            // FileMode.Create overwrites an existing dump. The native call's success flag is
            // returned, and the stream is closed afterwards.
            using (var writestream = new System.IO.FileStream(absolutepath, System.IO.FileMode.Create)) return Minidump.write(writestream.SafeFileHandle, dmptype);
        }
        /// <summary>
        /// Flags may be combined, e.g. withdatasegs | withhandledata gives 0x0005.
        /// </summary>
        [Flags]
        public enum option:UInt32
        {
            normal = 0x0000,
            withdatasegs = 0x0001,
            withfullmemory = 0x0002,
            withhandledata = 0x0004,
            filtermemory = 0x0008,
            scanmemory = 0x0010,
            withunloadedmodules = 0x0020,
            withindirectlyreferencedmemory = 0x0040,
            filtermodulepaths = 0x0080,
            withprocessthreaddata = 0x0100,
            withprivatereadwritememory = 0x0200,
            withoutoptionaldata = 0x0400,
            withfullmemoryinfo = 0x0800,
            withthreadinfo = 0x1000,
            withcodesegs = 0x2000,
            withoutauxiliarystate = 0x4000,
            withfullauxiliarystate = 0x8000,
            withprivatewritecopymemory = 0x10000,
            ignoreinaccessiblememory = 0x20000,
            validtypeflags = 0x3ffff
        }
        private enum exceptioninfo
        {
            none = 0x00,
            present = 0x01
        }
        /// <summary>
        /// Sequential layout with Pack=4 fixes the field layout of the record handed to the native
        /// function.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=4)]
        private struct minidumpexceptioninformation
        {
            /* 线程ID */
            public UInt32 threadid;
            /* 异常信息指针 */
            public IntPtr exceptionpointers;
            /* 线程上下文的有效性标志 */
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean clientpointers;
        }
    }
}
