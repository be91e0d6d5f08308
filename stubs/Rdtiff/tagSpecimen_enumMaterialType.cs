// Stand-in for the legacy RDTIFF file library (device side), which can't be had: an enumeration of its native header,
// with only the values 003 names. Their numbers in the native header are unknown: here they follow one another from 0.
namespace Rdtiff
{
    /// <summary>
    /// The legacy specimen materials.
    /// </summary>
    public enum tagSpecimen_enumMaterialType
    {
        eMaterialAluminiumOxide,
        eMaterialAluminium,
        eMaterialBeryllium,
        eMaterialBrass,
        eMaterialCadmium,
        eMaterialCopper,
        eMaterialCrownGlass,
        eMaterialGlycerin,
        eMaterialGold,
        eMaterialIce,
        eMaterialInconel,
        eMaterialIron,
        eMaterialCastIron,
        eMaterialLead,
        eMaterialMagnesium,
        eMaterialMercury,
        eMaterialMolybdenum,
        eMaterialMonel,
        eMaterialNeoprene,
        eMaterialNickel,
        eMaterialNylon,
        eMaterialOilSae30,
        eMaterialPlatinum,
        eMaterialPlexiglas,
        eMaterialPolyethylene,
        eMaterialPolystyrene,
        eMaterialPolyurethane,
        eMaterialQuartz,
        eMaterialRubberButyl,
        eMaterialSilver,
        eMaterialSteelMild1020,
        eMaterialSteelStainless302,
        eMaterialTeflon,
        eMaterialTin,
        eMaterialTitanium,
        eMaterialTungsten,
        eMaterialUranium,
        eMaterialWater68f,
        eMaterialZinc,
        eMaterialZirconium,
        eMaterialComposite
    }
}
