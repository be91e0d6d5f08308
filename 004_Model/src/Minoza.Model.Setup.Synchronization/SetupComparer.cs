using System;
using System.IO;
using System.Xml.Serialization;
using Minoza.BusinessCore.Setup;

namespace Minoza.Model.Setup.Synchronization
{
    /// <summary>
    /// Tells whether the setup has changed since it was last loaded, by comparing the setups extracted now with copies
    /// of the ones loaded.
    /// </summary>
    public class SetupComparer : ISetupComparer
    {
        private readonly Func<ModelSetup> _extractModelSetup;
        private readonly Func<BusinessSetup> _extractBusinessSetup;
        private ModelSetup _lastModelSetup;
        private string _lastBusinessSetup;

        /// <summary>
        /// Initializes a comparer of the setups the two functions extract.
        /// </summary>
        public SetupComparer(Func<ModelSetup> extractModelSetup, Func<BusinessSetup> extractBusinessSetup)
        {
            _extractModelSetup = extractModelSetup ?? throw new ArgumentNullException(nameof(extractModelSetup));
            _extractBusinessSetup = extractBusinessSetup ?? throw new ArgumentNullException(nameof(extractBusinessSetup));
        }

        /// <inheritdoc />
        public bool HasSetupChange()
        {
            if (_lastModelSetup == null)
            {
                return false;
            }

            ModelSetup modelSetup = _extractModelSetup();

            // The application stamps these at each extraction: they are not part of what was set up.
            modelSetup.GeneralDisplay.SaveDateTime = _lastModelSetup.GeneralDisplay.SaveDateTime;
            modelSetup.SoftwareInformation = _lastModelSetup.SoftwareInformation;

            return !modelSetup.Equals(_lastModelSetup) || Serialize(_extractBusinessSetup()) != _lastBusinessSetup;
        }

        /// <inheritdoc />
        public void SetLastLoadedSetup(ModelSetup modelSetup, BusinessSetup businessSetup)
        {
            if (modelSetup == null)
            {
                throw new ArgumentNullException(nameof(modelSetup));
            }

            if (businessSetup == null)
            {
                throw new ArgumentNullException(nameof(businessSetup));
            }

            _lastModelSetup = modelSetup.Clone();
            _lastBusinessSetup = Serialize(businessSetup);
        }

        private static string Serialize(BusinessSetup businessSetup)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(BusinessSetup)).Serialize(writer, businessSetup);
                return writer.ToString();
            }
        }
    }
}
