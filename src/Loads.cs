/*
 * Imports loads and related items from a classic source, read through a handle, into a
 * StabilityModel. In order, it adds the line loads, sets the default nail, adds the nails with
 * their stress curves, and adds the uniform loads. It then replaces the earthquake, adds one tree
 * on slope, and writes per-layer consolidation degrees for the earthquake and for the temporary
 * load. The consolidation step needs a dictionary from geometry surfaces to classic layer indices.
 * A LoadsException ends the import without being rethrown, and anything created before it stays in
 * the model.
 */
using System;
using System.Collections.Generic;
using Quarovan.Geometry;
using Quarovan.Geotechnics;
using Quarovan.Geotechnics.Consolidation;
using Quarovan.Geotechnics.Soils;
using Quarovan.Stability;

#pragma warning disable 169

namespace Quarovan.MStab.IO.Classic
{
    internal class Loads
    {
        public void GetLoads(int handle, StabilityModel stabilityModel, Dictionary<GeometrySurface, int> surfaceDictionary) 
        {
            try
            {
                ClassicMStabFunctionDefinitions.MStabLineLoads mStabLineLoads = null;
                GetClassicMStab.GetClassicLineLoads(handle, ref mStabLineLoads);

                // Each classic line load becomes a LineLoad. The classic y maps to Z, and Y is set
                // to 0.
                for (var j = 0; j < mStabLineLoads.nLineLoads; j++)
                {
                    var load = new LineLoad {Name = mStabLineLoads.lineLoad[j].itemName};
                    load.Direction = mStabLineLoads.lineLoad[j].dirAngle;
                    load.Distribution = mStabLineLoads.lineLoad[j].distriAngle;
                    load.Magnitude = mStabLineLoads.lineLoad[j].magnitude;
                    load.X = mStabLineLoads.lineLoad[j].x;
                    load.Z = mStabLineLoads.lineLoad[j].y;
                    load.Y = 0;

                    stabilityModel.Create(load);
                }

                ClassicMStabFunctionDefinitions.MStabDefaultNail mStabDefaultNail = null;
                GetClassicMStab.GetClassicDefaultNail(handle, ref mStabDefaultNail);

                stabilityModel.DefaultNail.Length = mStabDefaultNail.length;
                stabilityModel.DefaultNail.DiameterNail = mStabDefaultNail.diameterNail;
                stabilityModel.DefaultNail.DiameterGrout = mStabDefaultNail.diameterGrout;
                stabilityModel.DefaultNail.YieldForce = mStabDefaultNail.yieldForce;
                stabilityModel.DefaultNail.PlasticMoment = mStabDefaultNail.plasticMoment;
                stabilityModel.DefaultNail.BendingStiffness = mStabDefaultNail.bendingStiffness;
                // Like each nail below, the default nail sets UseFacing when bearingPlate is not 0.
                stabilityModel.DefaultNail.UseFacing = mStabDefaultNail.bearingPlate != 0;
                // MaxMom, EI and MaxPullForce repeat the plastic moment, bending stiffness and
                // yield force that were just set.
                stabilityModel.DefaultNail.MaxMom = mStabDefaultNail.plasticMoment;
                stabilityModel.DefaultNail.EI = mStabDefaultNail.bendingStiffness;
                stabilityModel.DefaultNail.MaxPullForce = mStabDefaultNail.yieldForce;

                ClassicMStabFunctionDefinitions.MStabNails mStabNail = null;
                GetClassicMStab.GetClassicNail(handle, ref mStabNail);

                for (var i = 0; i < mStabNail.nNails; i++)
                {
                    var nail = new Nail();
                    nail.Name = mStabNail.nail[i].itemName;
                    nail.UseDefault = mStabNail.nail[i].useDefault;
                    // The direction is negated and shifted by -90 degrees. For example, a classic
                    // direction of 30 becomes -120.
                    nail.Direction = -mStabNail.nail[i].direction - 90;
                    // The critical angle comes from the shared nail record rather than from each
                    // nail. It is converted from degrees to radians, so 45 becomes about 0.785.
                    nail.CriticalAngle = Math.PI / 180.0 * mStabNail.CriticalAngle;
                    nail.X = mStabNail.nail[i].x;
                    nail.Z = mStabNail.nail[i].y;
                    nail.Y = 0;
                    nail.HorizontalSpacing = mStabNail.nail[i].horizontalSpacing;
                    nail.Length = mStabNail.nail[i].length;
                    nail.DiameterNail = mStabNail.nail[i].diameterNail;
                    nail.DiameterGrout = mStabNail.nail[i].diameterGrout;
                    nail.YieldForce = mStabNail.nail[i].yieldForce;
                    nail.PlasticMoment = mStabNail.nail[i].plasticMoment;
                    nail.BendingStiffness = mStabNail.nail[i].bendingStiffness;
                    nail.MaxMom = mStabNail.nail[i].plasticMoment;
                    nail.EI = mStabNail.nail[i].bendingStiffness;
                    nail.MaxPullForce = mStabNail.nail[i].yieldForce;
                    nail.UseFacing = !(mStabNail.nail[i].bearingPlate == 0);

                    // Both trackers start at -1.0, so a first point at distance 0 is accepted.
                    var shearDistance = -1.0;
                    var lateralDistance = -1.0;

                    // A point is added only when its distance is greater than the last accepted
                    // one, so each curve has strictly increasing distances. For example, distances
                    // 0, 0.5, 0.5, 0.3, 1 keep 0, 0.5 and 1. The lateral arrays are read with the
                    // same index, so they must be at least as long as ShearDistance.
                    for (var j=0; j<mStabNail.nail[i].ShearDistance.Length; j++)
                    {
                        var pointShearDistance = mStabNail.nail[i].ShearDistance[j];
                        if (pointShearDistance > shearDistance)
                        {
                            nail.ShearStressCurve.AddShearStress(new ShearStress(pointShearDistance, mStabNail.nail[i].ShearSigma[j]));
                            shearDistance = pointShearDistance;
                        }
                        var pointLateralDistance = mStabNail.nail[i].LateralDistance[j];
                        if (pointLateralDistance > lateralDistance)
                        {
                            nail.LateralStressCurve.AddShearStress(new ShearStress(pointLateralDistance, mStabNail.nail[i].LateralSigma[j]));
                            lateralDistance = pointLateralDistance;
                        }
                    }

                    // The lateral and shear stress flags are set only when the model uses
                    // user-defined stresses. Otherwise the nail keeps its default values.
                    if (stabilityModel.NailLateralStress == NailLateralStress.UserDefined)
                    {
                        nail.UseLateralStress = true;
                    }

                    if (stabilityModel.NailShearStress == NailShearStress.UserDefined)
                    {
                        nail.UseShearStress = true;
                    }

                    stabilityModel.Create(nail);
                }

                ClassicMStabFunctionDefinitions.MStabUniformLoads mStabUniformLoadings = null;
                GetClassicMStab.GetClassicUniformLoads(handle, ref mStabUniformLoadings);

                for (var i = 0; i < mStabUniformLoadings.nUniformLoads; i++)
                {
                    var uniformLoad = new UniformLoad {Name = mStabUniformLoadings.uniformLoad[i].itemName};

                    uniformLoad.DistributionAngle = mStabUniformLoadings.uniformLoad[i].distriAngle;

                    // The load type is cast directly from the stored integer, so the classic
                    // numbering must match LoadTypeEnum.
                    uniformLoad.LoadType = (UniformLoad.LoadTypeEnum) mStabUniformLoadings.uniformLoad[i].loadType;

                    uniformLoad.Magnitude = mStabUniformLoadings.uniformLoad[i].magnitude;
                    uniformLoad.XEnd = mStabUniformLoadings.uniformLoad[i].xend;
                    uniformLoad.XStart = mStabUniformLoadings.uniformLoad[i].xStart;

                    stabilityModel.Create(uniformLoad);
                }


                ClassicMStabFunctionDefinitions.MStabEarthQuake mStabEarthquakes = null;
                GetClassicMStab.GetClassicEarthQuake(handle, ref mStabEarthquakes);

                // A new Earthquake replaces the model's earthquake. It must be assigned before the
                // consolidation loop below, which uses the model's Earthquake as its key.
                var earthquake = new Earthquake();
                earthquake.FreeWaterFact = mStabEarthquakes.freeWaterFact;
                earthquake.HorQuakeFact = mStabEarthquakes.horQuakeFact;
                earthquake.VerQuakeFact = mStabEarthquakes.verQuakeFact;

                stabilityModel.Earthquake = earthquake;

                ClassicMStabFunctionDefinitions.MStabTreeOnSlope mStabTreesOnSlope = null;
                GetClassicMStab.GetClassicTreeOnSlope(handle, ref mStabTreesOnSlope);

                // Exactly one tree on slope is created on every run, whatever the record holds.
                var tree = new TreeOnSlope();

                tree.AngleOfDistribution= mStabTreesOnSlope.angleOfDistribution;

                tree.WidthOfRootZone = mStabTreesOnSlope.widthOfRootZone;
                tree.WindForce = mStabTreesOnSlope.windForce;
                tree.X = mStabTreesOnSlope.xCoordinate;
                tree.Z = mStabTreesOnSlope.yCoordinate;
                tree.Y = 0;

                stabilityModel.Create(tree);

                ClassicMStabFunctionDefinitions.MStabEarthQuakeDegree mStabEarthQuakeDegree = null;
                GetClassicMStab.GetClassicEarthQuakeDegree(handle, ref mStabEarthQuakeDegree);

                // Surfaces missing from the dictionary are skipped. The consolidation value is
                // looked up through SoilProfile.Surfaces at the same index as Geometry.Surfaces,
                // so the two lists must line up. The dictionary value indexes the classic
                // per-layer degree array.
                for (var i = 0; i < stabilityModel.Geometry.Surfaces.Count; i++)
                {
                    int toDllLayer;
                    if (surfaceDictionary.TryGetValue(stabilityModel.Geometry.Surfaces[i], out toDllLayer))
                    {
                        var consolidation = stabilityModel.ConsolidationMatrix.GetConsolidationValue(stabilityModel.Earthquake, stabilityModel.SoilProfile.Surfaces[i]);
                        consolidation.Value = mStabEarthQuakeDegree.quakeDocLayer[toDllLayer];
                    }
                }

                ClassicMStabFunctionDefinitions.MStabTemporaryLoadsDegree mStabTemporaryLoadsDegree = null;
                GetClassicMStab.GetClassicTemporallyLoadsDegree(handle, ref mStabTemporaryLoadsDegree);

                // Same pattern as the earthquake loop above, but keyed on the model's
                // ConsolidationLoad and filled from the temporary load degrees.
                for (var i = 0; i < stabilityModel.Geometry.Surfaces.Count; i++)
                {
                    int toDllLayer;
                    if (surfaceDictionary.TryGetValue(stabilityModel.Geometry.Surfaces[i], out toDllLayer))
                    {
                        var consolidation = stabilityModel.ConsolidationMatrix.GetConsolidationValue(stabilityModel.ConsolidationLoad, stabilityModel.SoilProfile.Surfaces[i]);
                        consolidation.Value = mStabTemporaryLoadsDegree.loadDocLayer[toDllLayer];
                    }
                }
            }
            catch (LoadsException)
            {
            }
        }
    }
}
