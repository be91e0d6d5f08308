/*
 * Gives the model's view of the conventional business technology by owning one
 * SingleElementConnector, built from the business connectors and given a callback that checks the
 * group list for a connector. Group creation and cloning are checked through the Can* methods,
 * then turned into add-group events raised on that connector, with the probe assembly resolved to
 * a connector identifier first. Setup application and extraction, and attaching to or detaching
 * from the business layer, are passed on to the same connector. The constructor rejects null for
 * six of its arguments and reads the pulser voltage from the first business connector entry.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Conventional;
using Minoza.BusinessCore.Mechanical;
using Minoza.Model.Probe;
using Minoza.Model.Setup;
using Minoza.Model.Specimen;
using Minoza.Model.UltrasoundTechnology;
using System.Linq;
using Minoza.Model.Playback;

namespace Minoza.Model.UltrasoundTechnology.SingleElement
{
    /// <summary>
    /// Conventional technology facade whose state sits mostly in the single-element connector.
    /// </summary>
    internal class ConventionalTechnology : IInternalConventionalTechnology
    {
        #region Fields

        private readonly SingleElementConnector _singleElementConnector;
        /// <summary>
        /// Read by IsConnectorUsed to find which connectors the current groups use.
        /// </summary>
        private readonly IContextGroupList _groupList;        
        #endregion        

        #region Constructors

        public ConventionalTechnology(ProbeDataSources probeDataSources,
                                      Minoza.BusinessCore.Conventional.IConventionalTechnology businessTechnology,
                                      IContextGroupList groupList,
                                      IMechanical businessMechanical,
                                      IGroupRemover groupRemover,
                                      ISpecimen specimen,
                                      ConventionalTechnologySetup conventionalTechnologySetup,
                                      IPlaybackCommandManager playbackCommandManager)
        {
            if (probeDataSources == null)
            {
                throw new ArgumentNullException("probeDataSources");
            }

            if (businessTechnology == null)
            {
                throw new ArgumentNullException("businessTechnology");
            }

            if (groupList == null)
            {
                throw new ArgumentNullException("groupList");
            }

            if (businessMechanical == null)
            {
                throw new ArgumentNullException("businessMechanical");
            }

            if (groupRemover == null)
            {
                throw new ArgumentNullException("groupRemover");
            }

            if (specimen == null)
            {
                throw new ArgumentNullException("specimen");
            }

            this.BusinessTechnology = businessTechnology;
            this._groupList = groupList;

            // The lambda calls IsConnectorUsed each time, so the connector sees the group list as
            // it is at that moment; the pulser voltage comes from the first Connectors entry, so
            // Connectors needs at least one entry here.
            this._singleElementConnector = new SingleElementConnector(probeDataSources,
                                                                      groupRemover,
                                                                      specimen,
                                                                      businessTechnology.Connectors,
                                                                      (connector) => this.IsConnectorUsed(connector),
                                                                      businessMechanical,
                                                                      false,                                                                                                                            
                                                                      businessTechnology.Connectors.FirstOrDefault().Value.PulserVoltage,
                                                                      conventionalTechnologySetup.SingleElementConnectorSetup,
                                                                      playbackCommandManager);
        }
        
        #endregion

        #region IConventionalTechnology members
        

        /// <summary>
        /// The same connector object is also exposed as InternalConnector through the internal
        /// interface.
        /// </summary>
        public ISingleElementConnector Connector
        {
            get { return this._singleElementConnector; }
        }

        #endregion

        #region IInternalConventionalTechnology members


        public IInternalSingleElementConnector InternalConnector
        {
            get { return this._singleElementConnector; }
        }

        #endregion

        #region Setup

        /// <summary>
        /// Only the single-element connector part of the setup is applied.
        /// </summary>
        internal void ApplySetup(ConventionalTechnologySetup setup)
        {
            _singleElementConnector.ApplySetup(setup.SingleElementConnectorSetup);
        }

        /// <summary>
        /// Builds a new setup holding only the connector's extracted setup, the counterpart of
        /// ApplySetup.
        /// </summary>
        internal ConventionalTechnologySetup ExtractSetup()
        {
            return new ConventionalTechnologySetup()
                               {
                                   SingleElementConnectorSetup = _singleElementConnector.ExtractSetup()
                               };
        }

        #endregion
        
        #region Public Methods
        
        /// <summary>
        /// Re-binds the connector to the business connectors as they are now, with the pulser
        /// voltage again taken from the first entry.
        /// </summary>
        internal void AttachToBusiness()
        {
            this._singleElementConnector.AttachToBusiness(
                this.BusinessTechnology.Connectors,
                BusinessTechnology.Connectors.FirstOrDefault().Value.PulserVoltage);            
        }

        internal void DetachFromBusiness()
        {
            this._singleElementConnector.DetachFromBusiness();            
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Linear scan of the group list; returns true on the first group whose ConnectorIdentifier
        /// matches, and false for an empty list.
        /// </summary>
        private bool IsConnectorUsed(IConventionalConnector connector)
        {
            for (int i = 0; i < this._groupList.Count; i++)
            {
                if (connector.Identifier == this._groupList[i].ConnectorIdentifier)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Resolves the connector for a probe assembly through the connector; an unknown assembly
        /// ends in ArgumentException instead of a default identifier.
        /// </summary>
        private Minoza.Model.UltrasoundTechnology.ConnectorIdentifier GetConnectorIdentifier(IProbeAssembly probeAssembly)
        {
            Minoza.Model.UltrasoundTechnology.ConnectorIdentifier connectorIdentifier;
            if (!this._singleElementConnector.GetConnectorIdentifierFromProbeAssembly(probeAssembly, out connectorIdentifier))
            {
                throw new ArgumentException("Can't create a group using this probe. This probe does not exists in our list.", "probeAssembly");
            }
            return connectorIdentifier;
        }
        #endregion


        /// <summary>
        /// Accepts only the internal ProbeAssembly type, since other implementations cannot be
        /// mapped to a connector; the created group is whatever the add-new-group event produces.
        /// </summary>
        public IGroup CreateGroup(IProbeAssembly probeAssembly)
        {
            if (probeAssembly == null)
            {
                throw new ArgumentNullException("probeAssembly");
            }

                        
            ProbeAssembly internalProbeAssembly = probeAssembly as ProbeAssembly;
            if (internalProbeAssembly == null)
            {
                throw new ArgumentException("Can't create a group using this probeAssembly; this probeAssembly does not exists in our list.");
            }

            Minoza.Model.UltrasoundTechnology.ConnectorIdentifier connectorIdentifier = GetConnectorIdentifier(internalProbeAssembly);

            return this.InternalConnector.RaiseAddNewGroupEvent(connectorIdentifier, internalProbeAssembly);
        }

        /// <summary>
        /// Passes null to ask whether any group can be added, not one for a particular connector.
        /// </summary>
        public bool CanCreateGroup()
        {
            return this.InternalConnector.RaiseCanAddGroup(null);
        }

        public bool CanCloneGroup(IGroup sourceGroup)
        {
            // Groups of any other technology are refused here, before the connector is asked.
            if ((sourceGroup == null) || (((IGroup)sourceGroup).GroupTechnology.Value != Technology.Conventional))
            {
                return false;
            }
            return this.InternalConnector.RaiseCanCloneGroup(sourceGroup);
        }

        /// <summary>
        /// Checks run from cheapest to most specific: nulls, assembly membership, technology and
        /// connector approval, then the transceiver mode; e.g. a source group in any mode other
        /// than PulseEcho on an assembly without a receiver returns false.
        /// </summary>
        public bool CanCloneGroup(IGroup sourceGroup, IProbeAssembly probeAssembly)
        {
            if (sourceGroup == null)
            {
                return false;
            }

            if (probeAssembly == null)
            {
                return false;
            }

            if (!this._singleElementConnector.ProbeAssemblies.Contains(probeAssembly))
            {
                return false;
            }

            if (!this.CanCloneGroup(sourceGroup))
            {
                return false;
            }

            if (sourceGroup.TransceiverMode.Value != UltrasoundTechnology.TransceiverMode.PulseEcho &&
                !probeAssembly.HasReceiver.Value)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs the full CanCloneGroup check first, then maps the new assembly to a connector
        /// identifier and to its internal probe assembly before raising the add-group event with
        /// the source group.
        /// </summary>
        public IGroup CloneGroup(IGroup sourceGroup, IProbeAssembly newProbeAssembly)
        {
            if (!this.CanCloneGroup(sourceGroup, newProbeAssembly))
            {
                throw new InvalidOperationException("Cannot clone this group on this probe assembly.");
            }

            Minoza.Model.UltrasoundTechnology.ConnectorIdentifier connectorIdentifier = this.GetConnectorIdentifier(newProbeAssembly);

            IInternalProbeAssembly newInternalProbe = this.InternalConnector.GetProbeAssemblyFromConnectorIndex(connectorIdentifier);

            return this.InternalConnector.RaiseAddGroupEvent(sourceGroup, connectorIdentifier, newInternalProbe);
        }
        

        /// <summary>
        /// Builds a new list of connector keys on every call, so callers get a snapshot.
        /// </summary>
        public IReadOnlyList<Minoza.Model.UltrasoundTechnology.ConnectorIdentifier> AvailableSingleElementConnectors
        {
            get 
            { 
                return this.BusinessTechnology.Connectors.Keys.ToList();                    
            }
        }
        /// <summary>
        /// Assigned once in the constructor and used later by AttachToBusiness to re-read the
        /// connectors.
        /// </summary>
        public Minoza.BusinessCore.Conventional.IConventionalTechnology BusinessTechnology
        {
            get;
            
        }


        /// <summary>
        /// Called when groups are added or removed so that the connector can drop probe assemblies
        /// no longer in use.
        /// </summary>
        public void OnGroupQuantityChanged()
        {                
            this._singleElementConnector.RemoveUnusedProbeAssemblies();                
        }
    }
}
