/*
 * Declares the managed mirror of the native reader's geometry records and the Platform Invoke
 * entry points that fill them. Every record uses sequential layout with 8-byte packing and ANSI
 * strings, so field order and array sizes must match the native side exactly. The fixed array
 * lengths come from GeometryConstants. Records read one index at a time are structs, while
 * whole-block records are classes that the calling code creates when given null. Each public
 * Classic method forwards its arguments to a private extern and returns the reader's success flag
 * unchanged.
 */
using System.Runtime.InteropServices;

namespace Quarovan.MStab.IO.Classic
{
    public static class ClassicGeometryFunctionDefinitions
    {
        /// <summary>
        /// Capacities shared with the native layout: each max value used as a SizeConst fixes an
        /// array length inside a marshalled record, so changing one changes the size of the block
        /// the reader writes.
        /// </summary>
        public static class GeometryConstants
        {
            /// <summary>
            /// File name of the native library that every import below names.
            /// </summary>
            public const string dgsSerializer = "DGSMStabSerializer.dll";
            public const int maxPoints = 15000;
            public const int maxPointsPerCurve = 2;
            public const int maxCurves = 15000;
            public const int maxBoundaries = 500;
            public const int maxCurvesPerBoundary = 1000;
            public const int maxLayers = 500;
            public const int maxPlLineBoundaries = 90;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 8)]
        public struct GeometryCurve
        {
            /// <summary>
            /// Exactly two point indices per curve, held as a fixed in-line array rather than a
            /// pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = GeometryConstants.maxPointsPerCurve)]
            public int[] pointIndices;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 8)]
        public class GeometryBoundaries
        {
            /// <summary>
            /// Private leading int: under sequential layout it takes the first slot, so the count
            /// and array begin after it, and removing it would shift every later field.
            /// </summary>
            int dummy;
            /// <summary>
            /// Count of boundaries the reader reports; the array always spans 500 entries, whatever
            /// the count.
            /// </summary>
            public int numberOfBoundaries;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = GeometryConstants.maxBoundaries)]
            public GeoBoundary[] boundaries;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 8)]
        public struct GeoBoundary
        {
            /// <summary>
            /// A bool field marshals by default as a 4-byte Win32 BOOL, not as a single byte.
            /// </summary>
            public bool useProbabilisticDefaultBoundaries;
            public int distributionBoundaries;
            public double sTDVBoundaries;
            public int numberOfCurvesOnBoundary;
            /// <summary>
            /// Each boundary carries 1000 curve index slots, so the whole block holds 500 x 1000 =
            /// 500,000 ints.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = GeometryConstants.maxCurvesPerBoundary)]
            public int[] curvesIndices;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 8)]
        public class GeometryPiezoLines
        {
            /// <summary>
            /// Same leading placeholder as in GeometryBoundaries, keeping the count at the same
            /// offset.
            /// </summary>
            int dummy;
            public int numberOfLines;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = GeometryConstants.maxPlLineBoundaries)]
            public GeoPiezoLine[] piezoLine;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 8)]
        public struct GeoPiezoLine
        {
            public int pLLineNumber;
            /// <summary>
            /// Each line reserves maxCurves = 15000 index slots; with 90 lines that is 1,350,000
            /// four-byte ints, about 5.4 MB per read.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = GeometryConstants.maxCurves)]
            public int[] curveIndices;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 8)]
        public class GeometryLayers
        {
            /// <summary>
            /// Same leading placeholder as the other block records.
            /// </summary>
            int dummy;
            public int numberOfLayers;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = GeometryConstants.maxLayers)]
            public GeoLayer[] layers;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 8)]
        public struct GeoLayer
        {
            public int layerNumber;
            /// <summary>
            /// With CharSet.Ansi a string field marshals as a pointer to an ANSI character string;
            /// the layer reader presets it with a 1024-character buffer before the call.
            /// </summary>
            public string materialOfLayer;
            public int p1AtTop;
            public int p1AtBottom;
            public int boundaryTopLayer;
            public int boundaryBottomLayer;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 8)]
        public struct GeometryPoint
        {
            public double x;
            public double y;
            public double z;
            public int pointType;
        };


        /// <summary>
        /// Same four doubles in the same order as GeoWorldCoordinate, so the two layouts match
        /// field for field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 8)]
        public struct WorldCoordinates
        {
            public double xW1;
            public double yW1;
            public double xW2;
            public double yW2;
        };
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 8)]
        public class GeometryParam
        {
            int dummy;
            public int phreaticLine;
            /// <summary>
            /// Embedded by value: its four doubles sit inline after phreaticLine, not behind a
            /// pointer.
            /// </summary>
            public GeoWorldCoordinate worldCoordinates;
        };
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 8)]
        public struct GeoWorldCoordinate
        {
            public double xW1;
            public double yW1;
            public double xW2;
            public double yW2;
        };

        // Get Geometry
        [DllImport(GeometryConstants.dgsSerializer)]
        static extern bool GetExternalGeometryPoint(int aHandle, int aIndex, 
                ref GeometryPoint aResult);
        /// <summary>
        /// Returns true while aIndex names an existing point; GetClassicGeometryPoints treats the
        /// first false as the end of the list.
        /// </summary>
        public static bool ClassicGetGeoPoint(int handle, int aIndex,
                ref GeometryPoint aResult)
        {
            return GetExternalGeometryPoint(handle, aIndex, ref aResult);
        }

        /// <summary>
        /// Uses the default CharSet, which has no effect here because GeometryCurve holds no
        /// strings; the bool return marshals as a 4-byte BOOL.
        /// </summary>
        [DllImport(GeometryConstants.dgsSerializer)]
        static extern bool GetExternalGeometryCurve(int aHandle, int aIndex,
                ref GeometryCurve aResult);
        public static bool ClassicGetGeoCurves(int handle, int aIndex,
                ref GeometryCurve aResult)
        {
            return GetExternalGeometryCurve(handle, aIndex, ref aResult);
        }

        /// <summary>
        /// Whole-block read: the class instance is passed by ref and filled in one call, and false
        /// signals failure.
        /// </summary>
        [DllImport(GeometryConstants.dgsSerializer, CharSet = CharSet.Ansi)]
        static extern bool GetExternalGeometryBoundaries(int aHandle, ref GeometryBoundaries aResult);
        public static bool ClassicGetGeoBoundaries(int handle, ref GeometryBoundaries aResult)
        {
            return GetExternalGeometryBoundaries(handle, ref aResult);
        }

        [DllImport(GeometryConstants.dgsSerializer, CharSet = CharSet.Ansi)]
        static extern bool GetExternalGeometryPiezoLines(int aHandle, ref GeometryPiezoLines aResult);
        public static bool ClassicGetGeoPiezoLines(int handle, ref GeometryPiezoLines aResult)
        {
            return GetExternalGeometryPiezoLines(handle, ref aResult);
        }

        [DllImport(GeometryConstants.dgsSerializer, CharSet = CharSet.Ansi)]
        static extern bool GetExternalGeometryLayers(int aHandle, ref GeometryLayers aResult);
        /// <summary>
        /// This is the only block that holds strings, one material-name pointer per layer; the
        /// other blocks hold numbers only.
        /// </summary>
        public static bool ClassicGetGeoLayers(int handle, ref GeometryLayers aResult)
        {
            return GetExternalGeometryLayers(handle, ref aResult);
        }

        [DllImport(GeometryConstants.dgsSerializer, CharSet = CharSet.Ansi)]
        static extern bool GetExternalGeometryConstants(int aHandle, ref GeometryParam aResult);
        /// <summary>
        /// Fills phreaticLine and the embedded world coordinate box in one call.
        /// </summary>
        public static bool ClassicGetGeoConstants(int handle, ref GeometryParam aResult)
        {
            return GetExternalGeometryConstants(handle, ref aResult);
        }
    }
}
