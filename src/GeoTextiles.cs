/*
 * Appends one Geotextile to the model for each item in the classic geotextile record read through
 * a handle. The import stops quietly if a GeoTextileException is thrown.
 */
using Quarovan.Geotechnics;
using Quarovan.Stability;

#pragma warning disable 169

namespace Quarovan.MStab.IO.Classic
{
    internal class GeoTextiles
    {
        public void GetGeoTextiles(int handle, StabilityModel stabilityModel)    
        {
            try
            {
                ClassicMStabFunctionDefinitions.MStabGeoTextiles mStabGeoTextiles = null;
                GetClassicMStab.GetClassicGeoTextiles(handle, ref mStabGeoTextiles);

                // numberOfItems bounds the loop, so zero items adds nothing, and the array must
                // hold at least that many entries.
                for (var i = 0; i < mStabGeoTextiles.numberOfItems; i++)
                {
                    var textile = new Geotextile();

                    textile.Name = mStabGeoTextiles.geoTextiles[i].geoTextileName;
                    textile.EffectiveTensileStrength = mStabGeoTextiles.geoTextiles[i].tensileStrenght;
                    textile.ReductionArea = mStabGeoTextiles.geoTextiles[i].reductionZone;

                    // The classic y values become the start and end Z values of the geotextile.
                    textile.StartX= mStabGeoTextiles.geoTextiles[i].xStart;
                    textile.StartZ = mStabGeoTextiles.geoTextiles[i].yStart;
                    textile.EndX = mStabGeoTextiles.geoTextiles[i].xEnd;
                    textile.EndZ = mStabGeoTextiles.geoTextiles[i].yEnd;
      
                    stabilityModel.Geotextiles.Add(textile);
                }
            }
            catch (GeoTextileException)
            {
            }
        }
    }
}
