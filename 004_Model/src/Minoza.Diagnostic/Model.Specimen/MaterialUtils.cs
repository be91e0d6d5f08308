/*
 * Turns a material source into model materials, looks one up by key, and copies a model material
 * back into a business material. CreateModelMaterials asks the source for its keys and builds each
 * material through the source overload of GetMaterial, so one key that fails to load throws and no
 * list is returned. The list overload of GetMaterial only searches materials that have already
 * been built.
 */
using Minoza.BusinessCore.Specimen;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Minoza.Model.Specimen
{
  using MaterialDataSource;

  internal static class MaterialUtils
  {
    internal static BusinessCore.Specimen.Material ConvertToBusinessMaterial(Model.Specimen.Material modelMaterial)
    {
      // Each numeric field takes the model property's current bounded value, and Key and
      // HasShearVelocity take their Value.
      return new BusinessCore.Specimen.Material
      {
        Key = modelMaterial.Key.Value,
        LongitudinalWaveVelocity = modelMaterial.LongitudinalWaveVelocityInternal.BoundedValue.Value,
        HasShearVelocity = modelMaterial.HasShearVelocity.Value,
        ShearWaveVelocity = modelMaterial.ShearWaveVelocityInternal.BoundedValue.Value,
        Density = modelMaterial.DensityInternal.BoundedValue.Value,
        LongitudinalWaveAttenuationCoefficient = modelMaterial.LongitudinalWaveAttenuationCoefficientInternal.BoundedValue.Value,
        ShearWaveAttenuationCoefficient = modelMaterial.ShearWaveAttenuationCoefficientInternal.BoundedValue.Value
      };
    }

    internal static List<Model.Specimen.Material> CreateModelMaterials(IMaterialSource materialSource)
    {
      var keys = materialSource.GetKeys();
      var materials = new List<Model.Specimen.Material>();

      foreach (var key in keys)
      {
        var modelMaterial = GetMaterial(materialSource, key);
        materials.Add(modelMaterial);
      }

      return materials;
    }

    internal static Model.Specimen.Material GetMaterial(IMaterialSource materialSource, string key)
    {
      Tuple<BusinessCore.Specimen.Material, string> material;
      string errorMessage;

      // On success the pair gives the business material and a string, and both go to the model
      // constructor; on failure the source's message goes into the exception.
      if (!materialSource.TryGet(key, out material, out errorMessage))
      {
        throw new InvalidOperationException("Invalid material: " + errorMessage);
      }

      return new Model.Specimen.Material(material.Item1, material.Item2);
    }

    internal static Model.Specimen.Material GetMaterial(IReadOnlyList<Material> materials, string key)
    {
      // If keys repeat, the first match wins; if none matches, this throws instead of returning
      // null.
      Material material = materials.FirstOrDefault(m => m.Key.Value == key);

      if (material == null)
      {
        throw new InvalidOperationException("Material not found: " + key);
      }

      return material;
    }
  }
}
