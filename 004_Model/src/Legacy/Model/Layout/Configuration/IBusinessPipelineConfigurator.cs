/*
 * Configuration point for the business data pipeline. It offers one configurator selector per data
 * kind and subscriptions to context-tracking changes. It also takes an encoder data handler and
 * registers clearable data. It provides calls to clear, apply, activate and deactivate the
 * configuration, along with lookups and context id settings per group.
 */
using System;
using Minoza.BusinessCore.Pipeline;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.Model.Layout.Configuration.Configurators;
using Minoza.Model.Data;

namespace Minoza.Model.Layout.Configuration
{
	internal interface IBusinessPipelineConfigurator
	{
		bool IsConfigurationApplied { get; }

		IConfiguratorSelector<IAScanFormationConfigurator> AScanFormations { get; }
		IConfiguratorSelector<IMultiContextCScanDataConfigurator> MultiContextCScanData { get; }
		IConfiguratorSelector<IMultiContextCScanEnvelopeConfigurator> MultiContextEnvelopeCScanData { get; }
		IConfiguratorSelector<ISingleContextAScanConfigurator> SingleContextAScan { get; }
		IConfiguratorSelector<ISingleContextCScanDataConfigurator> SingleContextCScanData { get; }
		IConfiguratorSelector<ITotalFocusingMethodEndScanDataConfigurator> TotalFocusingMethodEndScanData { get; }
		IConfiguratorSelector<ITotalFocusingMethodSideScanDataConfigurator> TotalFocusingMethodSideScanData { get; }
		IConfiguratorSelector<ITotalFocusingMethodTopScanDataConfigurator> TotalFocusingMethodTopScanData { get; }
		IConfiguratorSelector<IBScanDataConfigurator> BScanDatas { get; }
		IConfiguratorSelector<IGateWindowConfigurator> GateWindows { get; }

		bool ForceProduceAllEncoderReadings { get; set; }

		void SubscribeToContextTrackingChanges(TrackedContextEventHandler handler);
		void UnsubscribeFromContextTrackingChanges(TrackedContextEventHandler handler);

		void RegisterEncoderDataHandler(BusinessCycleDataHandler dataHandler);

		/// <summary>
		/// The returned IDisposable lets a caller bound a configuration scope with a using block.
		/// </summary>
		IDisposable GetPipelineConfigurationScope();

		void AddClearable(IClearableData clearableData);

		void ClearReadOnlyFlags();
		void ClearConfiguration();
		void ApplyConfiguration();

		/// <summary>
		/// These lookups and the methods that follow select per-group configurators by uint group
		/// id.
		/// </summary>
		ISingleContextCScanDataConfigurator GetSingleContextCScanDataConfigurator(uint groupId);

		ISingleContextAScanConfigurator GetReadingAScanConfigurator(uint groupId);		

		void DeactivatePipeline();
		void ActivatePipeline();

		void SetContextId(uint groupId, uint contextId);

		/// <summary>
		/// Together with GetReadingAScanConfigurator, these two methods query and drop a group's
		/// reading A-scan configurator.
		/// </summary>
		void RemoveReadingAscanConfigurator(uint groupId);
		bool HasSingleAScanReadingConfigured(uint groupId);
	}
}
