/*
 * Wraps the native classic reader's geometry getters behind an integer handle, which is passed
 * unchanged to every native call. Points and curves are read one index at a time, starting at 1,
 * until the reader reports no item. Boundaries, piezometric lines, layers and constants each come
 * back as one fixed-size block. Every block getter creates the target object when the caller
 * passes null, hands it to the native call by reference, and turns a false result into a
 * ClassicGeometryException. Points are the exception: any failure there is swallowed, which leaves
 * whatever was collected up to that point.
 */
using System;
using System.Collections.Generic;

namespace Quarovan.MStab.IO.Classic
{
    /// <summary>
    /// Raised when a block geometry read reports failure; it carries nothing beyond the standard
    /// message and inner exception.
    /// </summary>
    [Serializable]
    public class ClassicGeometryException : Exception
    {
        public ClassicGeometryException()
        { }

        public ClassicGeometryException(string message)
            : base(message)
        { }

        public ClassicGeometryException(string message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// Deserialisation constructor, needed so an exception marked Serializable can be rebuilt
        /// after crossing a serialisation boundary.
        /// </summary>
        protected ClassicGeometryException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }

    /// <summary>
    /// Stateless: every method works only on the handle and the object passed in, so calls may come
    /// in any order.
    /// </summary>
    static class GetClassicGeometry
    {
        public static void GetClassicGeometryPoints(int handle, ref List<ClassicGeometryFunctionDefinitions.GeometryPoint> aGeometryPoints)
        {
            try
            {
                if (aGeometryPoints == null)
                {
                    aGeometryPoints = new List<ClassicGeometryFunctionDefinitions.GeometryPoint>();
                }
                // Clearing makes the result reflect only this read, even when the caller passes a
                // list that already holds points.
                aGeometryPoints.Clear();
                int i = 0;
                bool found = true;
                // One struct value is reused for every call; because GeometryPoint is a value
                // type, Add stores a copy, so later calls don't alter entries already in the list.
                ClassicGeometryFunctionDefinitions.GeometryPoint geometryPoint = new ClassicGeometryFunctionDefinitions.GeometryPoint();
                while (found)
                {
                    // Indices are 1-based: the first call asks for index 1.
                    i++;
                    found = ClassicGeometryFunctionDefinitions.ClassicGetGeoPoint(handle, i, ref geometryPoint);
                    if (found) aGeometryPoints.Add(geometryPoint);
                }
            }
            catch (Exception)
            {
            }
        }
        public static void GetClassicGeometryCurves(int handle, ref List<ClassicGeometryFunctionDefinitions.GeometryCurve> aGeometryCurves)
        {
            try
            {
                if (aGeometryCurves == null)
                {
                    aGeometryCurves = new List<ClassicGeometryFunctionDefinitions.GeometryCurve>();
                }
                // Unlike the points reader, this list is not cleared, so curves read here are
                // appended after any the caller already had.
                int i = 0;
                bool found = true;
                ClassicGeometryFunctionDefinitions.GeometryCurve geometryCurve = new ClassicGeometryFunctionDefinitions.GeometryCurve();
                while (found)
                {
                    // Same 1-based walk as for points; the loop ends at the first index the reader
                    // does not find, and that index adds nothing.
                    i++;
                    found = ClassicGeometryFunctionDefinitions.ClassicGetGeoCurves(handle, i, ref geometryCurve);
                    if (found) aGeometryCurves.Add(geometryCurve);
                }
            }
            catch (Exception e)
            {
                // Any failure, including one raised by the native call, propagates to the caller.
                throw e;
            }
        }
        public static void GetClassicGeometryBoundaries(int handle, ref ClassicGeometryFunctionDefinitions.GeometryBoundaries aGeometryBoundaries)
        {
            try
            {
                // A null argument is replaced by a fresh instance, so callers may pass null and
                // receive a filled object.
                if (aGeometryBoundaries == null)
                {
                    aGeometryBoundaries = new ClassicGeometryFunctionDefinitions.GeometryBoundaries();
                }

                // A false return from the reader is the only failure signal; it becomes a
                // ClassicGeometryException.
                if (!ClassicGeometryFunctionDefinitions.ClassicGetGeoBoundaries(handle, ref aGeometryBoundaries))
                {
                    throw new ClassicGeometryException("Could not get classic geometry boundaries");
                }
                
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static void GetClassicGeometryPiezoLines(int handle, ref ClassicGeometryFunctionDefinitions.GeometryPiezoLines aGeometryPiezoLines)
        {
            try
            {
                if (aGeometryPiezoLines == null)
                {
                    aGeometryPiezoLines = new ClassicGeometryFunctionDefinitions.GeometryPiezoLines();
                }

                if (!ClassicGeometryFunctionDefinitions.ClassicGetGeoPiezoLines(handle, ref aGeometryPiezoLines))
                {
                    throw new ClassicGeometryException("Could not get classic geometry piezo lines");
                }

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static void GetClassicGeometryLayers(int handle, ref ClassicGeometryFunctionDefinitions.GeometryLayers aGeometryLayers)
        {
            try
            {
                // new string(chars) yields a string of 1024 '\0' characters, used below as the
                // preset value for each layer's material name.
                char[] chars = new char[1024];

                if (aGeometryLayers == null)
                {
                    aGeometryLayers = new ClassicGeometryFunctionDefinitions.GeometryLayers();
                    // The array length is the SizeConst the layout declares. This set-up runs
                    // only for a null argument; an object passed in goes to the reader as it is.
                    aGeometryLayers.layers = new ClassicGeometryFunctionDefinitions.GeoLayer[ClassicGeometryFunctionDefinitions.GeometryConstants.maxLayers];
                    for (int i = 0; i < ClassicGeometryFunctionDefinitions.GeometryConstants.maxLayers; i++)
                    {
                        aGeometryLayers.layers[i].materialOfLayer = new string(chars);
                    }
                }

                if (!ClassicGeometryFunctionDefinitions.ClassicGetGeoLayers(handle, ref aGeometryLayers))
                {
                    throw new ClassicGeometryException("Could not get classic geometry layers");
                }

            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public static void GetClassicGeometryConstants(int handle, ref ClassicGeometryFunctionDefinitions.GeometryParam aGeometryParam)
        {
            try
            {
                if (aGeometryParam == null)
                {
                    aGeometryParam = new ClassicGeometryFunctionDefinitions.GeometryParam();
                }

                // Fills the whole GeometryParam block in one call; false becomes a
                // ClassicGeometryException.
                if (!ClassicGeometryFunctionDefinitions.ClassicGetGeoConstants(handle, ref aGeometryParam))
                {
                    throw new ClassicGeometryException("Could not get classic geometry parameters");
                }

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Makes the same native call as GetClassicGeometryPiezoLines and differs from it only in
        /// its failure message.
        /// </summary>
        public static void GetClassicPiezoLines(int handle, ref ClassicGeometryFunctionDefinitions.GeometryPiezoLines aPiezoLines)
        {
            try
            {
                if (aPiezoLines == null)
                {
                    aPiezoLines = new ClassicGeometryFunctionDefinitions.GeometryPiezoLines();
                }

                if (!ClassicGeometryFunctionDefinitions.ClassicGetGeoPiezoLines(handle, ref aPiezoLines))
                {
                    throw new ClassicGeometryException("Could not get classic geometry parameters");
                }

            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
