/*
 * DGSMStabSerializer.c - a stand-in for the classic stability serializer DGSMStabSerializer.dll,
 * written for this project's tests. It exports the entry points the C# library calls through
 * P/Invoke and keeps, per handle, the records, geometry points and curves and soils that it reads
 * from (and writes to) a plain UTF-8 text file:
 *
 *   # comment; blank lines are skipped, every line is trimmed
 *   [LineLoads]                        a record, named as in GetExternal<Name>
 *   nLineLoads = 1                     path = value, the path in the C# field names
 *   lineLoad[0].itemName = Load 1      a lone string takes the rest of the line
 *   lineLoad[0] = L1 10 1.5 2 0 0      an array or struct path takes a list filling its leaves
 *   [GeometryPoint]                    N = x y z pointType, N = 1, 2, ...
 *   [GeometryCurve]                    N = point point
 *   [Soil Clay, soft]                  one soil: Param = number, StressTableName = text,
 *                                      SoilBondStressTableName = text
 *
 * Numbers use '.' as decimal mark; booleans are integers, stored as 0 or 1. What a file does not
 * set is zero or empty. Every record is described once by a layout table (field name, type,
 * array length, nested layout); offsets follow the sequential, Pack = 8 marshalling of the C#
 * declarations, and reading, writing, copying and comparing are generic code over these tables.
 * Build: cc -shared -fPIC -O2 -fvisibility=hidden -o DGSMStabSerializer.dll DGSMStabSerializer.c
 */
#define _POSIX_C_SOURCE 200809L
#include <limits.h>
#include <locale.h>
#include <stdatomic.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))
#define STAND_IN_VERSION "1.0.0"
#define PATH_LEN 256

/* ---- Layout tables ---------------------------------------------------------------------- */

enum { T_END, T_INT, T_BOOL, T_DBL, T_STR, T_SUB };
static const size_t type_size[] = { 0, 4, 4, 8, sizeof(char *) };
_Static_assert(sizeof(int) == 4 && sizeof(double) == 8, "C# Int32/bool and double sizes");

typedef struct Layout Layout;
typedef struct Field {
    const char *name;   /* NULL: the leading placeholder int, part of the layout only */
    int type;
    int count;          /* 0: a single value, else the length of an inline array */
    Layout *sub;        /* element layout of a T_SUB field */
    size_t off, esize;  /* offset and element size, set by layout_init */
} Field;
struct Layout {
    const char *name;
    Field *f;           /* ends with a T_END entry */
    size_t size, align;
    int has_str;
};

#define FLD(n, t, c, s) { #n, t, c, s, 0, 0 }
#define INT(n)          FLD(n, T_INT, 0, NULL)
#define BOOL(n)         FLD(n, T_BOOL, 0, NULL)
#define DBL(n)          FLD(n, T_DBL, 0, NULL)
#define STR(n)          FLD(n, T_STR, 0, NULL)
#define INTS(n, c)      FLD(n, T_INT, c, NULL)
#define DBLS(n, c)      FLD(n, T_DBL, c, NULL)
#define STRS(n, c)      FLD(n, T_STR, c, NULL)
#define SUB(n, L, c)    FLD(n, T_SUB, c, &L)
#define DUMMY           { NULL, T_INT, 0, NULL, 0, 0 }
#define LAYOUT(L, ...)  static Field L##_f[] = { __VA_ARGS__, { NULL, T_END, 0, NULL, 0, 0 } }; \
                        static Layout L = { #L, L##_f, 0, 0, 0 }
#define RECORD(L, ...)  LAYOUT(L, DUMMY, __VA_ARGS__)

/* Structs embedded in the records. */
LAYOUT(StressPoint, DBL(sigma), DBL(tau), DBL(tauCharacteristic), DBL(tauMean));
LAYOUT(Curves, INT(stressPointCount), STR(itemName), INT(numberOfTests),
       SUB(stressPoint, StressPoint, 100));
LAYOUT(ConsolidationLayer, DBLS(loadDocLayer, 500));
LAYOUT(ForbiddenLine, STR(itemName), DBL(x1), DBL(y1), DBL(x2), DBL(y2));
LAYOUT(GeoTextile, STR(geoTextileName), DBL(xStart), DBL(yStart), DBL(xEnd), DBL(yEnd),
       DBL(tensileStrenght), DBL(reductionZone));
LAYOUT(LineLoad, STR(itemName), DBL(magnitude), DBL(x), DBL(y), DBL(dirAngle), DBL(distriAngle));
LAYOUT(Nail, STR(itemName), BOOL(useDefault), DBL(x), DBL(y), DBL(horizontalSpacing),
       DBL(direction), DBL(length), DBL(diameterNail), DBL(diameterGrout), DBL(yieldForce),
       DBL(plasticMoment), DBL(bendingStiffness), INT(bearingPlate),
       INT(NumberOfLateralStressPoints), DBLS(LateralDistance, 1000), DBLS(LateralSigma, 1000),
       INT(NumberOfShearStressPoints), DBLS(ShearDistance, 1000), DBLS(ShearSigma, 1000));
LAYOUT(PL, INT(pLTop), INT(pLBot));
LAYOUT(Point, DBL(x), DBL(y));
LAYOUT(UniformLoad, STR(itemName), DBL(magnitude), DBL(xStart), DBL(xend), DBL(distriAngle),
       INT(loadType));
LAYOUT(WaterData, STR(name), INT(phreaLine), DBL(level), INT(countPls), SUB(pLs, PL, 500));
LAYOUT(GeoBoundary, BOOL(useProbabilisticDefaultBoundaries), INT(distributionBoundaries),
       DBL(sTDVBoundaries), INT(numberOfCurvesOnBoundary), INTS(curvesIndices, 1000));
LAYOUT(GeoPiezoLine, INT(pLLineNumber), INTS(curveIndices, 15000));
LAYOUT(GeoLayer, INT(layerNumber), STR(materialOfLayer), INT(p1AtTop), INT(p1AtBottom),
       INT(boundaryTopLayer), INT(boundaryBottomLayer));
LAYOUT(GeoWorldCoordinate, DBL(xW1), DBL(yW1), DBL(xW2), DBL(yW2));
LAYOUT(GeometryPoint, DBL(x), DBL(y), DBL(z), INT(pointType));
LAYOUT(GeometryCurve, INTS(pointIndices, 2));

/* Records: classes whose first field is the private placeholder int. */
RECORD(CMStabVersion, INT(mStabVersion), INT(soilVersion), INT(geometryVersion),
       INT(stressCurveVersion), INT(bondStressDiagramsVersion));
RECORD(MStabIdentificationTitles, STR(projectTitle1), STR(projectTitle2), STR(projectTitle3));
RECORD(MStabModel, INT(calcType), INT(defaulStrength), BOOL(probabilistic),
       INT(defaultInputValues), BOOL(geoTextile), BOOL(nails), BOOL(zonePlot),
       BOOL(globalMeasurements));
RECORD(MStabMSeepNet, BOOL(useMSeepnet), STR(mSeepFileName), BOOL(netMakeZero));
RECORD(MStabUnitWeightWater, DBL(gamWater));
RECORD(MStabConsolidationDegree, INT(numberOfLayers), BOOL(capillair),
       SUB(consolidationLayer, ConsolidationLayer, 500));
RECORD(MStabTemporaryLoadsDegree, BOOL(capillairLoad), INT(nrOfLayers), INTS(loadDocLayer, 500));
RECORD(MStabFreeWaterDegree, INT(nrOfLayers), INTS(loadDocLayer, 500));
/* The C# Size = 48 on this class is only a lower bound; the array makes it 2008 bytes. */
RECORD(MStabEarthQuakeDegree, INT(nrOfLayers), INTS(quakeDocLayer, 500));
RECORD(MStabCircles, DBL(gridXleft), DBL(gridXRight), INT(gridNX), DBL(gridYBottom), DBL(gridYTop),
       INT(gridNY), DBL(tanYtop), DBL(tanXBottom), DBL(tanYBottom), DBL(tanXTop), INT(nTan),
       DBL(xFixed), DBL(yFixed), BOOL(bUseFixPoint));
RECORD(MStabSlipSpencer, INT(nCoordinates), SUB(points, Point, 100));
RECORD(MStabSlipInterval, INT(slipInterval));
RECORD(MStabLineLoads, INT(nLineLoads), SUB(lineLoad, LineLoad, 10));
/* MStabDefaultNail (bearingPlate an Int32) has the same native layout. */
RECORD(MStabNailTypeDefaults, DBL(lengthNail), DBL(diameterNail), DBL(diameterGrout),
       DBL(forceNail), DBL(momentNail), DBL(stiffnessNail), BOOL(bearingPlate));
RECORD(MStabNails, INT(nNails), DBL(CriticalAngle), SUB(nail, Nail, 10));
RECORD(MStabUniformLoads, INT(nUniformLoads), SUB(uniformLoad, UniformLoad, 10));
RECORD(MStabTreeOnSlope, DBL(windForce), DBL(xCoordinate), DBL(yCoordinate), DBL(widthOfRootZone),
       DBL(angleOfDistribution));
RECORD(MStabEarthQuake, DBL(horQuakeFact), DBL(verQuakeFact), DBL(freeWaterFact));
/* Also the layout of MStabBondStressDiagrams. */
RECORD(MStabSigmaTauCurves, INT(numberOfEntries), SUB(curves, Curves, 1000));
RECORD(MStabMinimalRequiredCircleDepth, DBL(minimalRequiredDepth));
RECORD(MStabStartValueSafetyFactor, DBL(startValueSafetyFactor));
RECORD(MStabReferenceLevelCU, INT(cuReferenceLevel));
RECORD(MStabLiftSlipData, DBL(leftGridXleft), DBL(leftGridXright), INT(leftGridNX),
       DBL(leftGridYbottom), DBL(leftGridYtop), INT(leftGridNY), DBL(rightGridXleft),
       DBL(rightGridXright), INT(rightGridNX), DBL(rightGridYbottom), DBL(rightGridYtop),
       INT(rightGridNY), DBL(bottomTangentLine), DBL(topTangentLine), INT(numberTangentLines),
       BOOL(isAutomaticTangentUplift));
RECORD(MStabExternalWaterLevels, BOOL(waterDataUsed), DBL(mHW), DBL(decimate), INT(exceeding),
       INT(numberOfItems), SUB(waterProperties, WaterData, 8));
RECORD(MStabModelFactor, DBL(limitValue), DBL(standardDeviation), DBL(referenceLength),
       DBL(sectionLength), BOOL(isEndSectionUsed), DBL(latStressRatioLength),
       DBL(varEdgeContribution));
RECORD(MStabCalculationOptions, BOOL(moveCalcGridOn), INT(probCalculationType),
       INT(searchAlgorithm));
RECORD(MStabGeneticAlgorithmOptions, INT(populationCount), INT(eliteCount), INT(generationCount),
       DBL(crossOverScatterFraction), DBL(crossOverSinglePointFraction),
       DBL(crossOverDoublePointFraction), DBL(mutationJumpFraction), DBL(mutationCreepFraction),
       DBL(mutationInverseFraction), DBL(mutationRate), DBL(mutationCreepReduction));
RECORD(MStabProbabilisticDefaults, DBL(cohesionVariationTotal), DBL(cohesionDesignPartial),
       DBL(cohesionDesignStdDev), INT(cohesionDistribution), DBL(phiVariationTotal),
       DBL(phiDesignPartial), DBL(phiDesignStdDev), INT(phiDistribution),
       DBL(stressTableVariationTotal), DBL(stressTableDesignPartial), DBL(stressTableDesignStdDev),
       INT(stressTableDistribution), DBL(ratioCuPcVariationTotal), DBL(ratioCuPcDesignPartial),
       DBL(ratioCuPcDesignStdDev), INT(ratioCuPcDistribution), DBL(cuVariationTotal),
       DBL(cuDesignPartial), DBL(cuDesignStdDev), INT(cuDistribution), DBL(popVariationTotal),
       DBL(popDesignPartial), DBL(popDesignStdDev), INT(popDistribution),
       DBL(compressionRatioVariationTotal), DBL(compressionRatioDesignPartial),
       DBL(compressionRatioDesignStdDev), INT(compressionRatioDistribution),
       DBL(consolidationCoefTotalStdDev), DBL(consolidationCoefDesignPartial),
       DBL(consolidationCoefDesignStdDev), INT(consolidationCoefDistribution),
       DBL(hydraulicPressureTotalStdDev), DBL(hydraulicPressureDesignPartial),
       DBL(hydraulicPressureDesignStdDev), INT(hydraulicPressureDistribution),
       DBL(limitValueBishopMean), DBL(limitValueBishopStdDev), INT(limitValueBishopDistribution),
       DBL(limitValueVanMean), DBL(limitValueVanStdDev), INT(limitValueVanDistribution));
RECORD(MStabNewZonePlotData, DBL(dikeTableHeight), DBL(xStart), DBL(xMHWInfluence),
       DBL(yMHWInfluence), DBL(safetyZone1a), DBL(safetyZone1b), DBL(safetyZone2a),
       DBL(safetyZone2b), DBL(xRoadLeft), DBL(xRoadRight), DBL(safetyZone3a), DBL(safetyZone3b),
       INT(stabilitySide), DBL(remoldingFactor), DBL(schematizationFactor),
       BOOL(standardOvertopping));
RECORD(MStabHorizontalBalance, DBL(xLeft), DBL(xRight), DBL(yTop), DBL(yBottom), INT(nYInterval));
RECORD(MStabRequestedCircleSlices, INT(StriveCircle));
RECORD(MStabRequestedLiftSlices, INT(striveLift));
RECORD(MStabRequestedSpencerSlices, INT(striveSpencer));
RECORD(MStabSoilResistance, INT(soilResistanceDowelAction), INT(soilResistancePullOut));
RECORD(MStabModelSpecial, BOOL(isAlternativeStrength));
RECORD(MStabGeoTextiles, INT(numberOfItems), SUB(geoTextiles, GeoTextile, 10));
RECORD(MStabForbiddenLines, INT(numberLines), SUB(lines, ForbiddenLine, 10));
RECORD(SoilGroups, INT(numberOfItems), STRS(name, 100));
RECORD(GeometryBoundaries, INT(numberOfBoundaries), SUB(boundaries, GeoBoundary, 500));
RECORD(GeometryPiezoLines, INT(numberOfLines), SUB(piezoLine, GeoPiezoLine, 90));
RECORD(GeometryLayers, INT(numberOfLayers), SUB(layers, GeoLayer, 500));
RECORD(GeometryParam, INT(phreaticLine), SUB(worldCoordinates, GeoWorldCoordinate, 0));

/* Records the calls exchange without storing them as such. */
RECORD(SoilNameList, INT(numberOfItems), STRS(soilName, 100));
RECORD(SoilParamList, INT(numberOfItems), STRS(soilParams, 1024));
RECORD(SoilParamListString, STR(StressTableName), STR(SoilBondStressTableName));
RECORD(Version, STR(codePage), STR(languageID), STR(companyName), STR(fileDescription),
       STR(fileVersion), STR(internalName), STR(legalCopyright), STR(legalTradeMarks),
       STR(originalFilename), STR(productName), STR(productVersion), STR(comments));

/* The stored records: file section name (= entry point suffix), layout, exported calls. */
#define RECORDS(X) \
    X(Version, CMStabVersion, GS) X(IdentificationTitles, MStabIdentificationTitles, GS) \
    X(Model, MStabModel, GS) X(MSeepNet, MStabMSeepNet, GS) \
    X(UnitWeightWater, MStabUnitWeightWater, GS) \
    X(ConsolidationDegree, MStabConsolidationDegree, GS) \
    X(TemporaryLoadsDegree, MStabTemporaryLoadsDegree, GS) \
    X(FreeWaterDegree, MStabFreeWaterDegree, GS) X(EarthQuakeDegree, MStabEarthQuakeDegree, GS) \
    X(Circles, MStabCircles, GS) X(SlipSpencer1, MStabSlipSpencer, GS) \
    X(SlipSpencer2, MStabSlipSpencer, GS) X(SlipInterval, MStabSlipInterval, GS) \
    X(LineLoads, MStabLineLoads, GS) X(NailTypeDefaults, MStabNailTypeDefaults, GS) \
    X(Nails, MStabNails, GS) X(UniformLoads, MStabUniformLoads, GS) \
    X(TreeOnSlope, MStabTreeOnSlope, GS) X(EarthQuake, MStabEarthQuake, GS) \
    X(SigmaTauCurves, MStabSigmaTauCurves, GS) X(BondStressDiagrams, MStabSigmaTauCurves, GS) \
    X(MinimalRequiredCircleDepth, MStabMinimalRequiredCircleDepth, GS) \
    X(StartValueSafetyFactor, MStabStartValueSafetyFactor, GS) \
    X(ReferenceLevelCu, MStabReferenceLevelCU, GS) X(LiftSlipData, MStabLiftSlipData, GS) \
    X(WaterLevels, MStabExternalWaterLevels, GS) X(ModelFactor, MStabModelFactor, GS) \
    X(CalculationOptions, MStabCalculationOptions, GS) \
    X(GeneticAlgorithmOptions, MStabGeneticAlgorithmOptions, G) \
    X(ProbabilisticDefaults, MStabProbabilisticDefaults, GS) \
    X(NewZonePlotData, MStabNewZonePlotData, GS) \
    X(HorizontalBalance, MStabHorizontalBalance, GS) \
    X(RequestedCircleSlices, MStabRequestedCircleSlices, GS) \
    X(RequestedLiftSlices, MStabRequestedLiftSlices, GS) \
    X(RequestedSpencerSlices, MStabRequestedSpencerSlices, GS) \
    X(SoilResistance, MStabSoilResistance, GS) X(ModelSpecial, MStabModelSpecial, GS) \
    X(GeoTextiles, MStabGeoTextiles, GS) X(ForbiddenLines, MStabForbiddenLines, GS) \
    X(SoilGroups, SoilGroups, GS) X(GeometryBoundaries, GeometryBoundaries, G) \
    X(GeometryPiezoLines, GeometryPiezoLines, G) X(GeometryLayers, GeometryLayers, G) \
    X(GeometryConstants, GeometryParam, G)

#define REC_ENUM(n, L, k) R_##n,
#define REC_ENTRY(n, L, k) { #n, &L },
enum { RECORDS(REC_ENUM) NREC };
static const struct { const char *name; Layout *L; } recs[NREC] = { RECORDS(REC_ENTRY) };

/* Geometry tables: numbered elements of a struct layout. */
enum { G_POINT, G_CURVE, NGEO };
static const char *const geo_name[NGEO] = { "GeometryPoint", "GeometryCurve" };
static Layout *const geo_layout[NGEO] = { &GeometryPoint, &GeometryCurve };
static const char *const table_key[2] = { "StressTableName", "SoilBondStressTableName" };

static int count(const Field *f) { return f->count ? f->count : 1; }

/* Sequential layout: each field at the next multiple of its alignment (at most 8). */
static void layout_init(Layout *L)
{
    size_t off = 0;
    if (L->size) return;
    L->align = 1;
    for (Field *f = L->f; f->type != T_END; f++) {
        size_t a = f->type == T_SUB ? (layout_init(f->sub), f->sub->align) : type_size[f->type];
        a = a > 8 ? 8 : a;
        f->esize = f->type == T_SUB ? f->sub->size : type_size[f->type];
        f->off = (off + a - 1) / a * a;
        off = f->off + f->esize * count(f);
        L->align = a > L->align ? a : L->align;
        L->has_str |= f->type == T_STR || (f->type == T_SUB && f->sub->has_str);
    }
    L->size = (off + L->align - 1) / L->align * L->align;
}

/* ---- Small helpers ---------------------------------------------------------------------- */

static void *xalloc(void *p, size_t n)
{
    if (!(p = realloc(p, n ? n : 1))) abort();
    return p;
}

static void *xzalloc(size_t n) { return memset(xalloc(NULL, n), 0, n); }
static char *xstrdup(const char *s) { return strcpy(xalloc(NULL, strlen(s) + 1), s); }

/* Room for need elements of esize bytes in the array p of capacity *cap. */
static void *grow(void *p, int *cap, int need, size_t esize)
{
    if (need <= *cap) return p;
    *cap = *cap * 2 > need ? *cap * 2 : need + 7;
    return xalloc(p, (size_t)*cap * esize);
}

/* Copy n bytes from src, or zero them when src is NULL. */
static void copy_bytes(char *dst, const char *src, size_t n)
{
    if (src) memcpy(dst, src, n);
    else memset(dst, 0, n);
}

/* Replace the string in *dst: empty becomes "" for a caller (out) and NULL in storage. */
static void set_str(char **dst, const char *s, int out)
{
    free(*dst);
    *dst = s && *s ? xstrdup(s) : out ? xstrdup("") : NULL;
}

/* The string whose pointer is stored at p; "" for a NULL p or pointer. */
static const char *str_of(const char *p)
{
    const char *s = NULL;
    if (p) memcpy(&s, p, sizeof s);
    return s ? s : "";
}

static char **slot(const void *rec, const Field *f, int i)
{
    return (char **)((char *)rec + f->off + (size_t)i * f->esize);
}

/* A caller's record passed by reference: allocate it when the caller passed none. */
static char *out_rec(void **pp, const Layout *L)
{
    if (!*pp) *pp = xzalloc(L->size);
    return *pp;
}

static int is_space(char c) { return c == ' ' || (c >= '\t' && c <= '\r'); }

static char *trim(char *s)
{
    char *e = s + strlen(s);
    while (is_space(*s)) s++;
    while (e > s && is_space(e[-1])) e--;
    *e = '\0';
    return s;
}

static int is_ident(const char *s)
{
    for (const char *p = s; *p; p++)
        if (!(*p == '_' || (*p >= 'a' && *p <= 'z') || (*p >= 'A' && *p <= 'Z')
              || (p > s && *p >= '0' && *p <= '9')))
            return 0;
    return *s != '\0';
}

/* The next space-separated token of *cur (NUL-terminated in place), or NULL. */
static char *next_token(char **cur)
{
    char *t = *cur, *e;
    while (is_space(*t)) t++;
    if (!*t) return NULL;
    for (e = t; *e && !is_space(*e); e++) continue;
    *cur = *e ? e + 1 : e;
    *e = '\0';
    return t;
}

/* Parse one token into a leaf of the given type; 0 on success. */
static int parse_leaf(int type, char *p, const char *tok)
{
    char *end;
    if (type == T_STR) {
        set_str((char **)p, tok, 0);
        return 0;
    }
    if (type == T_DBL) {
        double v = strtod(tok, &end);
        memcpy(p, &v, sizeof v);
    } else {
        long v = strtol(tok, &end, 10);
        if (v < INT_MIN || v > INT_MAX) return -1;
        int i = type == T_BOOL ? v != 0 : (int)v;
        memcpy(p, &i, sizeof i);
    }
    return end == tok || *end != '\0';
}

static void put_leaf(FILE *fp, int type, const char *p)
{
    double d;
    int i;
    if (type == T_STR) {
        fputs(str_of(p), fp);
    } else if (type == T_DBL) {
        memcpy(&d, p, sizeof d);
        fprintf(fp, "%.17g", d);
    } else {
        memcpy(&i, p, sizeof i);
        fprintf(fp, "%d", i);
    }
}

/* n bytes at a and b are equal; a NULL side stands for zeros. */
static int bytes_equal(const char *a, const char *b, size_t n)
{
    if (a && b) return memcmp(a, b, n) == 0;
    for (a = a ? a : b; a && n--; a++)
        if (*a) return 0;
    return 1;
}

static int leaf_equal(int type, const char *a, const char *b)
{
    return type == T_STR ? !strcmp(str_of(a), str_of(b)) : bytes_equal(a, b, type_size[type]);
}

/* ---- Generic record operations ---------------------------------------------------------- */

/* Copy record L from src (NULL: all zero) into dst, replacing the strings in dst by copies. */
static void rec_copy(const Layout *L, char *dst, const char *src, int out)
{
    if (!L->has_str) {
        copy_bytes(dst, src, L->size);
        return;
    }
    for (const Field *f = L->f; f->type != T_END; f++)
        for (int i = 0; i < count(f); i++) {
            size_t at = f->off + (size_t)i * f->esize;
            if (f->type == T_SUB)
                rec_copy(f->sub, dst + at, src ? src + at : NULL, out);
            else if (f->type == T_STR)
                set_str((char **)(dst + at), src ? str_of(src + at) : NULL, out);
            else
                copy_bytes(dst + at, src ? src + at : NULL, f->esize);
        }
}

/* Leaf-by-leaf equality of two records (NULL: all zero); the placeholder is not compared. */
static int rec_equal(const Layout *L, const char *a, const char *b)
{
    for (const Field *f = L->f; f->type != T_END; f++) {
        if (!f->name) continue;
        if (f->type != T_SUB && f->type != T_STR) {   /* numbers: the whole run at once */
            if (!bytes_equal(a ? a + f->off : NULL, b ? b + f->off : NULL, f->esize * count(f)))
                return 0;
            continue;
        }
        for (int i = 0; i < count(f); i++) {
            size_t at = f->off + (size_t)i * f->esize;
            const char *pa = a ? a + at : NULL, *pb = b ? b + at : NULL;
            if (f->type == T_SUB ? !rec_equal(f->sub, pa, pb) : !leaf_equal(T_STR, pa, pb))
                return 0;
        }
    }
    return 1;
}

/* Write "path = value" for every non-zero leaf of record L at p; path holds the prefix. */
static void rec_write(FILE *fp, const Layout *L, const char *p, char *path, int len)
{
    for (const Field *f = L->f; f->type != T_END; f++)
        for (int i = 0; f->name && i < count(f); i++) {
            const char *q = p + f->off + (size_t)i * f->esize;
            int n = len + (f->count ? snprintf(path + len, PATH_LEN - len, "%s[%d]", f->name, i)
                                    : snprintf(path + len, PATH_LEN - len, "%s", f->name));
            if (n >= PATH_LEN - 1) {
                continue;
            } else if (f->type == T_SUB) {
                path[n] = '.';
                if (!rec_equal(f->sub, q, NULL)) rec_write(fp, f->sub, q, path, n + 1);
            } else if (!leaf_equal(f->type, q, NULL)) {
                fprintf(fp, "%.*s = ", n, path);
                put_leaf(fp, f->type, q);
                fputc('\n', fp);
            }
        }
}

/* Write all leaves of record L at p as a list (for points and curves, which hold no strings). */
static void rec_write_list(FILE *fp, const Layout *L, const char *p)
{
    for (const Field *f = L->f; f->type != T_END; f++)
        for (int i = 0; f->name && i < count(f); i++) {
            const char *q = p + f->off + (size_t)i * f->esize;
            if (f->type == T_SUB) {
                rec_write_list(fp, f->sub, q);
            } else {
                fputc(' ', fp);
                put_leaf(fp, f->type, q);
            }
        }
}

/* Find the field a path such as "lineLoad[0].magnitude" names inside record L at base: sets
   *fo, the address *p of its first element and the element count *n (1 once indexed). */
static int resolve(const Layout *L, char *base, const char *path, const Field **fo, char **p,
                   int *n)
{
    for (;;) {
        size_t len = strcspn(path, "[.");
        const Field *f = L->f;
        while (f->type != T_END
               && !(f->name && strlen(f->name) == len && !strncmp(f->name, path, len)))
            f++;
        if (f->type == T_END) return -1;
        *fo = f;
        *p = base + f->off;
        *n = count(f);
        path += len;
        if (*path == '[') {
            char *end;
            long i = strtol(path + 1, &end, 10);
            if (!f->count || path[1] < '0' || path[1] > '9' || *end != ']' || i >= f->count)
                return -1;
            *p += (size_t)i * f->esize;
            *n = 1;
            path = end + 1;
        }
        if (!*path) return 0;
        if (*path != '.' || f->type != T_SUB || *n != 1) return -1;
        L = f->sub;
        base = *p;
        path++;
    }
}

/* Fill n elements of field f at p from the tokens at *cur, leaves in order. Returns 1 when the
   tokens ran out, 0 when every leaf got a value and -1 for a token that does not parse. */
static int fill(const Field *f, char *p, int n, char **cur)
{
    for (int i = 0; i < n; i++, p += f->esize) {
        int r = 0;
        if (f->type == T_SUB) {
            for (const Field *g = f->sub->f; !r && g->type != T_END; g++)
                r = g->name ? fill(g, p + g->off, count(g), cur) : 0;
        } else {
            char *t = next_token(cur);
            r = !t ? 1 : parse_leaf(f->type, p, t) ? -1 : 0;
        }
        if (r) return r;
    }
    return 0;
}

/* Store a value: a lone string takes the whole text, anything else a list of tokens. */
static int assign(const Field *f, char *p, int n, char *val)
{
    if (f->type == T_STR && n == 1) {
        set_str((char **)p, val, 0);
        return 0;
    }
    return !*val || fill(f, p, n, &val) < 0 || next_token(&val) ? -1 : 0;
}

/* ---- Data held by a handle -------------------------------------------------------------- */

typedef struct Param { char *name; double v; } Param;
typedef struct Soil { char *name, *table[2]; Param *par; int npar, cappar; } Soil;
typedef struct Vec { char *p; int n, cap; } Vec;
typedef struct Data {
    char *rec[NREC];    /* record blobs, allocated when set; NULL reads as all zero */
    Vec geo[NGEO];
    Soil *soil;
    int nsoil, capsoil;
} Data;

static void soil_free(Soil *s)
{
    for (int i = 0; i < s->npar; i++) free(s->par[i].name);
    free(s->par);
    free(s->name);
    free(s->table[0]);
    free(s->table[1]);
}

static void data_free(Data *d)
{
    for (int k = 0; k < NREC; k++)
        if (d->rec[k]) {
            rec_copy(recs[k].L, d->rec[k], NULL, 0);
            free(d->rec[k]);
        }
    for (int g = 0; g < NGEO; g++) free(d->geo[g].p);
    for (int i = 0; i < d->nsoil; i++) soil_free(&d->soil[i]);
    free(d->soil);
    free(d);
}

static int soil_find(const Data *d, const char *name)
{
    for (int i = 0; i < d->nsoil; i++)
        if (d->soil[i].name && !strcmp(d->soil[i].name, name)) return i;
    return -1;
}

static int param_find(const Soil *s, const char *name)
{
    for (int i = 0; i < s->npar; i++)
        if (!strcmp(s->par[i].name, name)) return i;
    return -1;
}

static void param_set(Soil *s, const char *name, double v)
{
    int i = param_find(s, name);
    if (i < 0) {
        s->par = grow(s->par, &s->cappar, s->npar + 1, sizeof *s->par);
        s->par[i = s->npar++].name = xstrdup(name);
    }
    s->par[i].v = v;
}

/* A name that may be stored as a numeric soil parameter (and written back to a file). */
static int param_name_ok(const char *name)
{
    return name && is_ident(name) && strcmp(name, table_key[0]) && strcmp(name, table_key[1]);
}

static int data_equal(const Data *a, const Data *b)
{
    for (int k = 0; k < NREC; k++)
        if (!rec_equal(recs[k].L, a->rec[k], b->rec[k])) return 0;
    for (int g = 0; g < NGEO; g++) {
        size_t size = geo_layout[g]->size;
        if (a->geo[g].n != b->geo[g].n) return 0;
        for (int i = 0; i < a->geo[g].n; i++)
            if (!rec_equal(geo_layout[g], a->geo[g].p + i * size, b->geo[g].p + i * size)) return 0;
    }
    if (a->nsoil != b->nsoil) return 0;
    for (int i = 0; i < a->nsoil; i++) {
        const Soil *s = &a->soil[i], *t = &b->soil[i];
        if (strcmp(s->name, t->name) || s->npar != t->npar) return 0;
        for (int j = 0; j < 2; j++)
            if (strcmp(s->table[j] ? s->table[j] : "", t->table[j] ? t->table[j] : "")) return 0;
        for (int j = 0; j < s->npar; j++)
            if (strcmp(s->par[j].name, t->par[j].name)
                || !bytes_equal((const char *)&s->par[j].v, (const char *)&t->par[j].v, 8))
                return 0;
    }
    return 1;
}

/* ---- The text file ---------------------------------------------------------------------- */

enum { SEC_NONE, SEC_REC, SEC_GEO, SEC_SOIL };
typedef struct Sect { int kind, idx; } Sect;

static locale_t c_locale;   /* numbers are read and written in the "C" locale */

static int load_header(Data *d, char *s, Sect *sec)
{
    size_t n = strlen(s);
    if (s[n - 1] != ']') return -1;
    s[n - 1] = '\0';
    s = trim(s + 1);
    *sec = (Sect){ SEC_NONE, 0 };
    if (!strncmp(s, "Soil", 4) && is_space(s[4])) {
        char *name = trim(s + 5);
        if (!*name || soil_find(d, name) >= 0) return -1;
        d->soil = grow(d->soil, &d->capsoil, d->nsoil + 1, sizeof *d->soil);
        d->soil[d->nsoil] = (Soil){ .name = xstrdup(name) };
        *sec = (Sect){ SEC_SOIL, d->nsoil++ };
        return 0;
    }
    for (int k = 0; k < NREC; k++)
        if (!strcmp(s, recs[k].name)) *sec = (Sect){ SEC_REC, k };
    for (int g = 0; g < NGEO; g++)
        if (!strcmp(s, geo_name[g])) *sec = (Sect){ SEC_GEO, g };
    return sec->kind == SEC_NONE ? -1 : 0;
}

static int load_item(Data *d, const Sect *sec, const char *key, char *val)
{
    if (sec->kind == SEC_REC) {
        const Layout *L = recs[sec->idx].L;
        const Field *f;
        char *p;
        int n;
        if (!d->rec[sec->idx]) d->rec[sec->idx] = xzalloc(L->size);
        return resolve(L, d->rec[sec->idx], key, &f, &p, &n) ? -1 : assign(f, p, n, val);
    }
    if (sec->kind == SEC_GEO) {   /* N = the leaves of element N, numbered from 1 */
        Vec *v = &d->geo[sec->idx];
        Field whole = { "", T_SUB, 0, geo_layout[sec->idx], 0, geo_layout[sec->idx]->size };
        int no;
        if (parse_leaf(T_INT, (char *)&no, key) || no != v->n + 1) return -1;
        v->p = grow(v->p, &v->cap, no, whole.esize);
        char *e = memset(v->p + (size_t)v->n++ * whole.esize, 0, whole.esize);
        return assign(&whole, e, 1, val);
    }
    if (sec->kind == SEC_SOIL) {
        Soil *s = &d->soil[sec->idx];
        double v;
        for (int t = 0; t < 2; t++)
            if (!strcmp(key, table_key[t])) {
                set_str(&s->table[t], val, 0);
                return 0;
            }
        if (!param_name_ok(key) || parse_leaf(T_DBL, (char *)&v, val)) return -1;
        param_set(s, key, v);
        return 0;
    }
    return -1;
}

/* Read a file into a new data set; NULL when it is missing or not valid. */
static Data *data_load(const char *path)
{
    FILE *fp = fopen(path, "r");
    Sect sec = { SEC_NONE, 0 };
    char *line = NULL, *s, *eq;
    size_t cap = 0;
    int ok = 1, first = 1;
    if (!fp) return NULL;
    Data *d = xzalloc(sizeof *d);
    locale_t old = uselocale(c_locale);
    while (ok && getline(&line, &cap, fp) != -1) {
        s = trim(line + (first && !strncmp(line, "\xEF\xBB\xBF", 3) ? 3 : 0));
        first = 0;
        if (!*s || *s == '#') continue;
        if (*s == '[') {
            ok = !load_header(d, s, &sec);
        } else if ((eq = strchr(s, '=')) != NULL) {
            *eq = '\0';
            ok = !load_item(d, &sec, trim(s), trim(eq + 1));
        } else {
            ok = 0;
        }
    }
    ok = ok && !ferror(fp);
    uselocale(old);
    free(line);
    fclose(fp);
    if (ok) return d;
    data_free(d);
    return NULL;
}

static int data_write(const Data *d, const char *path)
{
    FILE *fp = fopen(path, "w");
    char buf[PATH_LEN];
    if (!fp) return -1;
    locale_t old = uselocale(c_locale);
    fputs("# Stability input, text form of the DGSMStabSerializer test stand-in\n", fp);
    for (int k = 0; k < NREC; k++)
        if (!rec_equal(recs[k].L, d->rec[k], NULL)) {
            fprintf(fp, "\n[%s]\n", recs[k].name);
            rec_write(fp, recs[k].L, d->rec[k], buf, 0);
        }
    for (int g = 0; g < NGEO; g++) {
        if (d->geo[g].n) fprintf(fp, "\n[%s]\n", geo_name[g]);
        for (int i = 0; i < d->geo[g].n; i++) {
            fprintf(fp, "%d =", i + 1);
            rec_write_list(fp, geo_layout[g], d->geo[g].p + (size_t)i * geo_layout[g]->size);
            fputc('\n', fp);
        }
    }
    for (int i = 0; i < d->nsoil; i++) {
        const Soil *s = &d->soil[i];
        fprintf(fp, "\n[Soil %s]\n", s->name);
        for (int j = 0; j < s->npar; j++) fprintf(fp, "%s = %.17g\n", s->par[j].name, s->par[j].v);
        for (int t = 0; t < 2; t++)
            if (s->table[t]) fprintf(fp, "%s = %s\n", table_key[t], s->table[t]);
    }
    uselocale(old);
    int err = ferror(fp);
    return fclose(fp) || err ? -1 : 0;
}

/* ---- Handles ---------------------------------------------------------------------------- */

typedef struct Slot { int id; Data *d; } Slot;
static Slot *slots;
static int nslots, capslots, last_id;
static atomic_flag slots_lock = ATOMIC_FLAG_INIT;   /* guards the three lines above */

static void lock(void)
{
    while (atomic_flag_test_and_set_explicit(&slots_lock, memory_order_acquire)) continue;
}

static void unlock(void) { atomic_flag_clear_explicit(&slots_lock, memory_order_release); }

static Data *handle_data(int h)
{
    Data *d = NULL;
    lock();
    for (int i = 0; i < nslots && !d; i++)
        if (slots[i].id == h) d = slots[i].d;
    unlock();
    return d;
}

__attribute__((constructor)) static void stand_in_init(void)
{
    Layout *extra[] = { &GeometryPoint, &GeometryCurve, &SoilNameList, &SoilParamList,
                        &SoilParamListString, &Version };
    for (int k = 0; k < NREC; k++) layout_init(recs[k].L);
    for (size_t i = 0; i < sizeof extra / sizeof *extra; i++) layout_init(extra[i]);
    c_locale = newlocale(LC_ALL_MASK, "C", (locale_t)0);
}

/* ---- Exported entry points -------------------------------------------------------------- */

EXPORT void Load(void)
{
    /* Nothing to prepare: the layouts and the locale are set up when the library is loaded. */
}

EXPORT void DllGetVersion(void **pp)
{
    static const char *const text[] = {
        "", "", "", "Test stand-in for DGSMStabSerializer.dll (text input files)",
        STAND_IN_VERSION, "DGSMStabSerializer", "", "", "DGSMStabSerializer.dll",
        "DGSMStabSerializer stand-in", STAND_IN_VERSION, ""
    };
    if (!pp) return;
    char *r = out_rec(pp, &Version);
    for (int i = 0; i < 12; i++) set_str(slot(r, &Version_f[i + 1], 0), text[i], 1);
}

EXPORT void Description(char **desc)
{
    if (!desc) return;
    free(*desc);
    *desc = xstrdup("DGSMStabSerializer stand-in " STAND_IN_VERSION
                    ": reads and writes stability input in a text form, for tests");
}

EXPORT int CreateHandle(void)
{
    Data *d = xzalloc(sizeof *d);
    lock();
    slots = grow(slots, &capslots, nslots + 1, sizeof *slots);
    int id = last_id = last_id % INT_MAX + 1;
    slots[nslots++] = (Slot){ id, d };
    unlock();
    return id;
}

EXPORT int DestroyHandle(int h)
{
    Data *d = NULL;
    lock();
    for (int i = 0; i < nslots && !d; i++)
        if (slots[i].id == h) {
            d = slots[i].d;
            slots[i] = slots[--nslots];
        }
    unlock();
    if (d) data_free(d);
    return 0;
}

EXPORT int GetActiveHandleCount(void)
{
    lock();
    int n = nslots;
    unlock();
    return n;
}

/* A successful load replaces the handle's data; a failed one leaves it as it was. */
EXPORT int LoadMStabFile(int h, const char *path)
{
    Data *d = handle_data(h), *n, t;
    if (!d || !path || !(n = data_load(path))) return 0;
    t = *d;
    *d = *n;
    *n = t;
    data_free(n);
    return 1;
}

EXPORT int WriteMStabFile(int h, const char *path)
{
    Data *d = handle_data(h);
    return d && path && !data_write(d, path);
}

EXPORT int CompairWithOtherInputFile(int h, const char *path)
{
    Data *d = handle_data(h), *n;
    if (!d || !path || !(n = data_load(path))) return 0;
    int same = data_equal(d, n);
    data_free(n);
    return same;
}

static int rec_get(int h, int k, void **pp)
{
    Data *d = handle_data(h);
    if (!d || !pp) return 0;
    rec_copy(recs[k].L, out_rec(pp, recs[k].L), d->rec[k], 1);
    return 1;
}

static int rec_set(int h, int k, const void *rec)
{
    Data *d = handle_data(h);
    if (!d || !rec) return 0;
    if (!d->rec[k]) d->rec[k] = xzalloc(recs[k].L->size);
    rec_copy(recs[k].L, d->rec[k], rec, 0);
    return 1;
}

#define EXPORT_G(n) \
    EXPORT int GetExternal##n(int h, void **pp) { return rec_get(h, R_##n, pp); }
#define EXPORT_GS(n) EXPORT_G(n) \
    EXPORT int SetExternal##n(int h, const void *rec) { return rec_set(h, R_##n, rec); }
#define EXPORT_REC(n, L, k) EXPORT_##k(n)
RECORDS(EXPORT_REC)

static int geo_get(int h, int g, int i, void *out)
{
    Data *d = handle_data(h);
    if (!d || !out || i < 1 || i > d->geo[g].n) return 0;
    rec_copy(geo_layout[g], out, d->geo[g].p + (size_t)(i - 1) * geo_layout[g]->size, 1);
    return 1;
}

EXPORT int GetExternalGeometryPoint(int h, int i, void *pt) { return geo_get(h, G_POINT, i, pt); }
EXPORT int GetExternalGeometryCurve(int h, int i, void *c) { return geo_get(h, G_CURVE, i, c); }

EXPORT int GetExternalSoilNameList(int h, void **pp)
{
    Data *d = handle_data(h);
    const Field *names = &SoilNameList_f[2];
    if (!d || !pp) return 0;
    char *r = out_rec(pp, &SoilNameList);
    int n = d->nsoil < names->count ? d->nsoil : names->count;
    memcpy(r + SoilNameList_f[1].off, &n, sizeof n);
    for (int i = 0; i < n; i++) set_str(slot(r, names, i), d->soil[i].name, 1);
    return 1;
}

/* The soils become exactly the given names in order (empty and repeated names skipped):
   soils that stay keep their data, new names start empty, the others are dropped. */
EXPORT int SetExternalSoilNameList(int h, const void *rec)
{
    Data *d = handle_data(h);
    const Field *names = &SoilNameList_f[2];
    int n, nn = 0;
    if (!d || !rec) return 0;
    memcpy(&n, (const char *)rec + SoilNameList_f[1].off, sizeof n);
    n = n < 0 ? 0 : n > names->count ? names->count : n;
    Soil *ns = xzalloc(((size_t)n + 1) * sizeof *ns);
    for (int i = 0; i < n; i++) {
        const char *name = *slot(rec, names, i);
        int j = 0, old;
        while (name && j < nn && strcmp(ns[j].name, name)) j++;
        if (!name || !*name || j < nn) continue;
        if ((old = soil_find(d, name)) >= 0) {
            ns[nn] = d->soil[old];
            d->soil[old] = (Soil){ 0 };
        } else {
            ns[nn].name = xstrdup(name);
        }
        nn++;
    }
    for (int i = 0; i < d->nsoil; i++) soil_free(&d->soil[i]);
    free(d->soil);
    d->soil = ns;
    d->nsoil = nn;
    d->capsoil = n + 1;
    return 1;
}

/* Every parameter name any soil has, in first-seen order. */
EXPORT int GetExternalSoilParamList(int h, void **pp)
{
    Data *d = handle_data(h);
    const Field *names = &SoilParamList_f[2];
    int n = 0;
    if (!d || !pp) return 0;
    char *r = out_rec(pp, &SoilParamList);
    for (int i = 0; i < d->nsoil; i++)
        for (int j = 0; j < d->soil[i].npar; j++) {
            const char *name = d->soil[i].par[j].name;
            int k = 0;
            while (k < n && strcmp(*slot(r, names, k), name)) k++;
            if (k == n && n < names->count) set_str(slot(r, names, n++), name, 1);
        }
    memcpy(r + SoilParamList_f[1].off, &n, sizeof n);
    return 1;
}

static Soil *find_soil(int h, const char *name)
{
    Data *d = handle_data(h);
    int i = d && name ? soil_find(d, name) : -1;
    return i < 0 ? NULL : &d->soil[i];
}

EXPORT int GetExternalSoilItemByName(int h, const char *soil, const char *param, double *v)
{
    Soil *s = find_soil(h, soil);
    if (!s || !param || !v) return 0;
    int i = param_find(s, param);
    *v = i < 0 ? 0.0 : s->par[i].v;
    return 1;
}

EXPORT int SetExternalSoilItemByName(int h, const char *soil, const char *param, double v)
{
    Soil *s = find_soil(h, soil);
    if (!s || !param_name_ok(param)) return 0;
    param_set(s, param, v);
    return 1;
}

EXPORT int GetExternalSoilItemString(int h, const char *soil, void **pp)
{
    Soil *s = find_soil(h, soil);
    if (!s || !pp) return 0;
    char *r = out_rec(pp, &SoilParamListString);
    for (int t = 0; t < 2; t++)
        set_str(slot(r, &SoilParamListString_f[t + 1], 0), s->table[t], 1);
    return 1;
}

EXPORT int SetExternalSoilItemString(int h, const char *soil, const void *rec)
{
    Soil *s = find_soil(h, soil);
    if (!s || !rec) return 0;
    for (int t = 0; t < 2; t++)
        set_str(&s->table[t], *slot(rec, &SoilParamListString_f[t + 1], 0), 0);
    return 1;
}
