/*
 * Adapts conventional probe files to ITypeAccessor. Names and series come from the pulser. Read
 * wraps the probe loaded by ConventionalProbeWedgeXmlFile in a new ConventionalProbe. Write
 * converts the item with GetProbe and saves it through JunkyParser.Xml.Parser.Save.
 */
using ProbeWedge.IO;

namespace Minoza.Model.Probe.Persistence.Conventional
{
    using Minoza.BusinessCore.Conventional;

    internal class ConventionalProbeXmlAccessor : ITypeAccessor<ConventionalProbe>
    {
        #region ITypeAccessor<ConventionalProbe> Members


        public string GetSerie(ConventionalProbe item)
        {
            return item.Pulser.Serie;
        }

        public string GetName(ConventionalProbe item)
        {
            // The name merges the pulser model with its user identifier via
            // XmlDataBase.MergedModelName.
            return GetName(item.Pulser.Model, item.Pulser.UserDefinedIdentifier);
        }

        public string GetName(string model, string serialNumber)
        {
            return XmlDataBase.MergedModelName(model, serialNumber);
        }

        public ConventionalProbe Read(string filePath)
        {
            return new ConventionalProbe(ConventionalProbeWedgeXmlFile.ReadConventionalProbe(filePath));
        }

        public void Write(ConventionalProbe item, string filePath)
        {
            var wedAndProbes = ConventionalProbeWedgeXmlFile.GetProbe(item);
            JunkyParser.Xml.Parser.Save(filePath, wedAndProbes);
        }

        public ProbeIdentifier GetIdentifier(ConventionalProbe item)
        {
            ConventionalProbe probeItem;
            // A null identifier is handled on a probe built from the item with the
            // ConventionalProbe constructor. That probe's identifier is set to empty before it is
            // passed to GetTransducerIdentifier.
            if (item.Pulser.UserDefinedIdentifier == null)
            {
                probeItem = new ConventionalProbe(item);
                probeItem.Pulser.UserDefinedIdentifier = "";
            }
            else
            {
                probeItem = item;
            }
            return ProbeIdentifierExtractor.GetTransducerIdentifier(probeItem);
        }

        #endregion
    }
}
