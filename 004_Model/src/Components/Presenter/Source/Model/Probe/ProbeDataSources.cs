namespace Minoza.Model.Probe
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using BaseUtil.Net.Value;
    using Minoza.BusinessCore;
    using Minoza.BusinessCore.Conventional;
    using Minoza.BusinessCore.PhasedArray;
    using Minoza.Foundation;
    using Minoza.Model.Probe.Collection;
    using Minoza.Model.Probe.Persistence;
    using Minoza.Model.UltrasoundTechnology;

    /// <summary>
    /// Probes datasources for this model.
    /// </summary>
    public class ProbeDataSources : IProbeDataSources
    {
        #region Fields

        /// <summary>
        /// These names identify the four collections inside the composite and must stay distinct.
        /// </summary>
        private const string FactoryProbesIdentifier = "Factory";
        private const string UserProbesIdentifier = "User";
        private const string SpecialProbesIdentifier = "Special";
        private const string CustomProbesIdentifier = "Custom";

        /// <summary>
        /// The probe factory.
        /// </summary>
        private readonly ProbeFactory _probeFactory;

        /// <summary>
        /// The factory probes.
        /// </summary>
        private readonly DataSourceProbeCollection _factoryProbes;

        /// <summary>
        /// The user probes.
        /// </summary>
        private readonly DataSourceProbeCollection _userProbes;

        /// <summary>
        /// The special probes.
        /// </summary>
        private readonly HeapProbeCollection _specialProbes;

        /// <summary>
        /// All probes composed.
        /// </summary>
        private readonly ProbeCollectionComposite _allProbes;

        /// <summary>
        /// Data source used to store user probes.
        /// </summary>
        private readonly IProbeDataSource _userDataSource;

        /// <summary>
        /// Data sources used to store factory probes.
        /// </summary>
        private readonly IProbeDataSource _factoryDataSource;

        /// <summary>
        /// The probe converter.
        /// </summary>
        private readonly ProbeConverter _probeConverter;
        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets all the probes.
        /// </summary>
        /// <value>The all probes.</value>
        public IProbeCollection AllProbes
        {
            get { return _allProbes; }
        }

        /// <summary>
        /// Gets the factory source of probes.
        /// </summary>
        /// <value>The factory source.</value>
        public IProbeCollection FactorySource
        {
            get { return _factoryProbes; }
        }

        /// <summary>
        /// Gets the probe factory.
        /// </summary>
        /// <value>The probe factory of this IProbeDataSource.</value>
        public IProbeFactory ProbeFactory
        {
            get { return _probeFactory; }
        }

        /// <summary>
        /// Gets the user source of probes.
        /// </summary>
        /// <value>The user source.</value>
        public IProbeCollection UserSource
        {
            get { return _userProbes; }
        }

        /// <summary>
        /// Gets the special probes.
        /// </summary>
        /// <value>The special probes (conventional and phased array wedges(contact and Unknown)).</value>
        public IProbeCollection SpecialProbes
        {
            get { return _specialProbes; }
        }
        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ProbeDataSources" /> class.
        /// </summary>
        /// <param name="ututEquipmentBuilderFactory">The UTUT equipment builder factory.</param>
        /// <param name="utpaEquipmentBuilderFactory">The UTPA equipment builder factory.</param>
        /// <param name="phasedArrayEquipmentBuilderFactory">The phased array equipment builder factory.</param>
        /// <param name="factorySource">The factory source.</param>
        /// <param name="userSource">The user source.</param>
        /// <param name="maxElementQuantity">The max element quantity.</param>
        /// <exception cref="System.ArgumentNullException">
        /// ututEquipmentBuilderFactory
        /// or
        /// phasedArrayEquipmentBuilderFactory
        /// or
        /// factorySource
        /// or
        /// userSource
        /// </exception>
        public ProbeDataSources(IConventionalEquipmentBuilderFactory ututEquipmentBuilderFactory, IConventionalEquipmentBuilderFactory utpaEquipmentBuilderFactory, IPhasedArrayEquipmentBuilderFactory phasedArrayEquipmentBuilderFactory, IProbeDataSource factorySource, IProbeDataSource userSource, int maxElementQuantity)
        {

            // All arguments are checked before any collection is built, so a failed check leaves
            // no partly built state.
            if (ututEquipmentBuilderFactory == null)
            {
                throw new ArgumentNullException("ututEquipmentBuilderFactory");
            }

            if (phasedArrayEquipmentBuilderFactory == null)
            {
                throw new ArgumentNullException("phasedArrayEquipmentBuilderFactory");
            }

            if (factorySource == null)
            {
                throw new ArgumentNullException("factorySource");
            }

            if (userSource == null)
            {
                throw new ArgumentNullException("userSource");
            }

            // The converter is given only the ut-ut and phased array builder factories. The utpa
            // factory reaches only ProbeFactory.
            _probeConverter = new ProbeConverter(ututEquipmentBuilderFactory, phasedArrayEquipmentBuilderFactory);
            _userDataSource = userSource;
            _factoryDataSource = factorySource;

            // The factory and user collections share the data-source shape and element limit. They
            // differ only in the four flags passed here.
            _factoryProbes = new DataSourceProbeCollection(
                _factoryDataSource,
                ututEquipmentBuilderFactory,
                phasedArrayEquipmentBuilderFactory,
                maxElementQuantity,
                false,
                false,
                true,
                false);

            _userProbes = new DataSourceProbeCollection(
                _userDataSource,
                ututEquipmentBuilderFactory,
                phasedArrayEquipmentBuilderFactory,
                maxElementQuantity,
                true,
                true,
                false,
                false);

            _specialProbes = new HeapProbeCollection(false);
            var customProbes = new HeapProbeCollection(false);
            _allProbes = new ProbeCollectionComposite();

            // ProbeFactory receives the composite before any collection is added to it. The
            // composite is filled just below.
            _probeFactory = new ProbeFactory(ututEquipmentBuilderFactory, utpaEquipmentBuilderFactory, phasedArrayEquipmentBuilderFactory, _allProbes);

            // Special entries are created before the collections are registered. _specialProbes
            // therefore already holds them when it joins the composite.
            AddSpecialProbes();

            _allProbes.AddCollection(FactoryProbesIdentifier, _factoryProbes);
            _allProbes.AddCollection(UserProbesIdentifier, _userProbes);
            _allProbes.AddCollection(SpecialProbesIdentifier, _specialProbes);
            // customProbes is referenced only by the composite, so AllProbes is the only way to
            // reach it.
            _allProbes.AddCollection(CustomProbesIdentifier, customProbes);
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        ///  Stores a valid conventional probe into the cache and returns its key.
        /// </summary>
        /// <param name="originalProbe">The original probe.</param>
        /// <param name="connectorIdentifier">The connector found on cscan.</param>
        /// <returns>The probe is valid or another probe to be.</returns>
        public IConventionalProbe GetValidConventionalProbe(IConventionalProbe originalProbe, ConnectorIdentifier connectorIdentifier)
        {
            var connectorIdentifierString = connectorIdentifier.Identifier.ToString();
            
            var businessProbe = new ConventionalProbe(originalProbe);
            // The caller gets back originalProbe unless a branch below assigns an identifier. Only
            // then is businessProbe, which carries the change, returned instead.
            var valid = originalProbe;
            var databaseProbe = BusinessDatabaseProbeConverter.ConvertBusinessProbeToDatabaseProbe(businessProbe);
            // A known pulser is registered under a fresh identifier when it matches nothing. An
            // unknown pulser is not registered and takes the connector identifier instead, so each
            // connector keeps its own unknown probe.
            if (!databaseProbe.Pulser.IsUnknown())
            {
                var probeData = _probeConverter.GetProbeDataFromBusinessProbe(databaseProbe);
                // Three places are checked: the special cache by value, then the factory and user
                // transducer repositories. A probe found in any of them keeps its current
                // identifier.
                var found = _specialProbes.ContainsValue(probeData) ||  // a special probe
                                ((IProbeSource<ConventionalProbe>)_factoryDataSource.Conventional.TransducerRepository).Contains(databaseProbe, true) ||    // unicity factory probe
                                ((IProbeSource<ConventionalProbe>)_userDataSource.Conventional.TransducerRepository).Contains(databaseProbe, true);        // unicity user probe
                if (!found)
                {
                    // this probe is mutant and does not yet exist in the database.
                    valid = CreateUserProbe(databaseProbe, businessProbe);
                }
            }
            else
            {
                // The connector identifier is written only when it differs. This avoids replacing
                // the original with a copy for a probe that already carries it.
                if (businessProbe.Pulser.UserDefinedIdentifier != connectorIdentifierString)
                {
                    valid = businessProbe;
                    businessProbe.Pulser.UserDefinedIdentifier = connectorIdentifierString;
                }
            }

            if (!businessProbe.IsIntegratedWedge) // integrated conventional wedge is needed to be handled as a probe ... not here
            {
                // Create user wedge
                if (!businessProbe.Wedge.IsUnknown())
                {
                    var databaseWedge = BusinessDatabaseProbeConverter.ConvertBusinessWedgeToDatabaseWedge(businessProbe);
                    // Because && binds tighter than ||, this reads as "identifier not empty, or
                    // model is none of Unknown, Contact, Water". A Contact wedge that carries a
                    // user identifier is still looked up and may be registered, while a
                    // blank-identifier Contact wedge is skipped.
                    if (databaseWedge.Wedge.UserDefinedIdentifier != string.Empty || databaseWedge.Wedge.Model != "Unknown" &&
                        databaseWedge.Wedge.Model != "Contact" && databaseWedge.Wedge.Model != "Water")
                    {
                        var wedgeData = _probeConverter.GetProbeDataFromBusinessWedge(businessProbe);
                        var found = _specialProbes.ContainsValue(wedgeData) || // a special probe
                                              ((IProbeSource<ConventionalProbe>)_factoryDataSource.Conventional.WedgeRepository).Contains(databaseWedge, true) ||    //// unicity factory probe
                                              ((IProbeSource<ConventionalProbe>)_userDataSource.Conventional.WedgeRepository).Contains(databaseWedge, true);  //// unicity user probe
                        if (!found)
                        {
                            // this wedge is mutant and does not yet exist in the database.
                            valid = CreateUserWedge(databaseWedge, businessProbe);
                        }
                    }
                }
                else
                {
                    if (businessProbe.Wedge.UserDefinedIdentifier != connectorIdentifierString)
                    {
                        //// WARNING: do not use businessProbe.SetUserDefinedWedgeIdentifier because it only match complete string (ex:APL2345 matches APL but not APL2345 :-( ) 
                        valid = businessProbe;
                        businessProbe.Wedge.UserDefinedIdentifier = connectorIdentifierString;
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// Creates a user probe.
        /// </summary>
        /// <param name="databaseProbe">The probe to create.</param>
        /// <param name="conventionalProbe">The probe key to create</param>
        /// <returns>The created probe.</returns>
        /// <exception cref="System.InvalidOperationException">Thrown when a user probe is automatically created, and the probe is not valid.</exception>
        private IConventionalProbe CreateUserProbe(ConventionalProbe databaseProbe, ConventionalProbe conventionalProbe)
        {
            // The same new identifier goes into the database form and the business form. The
            // cached entry and the probe returned to the caller then name the same record.
            databaseProbe.Pulser.UserDefinedIdentifier = GetNewUserDefinedIdentifier(databaseProbe);
            conventionalProbe.Pulser.UserDefinedIdentifier = databaseProbe.Pulser.UserDefinedIdentifier;

            var invalid = conventionalProbe;

            // Passing true adds the serial number rule: a blank identifier or exactly "NA" fails.
            // In that case this throws, and nothing is added to the special cache.
            if (IsProbeValid(databaseProbe, true)) //// custom probe have other validation rules
            {
                var probeData = _probeConverter.GetProbeDataFromBusinessProbe(databaseProbe);
                _specialProbes.Add(probeData);
                // This returns the business probe, which now carries the new identifier.
                return invalid;
            }

            throw new InvalidOperationException("Tried to add an invalid conventional probe to the database.");
        }

        /// <summary>
        /// Creates a user wedge.
        /// </summary>
        /// <param name="databaseWedge">The wedge to create.</param>
        /// <param name="conventionalProbe"></param>
        /// <returns>The created wedge.</returns>
        /// <exception cref="System.InvalidOperationException">Thrown when a user probe is automatically created, and the wedge is not valid.</exception>
        private IConventionalProbe CreateUserWedge(ConventionalProbe databaseWedge, ConventionalProbe conventionalProbe)
        {
            databaseWedge.Wedge.UserDefinedIdentifier = GetWedgeNewUserDefinedIdentifier(databaseWedge);
            conventionalProbe.Wedge.UserDefinedIdentifier = databaseWedge.Wedge.UserDefinedIdentifier;

            var invalid = conventionalProbe;

            if (IsWedgeValid(databaseWedge, true)) //// custom probe have other validation rules
            {
                var wedgeData = _probeConverter.GetProbeDataFromBusinessWedge(databaseWedge);
                _specialProbes.Add(wedgeData);
                return invalid;
            }

            throw new InvalidOperationException("Tried to add an invalid conventional wedge to the database.");
        }

        /// <summary>
        /// Gets the unknown editable conventional probe.
        /// </summary>
        /// <param name="connectorIdentifier">The connector identifier.</param>
        /// <param name="probeConfigurationType">Type of the probe configuration.</param>
        /// <returns>An unknown editable conventional probe.</returns>
        internal ProbeAdapter GetEditableUnknownProbe(uint connectorIdentifier, ProbeConfigurationType probeConfigurationType)
        {
            // Pitch uses the pitch template. Every other configuration type falls back to the dual
            // template.
            var probeData = (probeConfigurationType == ProbeConfigurationType.Pitch) ? GetConventionalProbeToClone() : GetConventionalDualProbeToClone();
            var unknownConventionalProbeData = probeData;

            // There is no template when AllProbes holds no conventional probe of the wanted type,
            // and the caller then gets null.
            if (unknownConventionalProbeData == null)
            {
                return null;
            }

            const string Model = "Unknown";
            // This key uses the same series, model and connector string that
            // CreateUnknownEditableProbeAdapter writes. Repeated calls for one connector therefore
            // reuse the cached adapter instead of creating another.
            var unknownProbeKey = new ProbeKey(ProbeKeyType.Probe, "Default", Model, connectorIdentifier.ToString(), string.Empty, string.Empty, probeConfigurationType);
            IProbeData unknowProbeData;
            if (!_specialProbes.TryGetValue(unknownProbeKey, out unknowProbeData))
            {
                return CreateUnknownEditableProbeAdapter(unknownConventionalProbeData, Model, connectorIdentifier);
            }

            // If the entry stored under this key is not a ProbeAdapter, the as cast yields null.
            return unknowProbeData as ProbeAdapter;
        }

        /// <summary>
        /// Gets the unknown ediable conventional wedge.
        /// </summary>
        /// <param name="connectorIdentifier">The connector identifier.</param>
        /// <returns>An unknown editable conventional wedge.</returns>
        internal ProbeAdapter GetEditableUnknownWedge(uint connectorIdentifier)
        {
            var probeData = GetConventionalWedgeToClone();
            var unknownConventionalProbeData = probeData;

            if (unknownConventionalProbeData != null)
            {
                const string Model = "Unknown";
                // Unknown wedges are always keyed with the Pitch configuration type, whatever
                // probe they sit on.
                var unknownWedgeKey = new ProbeKey(ProbeKeyType.Wedge, "Default", Model, connectorIdentifier.ToString(), string.Empty, string.Empty, ProbeConfigurationType.Pitch);
                IProbeData unknowProbeData;
                if (!_specialProbes.TryGetValue(unknownWedgeKey, out unknowProbeData))
                {
                    return CreateUnknownEditableProbeAdapter(unknownConventionalProbeData, Model, connectorIdentifier);
                }

                return unknowProbeData as ProbeAdapter;
            }

            return null;
        }

        /// <summary>
        /// Creates the unknown editable probe adapter.  We cannot create probes directly, we need to go thorough the datasources to garantee everything is
        /// done correctly
        /// </summary>
        /// <param name="copyFrom">The copy from.</param>
        /// <param name="model">The model.</param>
        /// <param name="connectorIdentifier">The connector identifier.</param>
        /// <returns>The unknown editable probe adapter.</returns>
        internal ProbeAdapter CreateUnknownEditableProbeAdapter(IProbeData copyFrom, string model, uint connectorIdentifier)
        {
            // The connector identifier decides which builder family is used, through IsUtUt.
            ProbeAdapter probe = _probeFactory.CreateEditable(copyFrom, ConnectorIdentifierGenerator.IsUtUt(connectorIdentifier));

            // Serie, Model and UserDefinedIdentifier are set before storing. The adapter's
            // ProbeKey is read only after these assignments.
            probe.Serie.Value = "Default";
            probe.Model.Value = model;
            probe.UserDefinedIdentifier.Value = connectorIdentifier.ToString();
            // This uses the indexer instead of Add, so the adapter is stored under its own key.
            _specialProbes[probe.ProbeKey] = probe;

            return probe;
        }

        /// <summary>
        /// Stores a valid phased array probe into the cache and returns its key.
        /// Caution the database probe is not valid!
        /// </summary>
        /// <param name="originalProbe">The original probe.</param>
        /// <returns>The (valid) probe key.</returns>
        public IPhasedArrayProbe GetValidPhasedArrayProbe(IPhasedArrayProbe originalProbe)
        {
            // A null probe returns null before any conversion.
            if (originalProbe == null)
            {
                return null;
            }
            var businessProbe = new PhasedArrayProbe(originalProbe);
            var valid = originalProbe;
            // The database form has non-integrated wedges removed, programmation dates reset and,
            // except for TRL, secondary axes cleared. Repository lookups therefore ignore those
            // fields.
            var databaseProbe = ConvertBusinessProbeToDatabaseProbe(businessProbe);
            // A probe is registered only when its model is known or it already has an identifier.
            // An Unknown model with a blank identifier passes straight to the wedge stage.
            if ((databaseProbe.Pulser.Model != "Unknown") || (databaseProbe.Pulser.UserDefinedIdentifier != string.Empty))
            {
                var probeData = _probeConverter.GetProbeDataFromBusinessProbe(databaseProbe);
                var found = _specialProbes.ContainsValue(probeData) || // a special probe
                                      ((IProbeSource<PhasedArrayProbe>)_factoryDataSource.PhasedArray.TransducerRepository).Contains(databaseProbe, true) ||    //// unicity factory probe
                                      ((IProbeSource<PhasedArrayProbe>)_userDataSource.PhasedArray.TransducerRepository).Contains(databaseProbe, true);  //// unicity user probe
                if (!found)
                {
                    // this probe is mutant and does not yet exist in the database.
                    databaseProbe.Pulser.UserDefinedIdentifier = GetNewUserDefinedIdentifier(databaseProbe);
                    databaseProbe.Receiver.UserDefinedIdentifier = GetNewUserDefinedIdentifier(databaseProbe);

                    businessProbe.Pulser.UserDefinedIdentifier = databaseProbe.Pulser.UserDefinedIdentifier;
                    businessProbe.Receiver.UserDefinedIdentifier = databaseProbe.Receiver.UserDefinedIdentifier;
                    valid = businessProbe;

                    if (IsProbeValid(databaseProbe, true))  //// custom probe have other validation rules
                    {
                        probeData = _probeConverter.GetProbeDataFromBusinessProbe(databaseProbe);
                        _specialProbes.Add(probeData);
                    }
                    else
                    {
                        throw new InvalidOperationException("Tried to add an invalid phased array probe to the database.");
                    }
                }
            }

            // Integrated wedges are part of the probe record and are never registered as separate
            // wedges here.
            if (!businessProbe.IsIntegratedWedge) // integrated conventional wedge is needed to be handled as a probe ... not here
            {
                if (businessProbe.Wedge != null || businessProbe.DualWedge != null)
                {
                    var databaseWedge = BusinessDatabaseProbeConverter.ConvertBusinessWedgeToDatabaseWedge(businessProbe);
                    IProbeData wedgeData;
                    // Wedge takes priority, and DualWedge is handled only when Wedge is null.
                    // GetWedgeNewUserDefinedIdentifier and IsWedgeValid make the same choice, so
                    // all three read the same wedge.
                    if (databaseWedge.Wedge != null)
                    {
                        if (databaseWedge.Wedge.UserDefinedIdentifier == string.Empty)
                        {
                            // A blank identifier with a model of Unknown, Contact or Water ends
                            // the method. The result from the probe stage (original or renamed) is
                            // returned, and no wedge is registered. This matches the conventional
                            // rule in GetValidConventionalProbe.
                            if (databaseWedge.Wedge.Model == "Unknown" || databaseWedge.Wedge.Model == "Contact" || databaseWedge.Wedge.Model == "Water")
                            {
                                // Every early return in this wedge block returns valid as the
                                // probe stage left it, so a probe renamed above is still returned.
                                return valid;
                            }
                        }

                        wedgeData = _probeConverter.GetProbeDataFromBusinessWedge(databaseWedge);

                        var foundAxial = _specialProbes.ContainsValue(wedgeData) ||  // a special probe
                                         ((IProbeSource<PhasedArrayProbe>)_factoryDataSource.PhasedArray.WedgeRepository).Contains(databaseWedge, true) ||     // unicity factory probe
                                         ((IProbeSource<PhasedArrayProbe>)_userDataSource.PhasedArray.WedgeRepository).Contains(databaseWedge, true);         // unicity user probe
                        if (foundAxial)
                        {
                            return valid;
                        }

                        // The identifier is set on the database wedge first. IsWedgeValid below
                        // checks that new identifier, not the incoming one.
                        databaseWedge.Wedge.UserDefinedIdentifier = GetWedgeNewUserDefinedIdentifier(databaseWedge);
                        businessProbe.Wedge.UserDefinedIdentifier = databaseWedge.Wedge.UserDefinedIdentifier;
                    }
                    else
                    {
                        // check if the secondary wedge is unknown
                        if (databaseWedge.DualWedge.UserDefinedIdentifier == string.Empty)
                        {
                            if (databaseWedge.DualWedge.Model == "Unknown" || databaseWedge.DualWedge.Model == "Contact" || databaseWedge.DualWedge.Model == "Water")
                            {
                                return valid;
                            }
                        }

                        wedgeData = _probeConverter.GetProbeDataFromBusinessWedge(databaseWedge);

                        var foundLateral = _specialProbes.ContainsValue(wedgeData) ||  // a special probe
                                           ((IProbeSource<PhasedArrayProbe>)_factoryDataSource.PhasedArray.WedgeRepository).Contains(databaseWedge, true) ||     // unicity factory probe
                                           ((IProbeSource<PhasedArrayProbe>)_userDataSource.PhasedArray.WedgeRepository).Contains(databaseWedge, true);         // unicity user probe
                        if (foundLateral)
                        {
                            return valid;
                        }

                        databaseWedge.DualWedge.UserDefinedIdentifier = GetWedgeNewUserDefinedIdentifier(databaseWedge);
                        businessProbe.DualWedge.UserDefinedIdentifier = databaseWedge.DualWedge.UserDefinedIdentifier;
                    }

                    valid = businessProbe;

                    // Validation runs after the new identifier is set. A failure throws, and
                    // nothing is added to the special cache.
                    if (IsWedgeValid(databaseWedge, true))   //// custom probe have other validation rules
                    {
                        // store the probe
                        wedgeData = _probeConverter.GetProbeDataFromBusinessWedge(databaseWedge);
                        _specialProbes.Add(wedgeData);
                    }
                    else
                    {
                        throw new InvalidOperationException("Tried to add an invalid phased array wedge to the database.");
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// Refreshes the user sources.
        /// </summary>
        public void RefreshUserSources()
        {
            UserSource.Refresh();
        }

        /// <summary>
        /// This will override a probe or a wedge.
        /// </summary>
        /// <param name="businessProbe">the probe to convert</param>
        /// <returns>a phased array probe where potential smart wedge values has been overridden by smart probe values</returns>
        internal static PhasedArrayProbe ConvertBusinessProbeToDatabaseProbe(PhasedArrayProbe businessProbe)
        {
            var databaseProbe = new PhasedArrayProbe(businessProbe);
            if (!businessProbe.IsIntegratedWedge)
            {
                // remove businessProbe attached smart wedge to reduce mutant probe ... mutant wedge
                databaseProbe.Wedge = default(PhasedArrayWedge);
                databaseProbe.DualWedge = default(PhasedArrayDualWedge);
            }

            // WARNING : if remove the setting of ProgrammationDate, the system will always ask to reporgram the phased array module, that it may not be related to the parameter recovered that have been changed by the user.
            databaseProbe.Pulser.ProgrammationDate = DateTime.MinValue;
            databaseProbe.Receiver.ProgrammationDate = DateTime.MinValue;

            if (businessProbe.ProbeType != ProbeType.TRL)
            {
                // - Remove the smart wedge from Probe because we did not override "BusinessDatabaseProbeConverter.ConvertBusinessWedgeToDatabaseWedge"
                // - Set element Origin to 0 when ProbeType = Linear (or non TRL) 
                databaseProbe.Pulser.SecondaryAxis = default(PhasedArrayAxisLayout);
                databaseProbe.Receiver.SecondaryAxis = default(PhasedArrayAxisLayout);
            }

            return databaseProbe;
        }
      
        /// <summary>
        /// Clears the loaded probes except the default ones.
        /// </summary>
        internal void ClearLoadedProbes()
        {
            // A set holds each value once, so this set contains only "Default". Only entries in
            // the Default series survive.
            var defaultSeries = new HashSet<string> { "Default", "Default", "Default", "Default" };
        
            // ToList takes a snapshot of the series before any removal, so _specialProbes is not
            // modified while it is being enumerated.
            foreach (var heapProbesNotInDefault in _specialProbes.Series.Where(x => !defaultSeries.Contains(x)).ToList())
            {
                // The keys are also copied to a list first, for the same reason.
                foreach (var toBeRemoved in _specialProbes.GetKeys(heapProbesNotInDefault).ToList())
                {
                    _specialProbes.Remove(toBeRemoved);
                }
            }
        }

        /// <summary>
        /// Sets the state of the ProbeDataSources to read-only or read-write.
        /// </summary>
        /// <param name="isReadOnly">The is read only value.</param>
        internal void SetStateReadOnly(IObservableValue<bool> isReadOnly)
        {
            // Only user probes follow the read-only state. Factory and special collections are not
            // affected.
            _userProbes.SetStateReadOnly(isReadOnly);
        }
        #endregion Methods

        /// <summary>
        /// Gets the new user defined identifier for a conventional probe.
        /// </summary>
        /// <param name="probe">The conventional probe.</param>
        /// <returns>A serial number that is not used for now.</returns>
        private string GetNewUserDefinedIdentifier(IConventionalProbe probe)
        {
            // The current identifier is the base name, and candidates are joined with a dash. The
            // predicate rejects any candidate already used by the user repository or the special
            // cache.
            return UniqueNameGenerator.MakeUnique(probe.Pulser.UserDefinedIdentifier, SeparatorType.Dash, name => ValidateProbeConventionalNameUnicity(name, ProbeIdentifierExtractor.GetTransducerIdentifier(probe)), string.Empty);
        }

        /// <summary>
        /// Gets the new user defined identifier for a conventional wedge.
        /// </summary>
        /// <param name="probe">The conventional probe.</param>
        /// <returns>A serial number that is not used for now.</returns>
        private string GetWedgeNewUserDefinedIdentifier(IConventionalProbe probe)
        {
            return UniqueNameGenerator.MakeUnique(probe.Wedge.UserDefinedIdentifier, SeparatorType.Dash, name => ValidateWedgeConventionalNameUnicity(name, ProbeIdentifierExtractor.GetWedgeIdentifier(probe)), string.Empty);
        }

        /// <summary>
        /// Gets the new user defined identifier for a phased array probe.
        /// </summary>
        /// <param name="probe">The phased array probe.</param>
        /// <returns>A serial number that is not used for now.</returns>
        private string GetNewUserDefinedIdentifier(IPhasedArrayProbe probe)
        {
            return UniqueNameGenerator.MakeUnique(probe.Pulser.UserDefinedIdentifier, SeparatorType.Dash, name => ValidateProbeNameUnicity(name, ProbeIdentifierExtractor.GetTransducerIdentifier(probe)), string.Empty);
        }

        /// <summary>
        /// Gets the new user defined identifier for a phased array wedge.
        /// </summary>
        /// <param name="probe">The phased array probe.</param>
        /// <returns>A serial number that is not used for now.</returns>
        private string GetWedgeNewUserDefinedIdentifier(IPhasedArrayProbe probe)
        {
            // When Wedge is null, the dual wedge identifier is the base name. This matches the
            // choice made at each call site.
            return UniqueNameGenerator.MakeUnique(probe.Wedge != null ? probe.Wedge.UserDefinedIdentifier : probe.DualWedge.UserDefinedIdentifier, SeparatorType.Dash, name => ValidateWedgeNameUnicity(name, ProbeIdentifierExtractor.GetWedgeIdentifier(probe)), string.Empty);
        }

        /// <summary>
        /// Validate the name unicity in Conventional database and override
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="id">The probe identifier.</param>
        /// <returns>True if the name is unique, false otherwise</returns>
        private bool ValidateProbeConventionalNameUnicity(string name, ProbeIdentifier id)
        {
            // The serial rule runs first, so a blank or "NA" candidate is rejected without any
            // lookup.
            if (!IsSerialNumberValid(name))
            {
                return false;
            }

            // The candidate replaces only the user-defined part of the identifier. The transducer,
            // wedge and configuration parts stay those of the probe being renamed.
            ProbeIdentifier probeId = new ProbeIdentifier(id.TransducerIdentifier, id.WedgeIdentifier, id.ProbeConfigurationType, name, string.Empty);
            ProbeKey newProbeKey = ProbeKeyExtractor.ConventionalProbeIdentifierToProbeKey(probeId);

            //// If a name is unique then there will not be any existing probe with this name in there but only possibly the one we want to change the name of
            return (!((IProbeSource<ConventionalProbe>)_userDataSource.Conventional.TransducerRepository).Contains(probeId)) &&  // unicity of user database
                   (!_specialProbes.ContainsKey(newProbeKey));                  // not found in special probes
        }

        /// <summary>
        /// Validate the conventional wedge name unicity in Conventional database and override
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="id">The probe identifier.</param>
        /// <returns>True if the name is unique, false otherwise</returns>
        private bool ValidateWedgeConventionalNameUnicity(string name, ProbeIdentifier id)
        {
            if (!IsSerialNumberValid(name))
            {
                return false;
            }

            ProbeIdentifier probeId = new ProbeIdentifier(id.TransducerIdentifier, id.WedgeIdentifier, id.ProbeConfigurationType, name, string.Empty);
            ProbeKey newProbeKey = ProbeKeyExtractor.ConventionalProbeIdentifierToProbeKey(probeId);

            //// If wedgename is unique then there will not be any existing wedge with this name in there but only possibly the one we want to change the name of
            return (!((IProbeSource<ConventionalProbe>)_userDataSource.Conventional.WedgeRepository).Contains(probeId)) &&  // unicity for user database.
                   (!_specialProbes.ContainsKey(newProbeKey));                  // not found in special probes
        }

        /// <summary>
        /// Validate the name unicity in Phased array database and override
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="id">The probe identifier.</param>
        /// <returns>True if the name is unique, false otherwise</returns>
        private bool ValidateProbeNameUnicity(string name, ProbeIdentifier id)
        {
            if (!IsSerialNumberValid(name))
            {
                return false;
            }

            ProbeIdentifier probeId = new ProbeIdentifier(id.TransducerIdentifier, id.WedgeIdentifier, id.ProbeConfigurationType, name, string.Empty);
            ProbeKey newProbeKey = ProbeKeyExtractor.PhasedArrayProbeIdentifierToProbeKey(probeId);

            //// If a name is unique then there will not be any existing probe with this name in there but only possibly the one we want to change the name of
            return (!((IProbeSource<PhasedArrayProbe>)_userDataSource.PhasedArray.TransducerRepository).Contains(probeId)) &&  // unicity for user database.
                   (!_specialProbes.ContainsKey(newProbeKey));                   // not found in special probes
        }

        /// <summary>
        /// Validate the wedge name unicity in Phased array database and override
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="id">The probe identifier.</param>
        /// <returns>True if the name is unique, false otherwise</returns>
        private bool ValidateWedgeNameUnicity(string name, ProbeIdentifier id)
        {
            if (!IsSerialNumberValid(name))
            {
                return false;
            }

            ProbeIdentifier probeId = new ProbeIdentifier(id.TransducerIdentifier, id.WedgeIdentifier, id.ProbeConfigurationType, name, string.Empty);
            ProbeKey newProbeKey = ProbeKeyExtractor.PhasedArrayProbeIdentifierToProbeKey(probeId);

            //// If wedgename is unique then there will not be any existing wedge with this name in there but only possibly the one we want to change the name of
            return (!((IProbeSource<PhasedArrayProbe>)_userDataSource.PhasedArray.WedgeRepository).Contains(probeId)) &&  // unicity for user database.
                   (!_specialProbes.ContainsKey(newProbeKey));                  // not found in special probes
        }

        /// <summary>
        /// Determines whether a (phased array) probe is valid.
        /// WARNING: we must rember that some custom probes that are not valid non returns here because validation are implemented
        /// only for normal (non custom probe)
        /// </summary>
        /// <param name="probe">The probe.</param>
        /// <param name="isCustomProbe">True if the probe is a custom probe, false otherwise.</param>
        /// <returns>True if the probe is valid, false otherwise.</returns>
        private bool IsProbeValid(PhasedArrayProbe probe, bool isCustomProbe = false)
        {
            // Model and identifier must both be non-blank. A null Pulser fails without any
            // dereference.
            var isValid = ((probe.Pulser != null) &&
                          (!string.IsNullOrWhiteSpace(probe.Pulser.Model)) &&
                          (!string.IsNullOrWhiteSpace(probe.Pulser.UserDefinedIdentifier)));

            if (isCustomProbe)
            {
                // add extra condition for isProbeValid to validate probe when it is a custom probe else default is sufficient
                isValid = isValid && IsSerialNumberValid(probe.Pulser.UserDefinedIdentifier);
            }

            return isValid;
        }

        /// <summary>
        /// Determines whether a (conventional) probe is valid.
        /// WARNING: we must rember that some custom probes that are not valid non returns here because validation are implemented
        /// only for normal (non custom probe)
        /// </summary>
        /// <param name="probe">The probe.</param>
        /// <param name="isCustomProbe">True if the probe is a custom probe, false otherwise.</param>
        /// <returns>True if the probe is valid, false otherwise.</returns>
        private bool IsProbeValid(ConventionalProbe probe, bool isCustomProbe = false)
        {
            // With Pulser null, the null-conditional gives a null model, which fails the blank
            // test. The && then stops before Pulser.UserDefinedIdentifier is read.
            var isValid = (!string.IsNullOrWhiteSpace(probe.Pulser?.Model)) && (!string.IsNullOrWhiteSpace(probe.Pulser.UserDefinedIdentifier));

            if (isCustomProbe)
            {
                // add extra condition for isProbeValid to validate probe when it is a custom probe else default is sufficient
                isValid = isValid && IsSerialNumberValid(probe.Pulser.UserDefinedIdentifier);
            }

            return isValid;
        }

        /// <summary>
        /// Determines whether a (phased array) wedge is valid.
        /// WARNING: we must rember that some custom wedges that are not valid non returns here because validation are implemented
        /// only for normal (non custom probe)
        /// </summary>
        /// <param name="probe">The probe.</param>
        /// <param name="isCustomWedge">True if the wedge is custom wedge, false otherwise.</param>
        /// <returns>True if the wedge is valid, false otherwise.</returns>
        private bool IsWedgeValid(PhasedArrayProbe probe, bool isCustomWedge = false)
        {
            // This requires Wedge or DualWedge to be non-null. If both are null, reading
            // DualWedge.Model throws NullReferenceException.
            string wedgeModel = (probe.Wedge != null) ? probe.Wedge.Model : probe.DualWedge.Model;
            string userIdent = (probe.Wedge != null) ? probe.Wedge.UserDefinedIdentifier : probe.DualWedge.UserDefinedIdentifier;
            var isValid = (!string.IsNullOrWhiteSpace(wedgeModel)) && (!string.IsNullOrWhiteSpace(userIdent));

            if (isCustomWedge)
            {
                // add extra condition for isWedgeValid to validate wedge when it is a custom wedge else default is sufficient
                isValid = isValid && IsSerialNumberValid(userIdent);
            }

            return isValid;
        }

        /// <summary>
        /// Determines whether a (conventional) wedge is valid.
        /// WARNING: we must rember that some custom wedges that are not valid non returns here because validation are implemented
        /// only for normal (non custom probe)
        /// </summary>
        /// <param name="probe">The probe.</param>
        /// <param name="isCustomWedge">True if the wedge is custom wedge, false otherwise.</param>
        /// <returns>True if the wedge is valid, false otherwise.</returns>
        private bool IsWedgeValid(ConventionalProbe probe, bool isCustomWedge = false)
        {
            // A null Wedge makes the probe invalid, and its fields are never read.
            var isValid = (probe.Wedge != null) && (!string.IsNullOrWhiteSpace(probe.Wedge.Model)) && (!string.IsNullOrWhiteSpace(probe.Wedge.UserDefinedIdentifier));

            if (isCustomWedge)
            {
                // add extra condition for isWedgeValid to validate wedge when it is a custom wedge else default is sufficient
                isValid = isValid && IsSerialNumberValid(probe.Wedge.UserDefinedIdentifier);
            }

            return isValid;
        }

        /// <summary>
        /// Determines whether the serial number of a probe is valid.
        /// WARNING: we must rember that some custom probes that have non valid serial number do not returns here because validation are implemented
        /// only for normal (non custom probe)
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <returns>True if valid, false otherwise.</returns>
        private bool IsSerialNumberValid(string serialNumber)
        {
            // Null, empty and whitespace-only serial numbers are rejected.
            if (string.IsNullOrWhiteSpace(serialNumber))
            {
                return false;
            }

            // This comparison is exact and case-sensitive, so "na" or " NA " (trimmed elsewhere or
            // not) is not caught here.
            if (serialNumber == "NA")
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds the special probes to cache:
        /// - Conventional contact wedge
        /// - Phased array contact wedge
        /// - Unknown probes
        /// - Unknown wedges
        /// </summary>
        private void AddSpecialProbes()
        {
            AddConventionalContactWedge();
            AddPhasedArrayContactWedge();
            AddUnknownProbes();
            AddUnknownWedges();
        }

        /// <summary>
        /// Adds the conventional contact wedge to the cache.
        /// </summary>
        private void AddConventionalContactWedge()
        {
            var probeData = _probeFactory.CreateContactWedge(ProbeElementType.Conventional);
            // InternalAdd is used for built-in entries, which users cannot override.
            _specialProbes.InternalAdd(probeData); //// cannot be overridden by users.
        }

        /// <summary>
        /// Adds the phased array contact wedge to the cache.
        /// </summary>
        private void AddPhasedArrayContactWedge()
        {
            var probeData = _probeFactory.CreateContactWedge(ProbeElementType.PhasedArray);
            _specialProbes.InternalAdd(probeData); //// cannot be overridden by users.
        }

        /// <summary>
        /// Adds the unknown probes the cache.
        /// </summary>
        private void AddUnknownProbes()
        {
            // Every configuration type except PAUWav gets an unknown probe. A new enum value
            // therefore gets an entry automatically.
            foreach (ProbeConfigurationType probeConfigType in (ProbeConfigurationType[])Enum.GetValues(typeof(ProbeConfigurationType)))
            {
                if (probeConfigType != ProbeConfigurationType.PAUWav) //// no unknown PhasedArrayUltrasoundWaveform probe
                {
                    var probeData = _probeFactory.CreateUnknownProbe(probeConfigType);

                    // cannot be overridden by users.
                    _specialProbes.InternalAdd(probeData);
                }
            }
        }

        /// <summary>
        /// Adds the unknown wedges the cache.
        /// </summary>
        private void AddUnknownWedges()
        {
            // A probe configuration type that is compatible with several wedge configuration types
            // is passed to CreateUnknownWedge once per wedge type.
            foreach (WedgeConfigurationType wedgeConfigurationType in (WedgeConfigurationType[])Enum.GetValues(typeof(WedgeConfigurationType)))
            {
                if (wedgeConfigurationType != WedgeConfigurationType.PAUWav) //// no unknown PhasedArrayUltrasoundWaveform wedge
                {
                    foreach (ProbeConfigurationType probeConfigurationType in wedgeConfigurationType.GetCompatibleProbeConfigurationTypes())
                    {
                        var probeData = _probeFactory.CreateUnknownWedge(probeConfigurationType);

                        // cannot be overridden by users.
                        _specialProbes.InternalAdd(probeData);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the conventional probe to clone.
        /// </summary>
        /// <returns>Return the conventional probe to clone</returns>
        private IProbeData GetConventionalProbeToClone()
        {
            // This keeps conventional probe entries in AllProbes and reads each one through the
            // indexer. It returns the first Pitch entry, or null if there is none.
            return _allProbes.Keys.Where(probeKey => probeKey.ProbeKeyType == ProbeKeyType.Probe && probeKey.ProbeConfigurationType.IsConventional()).Select(probeKey => _allProbes[probeKey]).ToList().FirstOrDefault(p => p.ProbeKey.ProbeConfigurationType == ProbeConfigurationType.Pitch);
        }

        /// <summary>
        /// Gets the conventional dual probe to clone.
        /// </summary>
        /// <returns>Returns the conventional dual probe to clone</returns>
        private IProbeData GetConventionalDualProbeToClone()
        {
            // This is the same scan as GetConventionalProbeToClone, but it selects the Dual
            // configuration type.
            return _allProbes.Keys.Where(probeKey => probeKey.ProbeKeyType == ProbeKeyType.Probe && probeKey.ProbeConfigurationType.IsConventional()).Select(probeKey => _allProbes[probeKey]).ToList().FirstOrDefault(p => p.ProbeKey.ProbeConfigurationType == ProbeConfigurationType.Dual);
        }

        /// <summary>
        /// This function will serach for a conventional wedge to clone.
        /// </summary>
        /// <returns>Returns the conventional wedge to clone</returns>
        private IProbeData GetConventionalWedgeToClone()
        {
            // This is the same scan over wedge keys, and it selects the Pitch configuration type.
            return _allProbes.Keys.Where(probeKey => probeKey.ProbeKeyType == ProbeKeyType.Wedge && probeKey.ProbeConfigurationType.IsConventional()).Select(probeKey => _allProbes[probeKey]).ToList().FirstOrDefault(p => p.ProbeKey.ProbeConfigurationType == ProbeConfigurationType.Pitch);
        }
    }
}
