// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// Builds part materials from database materials.
    /// </summary>
    public sealed class MaterialClassBuilder : IMaterialClassBuilder
    {
        private Material _material;

        /// <inheritdoc/>
        public void Initialize(Material material)
        {
            _material = material ?? throw new ArgumentNullException(nameof(material));
        }

        /// <inheritdoc/>
        public IMaterialClass BuildResult()
        {
            if (_material == null)
            {
                throw new InvalidOperationException("Initialize the builder with a material first.");
            }

            return new MaterialClass(_material);
        }
    }
}
