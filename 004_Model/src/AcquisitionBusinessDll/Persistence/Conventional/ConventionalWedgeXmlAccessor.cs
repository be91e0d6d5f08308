/*
 * Maps ConventionalProbe objects to wedge XML files. It takes wedge data from the probe's Wedge
 * part and names entries by merging the wedge model with its user-defined identifier. It reads or
 * writes one file per probe.
 */
using Minoza.BusinessCore.Conventional;

namespace Minoza.Model.Probe.Persistence.Conventional
{
   internal class ConventionalWedgeXmlAccessor : ITypeAccessor<ConventionalProbe>
   {
      public string GetSerie(ConventionalProbe item)
      {
         return item.Wedge.Serie;
      }

      public string GetName(ConventionalProbe item)
      {
         return GetName(item.Wedge.Model, item.Wedge.UserDefinedIdentifier);
      }

      public string GetName(string model, string serialNumber)
      {
         return XmlDataBase.MergedModelName(model, serialNumber);
      }

      public ConventionalProbe Read(string filePath)
      {
         return new ConventionalProbe(ConventionalProbeWedgeXmlFile.ReadConventionalWedge(filePath));
      }

      public void Write( ConventionalProbe item, string filePath)
      {
         var wedge = ConventionalProbeWedgeXmlFile.GetWedge(item);
         JunkyParser.Xml.Parser.Save(filePath, wedge);
      }

      public ProbeIdentifier GetIdentifier(ConventionalProbe item)
      {
         ConventionalProbe probeToUse;
         // A null wedge identifier is set to an empty string on a newly constructed
         // ConventionalProbe before extraction; a non-null identifier uses item as it is.
         if ( item.Wedge.UserDefinedIdentifier == null )
         {
            probeToUse = new ConventionalProbe( item );
            probeToUse.Wedge.UserDefinedIdentifier = "";
         }
         else
         {
            probeToUse = item;
         }

         return ProbeIdentifierExtractor.GetWedgeIdentifier( probeToUse );
      }

   }
}
