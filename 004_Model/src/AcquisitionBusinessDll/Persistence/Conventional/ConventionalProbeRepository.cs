/*
 * Exposes a transducer source and a wedge source through repository interfaces by forwarding each
 * member directly to the wrapped IProbeSource<ConventionalProbe>. Neither class caches, validates
 * or transforms data, so results, exceptions and side effects all come from the source. The only
 * rule added here is that the source must not be null. That is checked once at construction, so
 * later calls use the field without null checks.
 */
using System.Collections.Generic;
using Minoza.BusinessCore.Conventional;

namespace Minoza.Model.Probe.Persistence.Conventional
{
   internal class ConventionalTransducerRepository : IConventionalTransducerRepository
   {
      /// <summary>
      /// Set once in the constructor and never replaced; every read and write of this repository
      /// goes to this source.
      /// </summary>
      private readonly IProbeSource<ConventionalProbe> _transducerSource;

      /// <summary>
      /// Internal, so only code in this assembly, such as XmlConventionalDataBase, can create the
      /// repository.
      /// </summary>
      internal ConventionalTransducerRepository(IProbeSource<ConventionalProbe> transducerSource)
      {
         if ( transducerSource == null )
         {
            throw new System.ArgumentNullException("transducerSource");
         }

         _transducerSource = transducerSource;
      }

      /// <summary>
      /// Mirrors the source's flag; this class does not itself block Add, Remove, Replace or Import
      /// when it is true, so enforcement is left to the source.
      /// </summary>
      public bool IsReadOnly
      {
         get
         {
            return _transducerSource.IsReadOnly;
         }
      }

      public IEnumerable<string> GetSeries()
      {
         return _transducerSource.GetSeries();
      }

      public IEnumerable<ProbeIdentifier> GetIdentifiers()
      {
         return _transducerSource.GetIdentifiers();
      }

      public IEnumerable<ProbeIdentifier> GetIdentifiers(string serie)
      {
         return _transducerSource.GetIdentifiers(serie);
      }

      public bool Contains(ProbeIdentifier identifier)
      {
         return _transducerSource.Contains(identifier);
      }

      /// <summary>
      /// compareContent defaults to false, so callers that omit it ask the source for a plain
      /// membership test; the flag is forwarded as given.
      /// </summary>
      public bool Contains(ConventionalProbe item, bool compareContent = false)
      {
         return _transducerSource.Contains(item, compareContent);
      }

      /// <summary>
      /// On failure, item and error hold whatever the source assigns; nothing is reset here.
      /// </summary>
      public bool TryGet(ProbeIdentifier identifier, out ConventionalProbe item, out string error)
      {
         return _transducerSource.TryGet(identifier, out item, out error);
      }

      /// <summary>
      /// overwrite defaults to false; what happens with a duplicate identifier is decided by the
      /// source.
      /// </summary>
      public void Add(ConventionalProbe item, bool overwrite = false)
      {
         _transducerSource.Add(item, overwrite);
      }

      public void Remove(ProbeIdentifier identifier)
      {
         _transducerSource.Remove(identifier);
      }

      public void Remove(ConventionalProbe item)
      {
         _transducerSource.Remove(item);
      }

      public void Replace(ConventionalProbe item)
      {
         _transducerSource.Replace(item);
      }

      public void Export(string toFolder)
      {
         _transducerSource.Export(toFolder);
      }

      public void Import(string fromFolder, bool overwrite)
      {
         _transducerSource.Import(fromFolder, overwrite);
      }

      public void Update()
      {
         _transducerSource.Update();
      }

   }

   /// <summary>
   /// Same forwarding pattern as the transducer repository, bound to the wedge source instead; the
   /// two instances share no state of their own.
   /// </summary>
   internal class ConventionalWedgeRepository : IConventionalWedgeRepository
   {
      private readonly IProbeSource<ConventionalProbe> _wedgeSource;

      internal ConventionalWedgeRepository(IProbeSource<ConventionalProbe> wedgeSource)
      {
         if ( wedgeSource == null )
         {
            throw new System.ArgumentNullException("wedgeSource");
         }

         _wedgeSource = wedgeSource;
      }

      public bool IsReadOnly { get { return _wedgeSource.IsReadOnly; } }

      public IEnumerable<string> GetSeries()
      {
         return _wedgeSource.GetSeries();
      }

      public IEnumerable<ProbeIdentifier> GetIdentifiers()
      {
         return _wedgeSource.GetIdentifiers();
      }

      public IEnumerable<ProbeIdentifier> GetIdentifiers(string serie)
      {
         return _wedgeSource.GetIdentifiers(serie);
      }

      public bool Contains( ProbeIdentifier identifier )
      {
         return _wedgeSource.Contains( identifier );
      }

      public bool Contains(ConventionalProbe item, bool compareContent = false)
      {
         return _wedgeSource.Contains(item, compareContent);
      }

      public bool TryGet(ProbeIdentifier identifier, out ConventionalProbe item, out string error)
      {
         return _wedgeSource.TryGet(identifier, out item, out error);
      }

      public void Add(ConventionalProbe item, bool overwrite = false)
      {
         _wedgeSource.Add(item, overwrite);
      }

      public void Remove( ProbeIdentifier identifier )
      {
         _wedgeSource.Remove( identifier );
      }

      public void Remove(ConventionalProbe item)
      {
         _wedgeSource.Remove(item);
      }

      public void Replace(ConventionalProbe item)
      {
         _wedgeSource.Replace( item );
      }

      public void Export(string toFolder)
      {
         _wedgeSource.Export(toFolder);
      }

      public void Import(string fromFolder, bool overwrite)
      {
         _wedgeSource.Import(fromFolder, overwrite);
      }

      public void Update()
      {
         _wedgeSource.Update();
      }

   }
}
