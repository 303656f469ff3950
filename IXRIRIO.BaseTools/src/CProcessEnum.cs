using System;
using System.Collections;
using System.Text;
using System.Runtime.InteropServices;

namespace IXRIRIO.BaseTools
{
    /// <summary>
    /// Helper class for process handling
    /// </summary>
    class CProcessEnum
    {
        /*
        // for OpenProcess http://msdn.microsoft.com/en-us/library/windows/desktop/ms684320%28v=vs.85%29.aspx
        PROCESS_ALL_ACCESS; 0x1F0FFF All possible access rights 
        PROCESS_CREATE_PROCESS; 0x0080 Required to create a process. 
        PROCESS_CREATE_THREAD; 0x0002 Required to create a thread.
        PROCESS_DUP_HANDLE; 0x0040 Required to duplicate a handle using DuplicateHandle.
        PROCESS_QUERY_INFORMATION; 0x0400 Required to retrieve certain information about a process, such as its token, exit code, and priority class (see OpenProcessToken). 
        PROCESS_QUERY_LIMITED_INFORMATION; 0x1000 Required to retrieve certain information about a process (see GetExitCodeProcess, GetPriorityClass, IsProcessInJob, QueryFullProcessImageName). A handle that has the PROCESS_QUERY_INFORMATION access right is automatically granted PROCESS_QUERY_LIMITED_INFORMATION. Windows Server 2003 and Windows XP: This access right is not supported. 
        PROCESS_SET_INFORMATION; 0x0200 Required to set certain information about a process, such as its priority class (see SetPriorityClass). 
        PROCESS_SET_QUOTA; 0x0100 Required to set memory limits using SetProcessWorkingSetSize. 
        PROCESS_SUSPEND_RESUME; 0x0800 Required to suspend or resume a process. 
        PROCESS_TERMINATE; 0x0001 Required to terminate a process using TerminateProcess. 
        PROCESS_VM_OPERATION; 0x0008 Required to perform an operation on the address space of a process (see VirtualProtectEx and WriteProcessMemory). 
        PROCESS_VM_READ; 0x0010 Required to read memory in a process using ReadProcessMemory. 
        PROCESS_VM_WRITE; 0x0020 Required to write to memory in a process using WriteProcessMemory. 
        SYNCHRONIZE; 0x00100000 
        */
        
        [StructLayout(LayoutKind.Sequential)]
        public struct PROCESSENTRY32
        {
            public UInt32 dwSize;
            public UInt32 cntUsage;
            public UInt32 th32ProcessID;          // this process
            public IntPtr th32DefaultHeapID;
            public UInt32 th32ModuleID;           // associated exe
            public UInt32 cntThreads;
            public UInt32 th32ParentProcessID;    // this process's parent process
            public Int32 pcPriClassBase;          // Base priority of process's threads
            public UInt32 dwFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szExeFile;
        }

        public const int TH32CS_SNAPPROCESS = 2;
        public const uint PROCESS_QUERY_INFORMATION = 0x0400;
        public const uint PROCESS_VM_READ = 0x0010;

        [DllImport("Kernel32.Dll")]
        public static extern IntPtr CreateToolhelp32Snapshot(uint dwFlags, uint th32ProcessID);
        [DllImport("Kernel32.Dll")]
        public static extern bool Process32First(IntPtr hSnapshot, [In, Out] ref PROCESSENTRY32 lppe);
        [DllImport("Kernel32.Dll")]
        public static extern bool Process32Next(IntPtr hSnapshot, [In, Out] ref PROCESSENTRY32 lppe);
        [DllImport("Kernel32.Dll")]
        public static extern bool CloseHandle(IntPtr hObject);

        [DllImport("psapi.dll")]
        public static extern Boolean EnumProcesses([Out] UInt32[] lpidProcess, UInt32 cb, ref UInt32 cbNeeded);
        [DllImport("Kernel32.Dll")]
        public static extern IntPtr OpenProcess(uint dwDesiredAccess, Boolean bInheritHandle, uint dwProcessId);
        [DllImport("psapi.dll")]
        public static extern Boolean EnumProcessModules(IntPtr hProcess, ref IntPtr lphModule, uint cb, ref uint lpcbNeeded);
        [DllImport("psapi.dll")]
        public static extern uint GetModuleBaseName(IntPtr hProcess, IntPtr hModule, [Out] System.Text.StringBuilder strName, uint nSize);

        /// <summary>
        /// Lists the base names of the first module of every process that can be opened with query
        /// and read access. Processes that refuse access are left out.
        /// </summary>
        private static String[] enumProcessesNT()
        {
            // The array length is the numeric value of this constant, 0x0400, giving 1024 entries
            // and a 4096-byte buffer.
            UInt32 uiSize = PROCESS_QUERY_INFORMATION;
            UInt32 uiNeeded = 0;
            UInt32[] ulPIDs = new UInt32[uiSize];
            ArrayList nameList = new ArrayList();

            if( EnumProcesses(ulPIDs, uiSize * sizeof(UInt32), ref uiNeeded))
            {
                // EnumProcesses reports bytes, so dividing by 4 (the size of UInt32) gives the
                // number of ids. Example: 400 bytes means 100 PIDs.
                uiNeeded /= 4;
                for (int i = 0; i < uiNeeded; ++i )
                {
                    IntPtr hProcess = OpenProcess(PROCESS_QUERY_INFORMATION | PROCESS_VM_READ, false, ulPIDs[i]);
                    if (hProcess != IntPtr.Zero)
                    {
                        IntPtr hModule = IntPtr.Zero;
                        uint cbneeded = 0;
                        // just get first module, base name is a file name
                        if( EnumProcessModules(hProcess, ref hModule, (UInt32)IntPtr.Size, ref cbneeded) )
                        {
                            System.Text.StringBuilder moduleName = new System.Text.StringBuilder(260);
                            uint length = GetModuleBaseName(hProcess, hModule, moduleName, 260);
                            // Trims the builder to the returned length. A result of 0 means
                            // failure and is skipped.
                            moduleName.Length = (Int32)length;
                            if( length > 0)
                            {
                                nameList.Add(moduleName.ToString());
                            }
                        }
                        CloseHandle(hProcess);
                    }
                }
            }

            return (String[])nameList.ToArray(typeof(String));
        }

        /// <summary>
        /// Toolhelp snapshot variant. Entries whose names start with "[" are skipped, and any path
        /// is stripped to the file name.
        /// </summary>
        private static String[] enumProcessesAll()
        {
            ArrayList nameList = new ArrayList();
            IntPtr handle = CreateToolhelp32Snapshot(TH32CS_SNAPPROCESS, 0);
            PROCESSENTRY32 procEntry = new PROCESSENTRY32();
            // dwSize must hold the struct size before Process32First, or the call fails.
            procEntry.dwSize = (uint)Marshal.SizeOf(typeof(PROCESSENTRY32));

            if( Process32First(handle, ref procEntry))
            {
                do
                {
                    if( !procEntry.szExeFile.StartsWith("[") )//not system related, i.e. idle or system
                    {
                        String strFilename = procEntry.szExeFile;
                        //remove path
                        if( strFilename.IndexOf(@"\") >= 0 )
                        {
                            Int32 endPos = strFilename.LastIndexOf(@"\")+1;
                            // A trailing backslash would leave nothing after it, so such names are
                            // kept as they are.
                            if( endPos < strFilename.Length )
                            {
                                strFilename = strFilename.Substring(endPos);
                            }
                        }
                        nameList.Add( strFilename );
                    }
                }
                while( Process32Next(handle,ref procEntry) );        
            }
            CloseHandle(handle);        
            return (String[])nameList.ToArray(typeof(String));
        }

        /// <summary>
        /// NT platforms use the psapi path. Everything else uses the Toolhelp snapshot.
        /// </summary>
        public static String[] enumProcesses()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                return enumProcessesNT();
            }
            else
            {
                return enumProcessesAll();
            }
        }

        /// <summary>
        /// This is a case-insensitive prefix match: "note" matches "notepad.exe". An empty name
        /// matches every process. A null name throws.
        /// </summary>
        public static String[] getProcessesByName( String a_strName)
        {
            String[] names = enumProcesses();
            a_strName = a_strName.ToLowerInvariant();

            ArrayList filteredList = new ArrayList();
            foreach (String strName in names)
            {
                if (strName.ToLowerInvariant().StartsWith(a_strName))
                {
                    filteredList.Add(strName);
                }
            }
            return (String[])filteredList.ToArray(typeof(String));
        }
    }
}
