/*
 * Wraps a native serializer library for classic MStab data files behind instance methods.
 * ClassicCreateHandle loads the library and obtains a handle that is kept in a field. The load,
 * write and compare calls then pass that handle to the native side, and ClassicDestroyHandle
 * releases it and resets the field to zero. Calls made before a handle is created, or after it is
 * destroyed, pass zero to the native side. The version, description and active-handle-count
 * queries take no handle.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;

namespace Quarovan.MStab.IO.Classic
{
    public class MStabSerializerDefinitions
    {
        /// <summary>
        /// Zero means no handle is held. It is the initial value and the value after
        /// ClassicDestroyHandle.
        /// </summary>
        private int classicMStabHandle = 0;

        public class CMStabSerializerConstants
        {
            /// <summary>
            /// Every DllImport in this class names this file, so all native entry points come from
            /// the same library.
            /// </summary>
            public const string dgsSerializer = "DGSMStabSerializer.dll";
        }

        [DllImport(CMStabSerializerConstants.dgsSerializer)]
        private static extern void Load();

        [DllImport(CMStabSerializerConstants.dgsSerializer)]
        private static extern void DllGetVersion(ref Version aVersion);
        /// <summary>
        /// Marshalled with sequential layout, so the field order here defines the memory layout
        /// that the native call fills. Reordering, adding or removing fields changes which value
        /// each field receives.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public class Version
        {
            private int dummy;
            public String codePage;
            public String languageID;
            public String companyName;
            public String fileDescription;
            public String fileVersion;
            public String internalName;
            public String legalCopyright;
            public String legalTradeMarks;
            public String originalFilename;
            public String productName;
            public String productVersion;
            public String comments;
        }

        [DllImport(CMStabSerializerConstants.dgsSerializer)]
        private static extern void Description(ref String aDesc);

        [DllImport(CMStabSerializerConstants.dgsSerializer)]
        private static extern int CreateHandle();

        [DllImport(CMStabSerializerConstants.dgsSerializer)]
        private static extern int DestroyHandle(int aHandle);

        [DllImport(CMStabSerializerConstants.dgsSerializer)]
        private static extern int GetActiveHandleCount();

        [DllImport(CMStabSerializerConstants.dgsSerializer)]
        private static extern bool LoadMStabFile(int aHandle, String aMStabFile);

        [DllImport(CMStabSerializerConstants.dgsSerializer)]
        private static extern bool WriteMStabFile(int aHandle, String aMStabFile);

        [DllImport(CMStabSerializerConstants.dgsSerializer)]
        private static extern bool CompairWithOtherInputFile(int aHandle, String aCompairFile);

        /// <summary>
        /// Returns the handle stored by ClassicCreateHandle, or zero when none is held.
        /// </summary>
        public int ClassicGetHandle
        {
            get { return this.classicMStabHandle; }
        }

        /// <summary>
        /// Gets the version
        /// </summary>
        /// <param name="aVersion"></param>
        public void ClassicGetVersion(ref Version aVersion)
        {
            DllGetVersion(ref aVersion);
        }

        /// <summary>
        /// Gets the description of the serializer
        /// </summary>
        /// <param name="aDesc"></param>
        public void ClassicDescription(ref String aDesc)
        {
            Description(ref aDesc);
        }

        /// <summary>
        /// Loads the serializer and creates a handle
        /// </summary>
        /// <returns></returns>
        public bool ClassicCreateHandle()
        {
            // Load runs before CreateHandle on every call. A returned handle of zero is treated as
            // failure, and the field then holds zero.
            Load();
            classicMStabHandle = CreateHandle();
            if (classicMStabHandle != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Destroys the handle
        /// </summary>
        public void ClassicDestroyHandle()
        {
            if (classicMStabHandle != 0)
            {
                // The field ends as zero whatever DestroyHandle returns, so a second call to this
                // method makes no further native call.
                classicMStabHandle = DestroyHandle(classicMStabHandle);
            }
            classicMStabHandle = 0;
        }

        /// <summary>
        /// Gets the number of active handles
        /// </summary>
        /// <returns></returns>
        public int ClassicGetHandleCount()
        {
            // Counts handles on the native side, not just the one held by this instance.
            return GetActiveHandleCount();
        }

        /// <summary>
        /// Loads an classic mstab data file
        /// </summary>
        /// <param name="aMStabFile"></param>
        /// <returns></returns>
        public bool ClassicLoadMStabFile(string aMStabFile)
        {
            // A missing file is rejected here with FileNotFoundException before the native call.
            // The write and compare methods make no such check.
            if (!File.Exists(aMStabFile)) throw new FileNotFoundException(aMStabFile);
            return LoadMStabFile(this.classicMStabHandle, aMStabFile);
        }

        /// <summary>
        /// Write an classic mstab data file
        /// </summary>
        /// <param name="aMStabFile"></param>
        /// <returns></returns>
        public bool ClassicWriteMStabFile(string aMStabFile)
        {
            return WriteMStabFile(this.classicMStabHandle, aMStabFile);
        }

        /// <summary>
        /// Comparison with other input file from mstab
        /// </summary>
        /// <param name="aCompairFile"></param>
        /// <returns></returns>
        public bool ClassicCompairWithOtherInputFile(string aCompairFile)
        {
            // Compares the data held under the current handle with the given file, and returns the
            // native result unchanged.
            return CompairWithOtherInputFile(this.classicMStabHandle, aCompairFile);
        }
    }
    
}
