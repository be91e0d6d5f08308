// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using Minoza.BusinessCore.Conventional;
using Minoza.BusinessCore.Specimen;
using ConnectorIdentifier = Minoza.Model.UltrasoundTechnology.ConnectorIdentifier;
using FormationType = Minoza.Model.UltrasoundTechnology.FormationType;

namespace Minoza.BusinessCore.FocalLaws
{
    /// <summary>
    /// Creates the beam generation parameters of a group from the parameters it holds; conventional parameters take
    /// the probe configured on the group's connector.
    /// </summary>
    public sealed class ContextGroupBeamGenerationParametersFactory : IContextGroupBeamGenerationParametersFactory
    {
        private readonly ISpecimen _specimen;
        private readonly Func<ConnectorIdentifier, IConventionalProbe> _conventionalProbeOfConnector;
        private IContextGroup _group;

        /// <summary>
        /// Creates a factory of parameters into the given specimen that finds the conventional probe of a connector
        /// with the given function.
        /// </summary>
        public ContextGroupBeamGenerationParametersFactory(ISpecimen specimen, Func<ConnectorIdentifier, IConventionalProbe> conventionalProbeOfConnector)
        {
            _specimen = specimen;
            _conventionalProbeOfConnector = conventionalProbeOfConnector;
        }

        private ICommonBeamGenerationParameters GroupParameters => (_group as IPhasedArrayConventionalContextGroup)?.BeamGenerationParameters;

        /// <summary>
        /// The group the next parameters are for.
        /// </summary>
        public void SetContextGroup(IContextGroup group)
        {
            _group = group;
        }

        /// <summary>
        /// The group's sectorial parameters, or new ones.
        /// </summary>
        public ISectorialBeamGenerationParameters CreateSectorialBeamGenerationParameters()
        {
            return new SectorialBeamGenerationParameters(_specimen, GroupParameters as ISectorialBeamGenerationParameters);
        }

        /// <summary>
        /// The group's linear parameters of the given type, or new ones from its other linear parameters.
        /// </summary>
        public ILinearBeamGenerationParameters CreateLinearBeamGenerationParameters(FormationType formationType)
        {
            return new LinearBeamGenerationParameters(formationType, _specimen, GroupParameters as ILinearBeamGenerationParameters);
        }

        /// <summary>
        /// The group's compound parameters, or new ones.
        /// </summary>
        public ICompoundBeamGenerationParameters CreateCompoundBeamGenerationParameters()
        {
            return new CompoundBeamGenerationParameters(_specimen, GroupParameters as ICompoundBeamGenerationParameters);
        }

        /// <summary>
        /// A copy of the group's parameters of a phased array formation (defaults when the group has none of that formation).
        /// </summary>
        public ICommonBeamGenerationParameters CreatePaBeamGenerationParameters(FormationType formationType)
        {
            ICommonBeamGenerationParameters current = GroupParameters;
            if (formationType == FormationType.SectorialScan)
            {
                return new SectorialBeamGenerationParameters(_specimen, current as ISectorialBeamGenerationParameters);
            }

            if (formationType == FormationType.Compound)
            {
                return new CompoundBeamGenerationParameters(_specimen, current as ICompoundBeamGenerationParameters);
            }

            return new LinearBeamGenerationParameters(formationType, _specimen, current as ILinearBeamGenerationParameters);
        }

        /// <summary>
        /// Parameters of a custom formation whose beams are read from a focal law file.
        /// </summary>
        public ICommonBeamGenerationParameters CreateCustomBeamGenerationParameters(string lawFilePath)
        {
            return new CustomBeamGenerationParameters(lawFilePath, GroupParameters?.Specimen ?? _specimen);
        }

        /// <summary>
        /// New parameters of the group's formation from its current ones: conventional parameters on the probe of the
        /// group's connector for a conventional group.
        /// </summary>
        public ICommonBeamGenerationParameters RecreateBeamGenerationParameters()
        {
            if (_group == null)
            {
                throw new InvalidOperationException("No context group to create beam generation parameters for.");
            }

            if (_group.GroupTechnology == Technology.Conventional)
            {
                return new ConventionalBeamGenerationParameters(_conventionalProbeOfConnector?.Invoke(_group.ConnectorIdentifier), _specimen,
                    GroupParameters as IConventionalBeamGenerationParameters);
            }

            FormationType formationType = (_group as IPhasedArrayConventionalContextGroup)?.BeamFormationType.Value ?? _group.FormationType;
            return CreatePaBeamGenerationParameters(formationType);
        }
    }
}
