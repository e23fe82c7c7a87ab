/*
 * Splits a closed geometry loop into its top and bottom chains of curves. Each method sorts a copy
 * of the loop's curves by X to find a curve at each horizontal extreme, collects the curves
 * matching those extremes' X values, and picks the highest (top) or lowest (bottom) of them on
 * each side. It then walks the loop's own curve order from one chosen curve to the other, wrapping
 * around the end of the list. The two methods share no state and can be called in any order.
 */
using Quarovan.Geometry;
using System.Collections.Generic;
using System;

namespace Quarovan.MStab.IO.Classic
{
    class SurfaceTopAndBottom
    {
        /// <summary>
        /// Finds the curves that form the top of the loop, from the right side to the left side.
        /// </summary>
        /// <param name="aLoop">The loop to examine.</param>
        /// <returns>The curves on top of the loop.</returns>
        public List<GeometryCurve> GetTopOfLoop(GeometryLoop aLoop)
        {
            // Sorting a separate list keeps aLoop.CurveList in its loop order, which the index
            // lookups and the walk below rely on.
            List<GeometryCurve> curvelist = new List<GeometryCurve>();
            curvelist.InsertRange(0, aLoop.CurveList);            
            // item1 goes after item2 when item2 has a smaller head X or a smaller end X. This puts
            // a curve at the smallest X at index 0 and one at the largest X at the last index.
            curvelist.Sort((item1, item2) =>
            {
                if (item2.HeadPoint.X < item1.HeadPoint.X || item2.EndPoint.X < item1.EndPoint.X)
                    return 1;
                if (item2.HeadPoint.X == item1.HeadPoint.X && item2.EndPoint.X == item1.EndPoint.X)
                    return 0;
                return -1;
            });
            
            // Left-side candidates are curves whose end X or head X equals that of the leftmost
            // sorted curve, which always includes that curve itself; the right side does the same
            // with the last sorted curve.
            var sortByHeadLeft = aLoop.CurveList.FindAll(x => (x.EndPoint.X == curvelist[0].EndPoint.X || x.HeadPoint.X == curvelist[0].HeadPoint.X));
            var sortByHeadRight = aLoop.CurveList.FindAll(x => (x.EndPoint.X == curvelist[aLoop.CurveList.Count - 1].EndPoint.X || x.HeadPoint.X == curvelist[aLoop.CurveList.Count - 1].HeadPoint.X));
            
            // Higher Z sorts first, so index 0 on each side is the highest candidate.
            sortByHeadLeft.Sort((item1, item2) =>
            {
                if (item2.HeadPoint.Z > item1.HeadPoint.Z || item2.EndPoint.Z > item1.EndPoint.Z)
                    return 1;
                if (item2.HeadPoint.Z == item1.HeadPoint.Z && item2.EndPoint.Z == item1.EndPoint.Z)
                    return 0;
                return -1;
            });
            sortByHeadRight.Sort((item1, item2) =>
            {
                if (item2.HeadPoint.Z > item1.HeadPoint.Z || item2.EndPoint.Z > item1.EndPoint.Z)
                    return 1;
                if (item2.HeadPoint.Z == item1.HeadPoint.Z && item2.EndPoint.Z == item1.EndPoint.Z)
                    return 0;
                return -1;
            });
            
            // An empty loop leaves both candidate lists empty, and indexing them throws here.
            GeometryCurve lefttopcurve = sortByHeadLeft[0];
            GeometryCurve righttopcurve = sortByHeadRight[0];

            // The positions are taken in the loop's own order, not the sorted order, so the walk
            // follows connected curves.
            int leftposition = aLoop.CurveList.FindIndex(x => x == lefttopcurve);
            int rightposition = aLoop.CurveList.FindIndex(x => x == righttopcurve);

            List<GeometryCurve> templist = new List<GeometryCurve>();

            // Walks forward from the right curve through the left curve inclusive, wrapping by
            // modulo. With 4 curves, right=2 and left=0, it visits 2, 3, 0. When right is exactly
            // one step after left, the stop value equals the start and the list stays empty.
            for (int i = rightposition; i != ((leftposition + 1)% aLoop.CurveList.Count); i = (i + 1) % aLoop.CurveList.Count)
            {
                templist.Add(aLoop.CurveList[i]);
            }
            
            return templist;
        }

        /// <summary>
        /// Finds the curves that form the bottom of the loop, from the left side to the right side.
        /// </summary>
        /// <param name="aLoop">The loop to examine.</param>
        /// <returns>The curves at the bottom of the loop.</returns>
        public List<GeometryCurve> GetBottomOfLoop(GeometryLoop aLoop)
        {
            List<GeometryCurve> curvelist = new List<GeometryCurve>();
            curvelist.InsertRange(0, aLoop.CurveList);
            curvelist.Sort((item1, item2) =>
            {
                if (item2.HeadPoint.X < item1.HeadPoint.X || item2.EndPoint.X < item1.EndPoint.X)
                    return 1;
                if (item2.HeadPoint.X == item1.HeadPoint.X && item2.EndPoint.X == item1.EndPoint.X)
                    return 0;
                return -1;
            });

            // Same side-candidate selection as in GetTopOfLoop.
            var sortByHeadLeft = aLoop.CurveList.FindAll(x => (x.EndPoint.X == curvelist[0].EndPoint.X || x.HeadPoint.X == curvelist[0].HeadPoint.X));
            var sortByHeadRight = aLoop.CurveList.FindAll(x => (x.EndPoint.X == curvelist[aLoop.CurveList.Count - 1].EndPoint.X || x.HeadPoint.X == curvelist[aLoop.CurveList.Count - 1].HeadPoint.X));

            sortByHeadLeft.Sort((item1, item2) =>
            {
                // Lower Z sorts first here, so the candidate at index 0 on each side is the lowest
                // one.
                if (item2.HeadPoint.Z < item1.HeadPoint.Z || item2.EndPoint.Z < item1.EndPoint.Z)
                    return 1;
                if (item2.HeadPoint.Z == item1.HeadPoint.Z && item2.EndPoint.Z == item1.EndPoint.Z)
                    return 0;
                return -1;
            });
            sortByHeadRight.Sort((item1, item2) =>
            {
                if (item2.HeadPoint.Z < item1.HeadPoint.Z || item2.EndPoint.Z < item1.EndPoint.Z)
                    return 1;
                if (item2.HeadPoint.Z == item1.HeadPoint.Z && item2.EndPoint.Z == item1.EndPoint.Z)
                    return 0;
                return -1;
            });

            // These are the lowest candidates on the left and right sides.
            GeometryCurve leftBottomcurve = sortByHeadLeft[0];
            GeometryCurve rightBottomcurve = sortByHeadRight[0];

            int leftposition = aLoop.CurveList.FindIndex(x => x == leftBottomcurve);
            int rightposition = aLoop.CurveList.FindIndex(x => x == rightBottomcurve);

            List<GeometryCurve> templist = new List<GeometryCurve>();

            // Walks from the left curve through the right curve inclusive, wrapping by modulo.
            // With 4 curves, left=3 and right=1, it visits 3, 0, 1.
            for (int i = leftposition; i != ((rightposition + 1) % aLoop.CurveList.Count); i = (i + 1) % aLoop.CurveList.Count)
            {
                templist.Add(aLoop.CurveList[i]);
            }

            return templist;
        }
    }
}
