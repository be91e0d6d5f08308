/*
 * Wraps two probe sources, one for transducers and one for wedges, in repositories that forward
 * every call to them; this class only builds and exposes the pair.
 */
using Minoza.BusinessCore.Conventional;
namespace Minoza.Model.Probe.Persistence.Conventional
{
   public class XmlConventionalDataBase : IConventionalProbeSource
   {
      public IConventionalTransducerRepository TransducerRepository { get; private set; }

      public IConventionalWedgeRepository WedgeRepository { get; private set; }

      /// <summary>
      /// If either source is null, the matching repository constructor throws
      /// ArgumentNullException, so construction fails and no object is returned.
      /// </summary>
      public XmlConventionalDataBase(IProbeSource<ConventionalProbe> transducerSource, IProbeSource<ConventionalProbe> wedgeSource)
      {
         InitializeProbeDataBase(transducerSource);
         InitializeWedgeDataBase(wedgeSource);
      }

      private void InitializeProbeDataBase(IProbeSource<ConventionalProbe> transducerSource)
      {
         TransducerRepository = new ConventionalTransducerRepository(transducerSource);
      }

      private void InitializeWedgeDataBase(IProbeSource<ConventionalProbe> wedgeSource)
      {
         WedgeRepository = new ConventionalWedgeRepository(wedgeSource);
      }

   }
}
