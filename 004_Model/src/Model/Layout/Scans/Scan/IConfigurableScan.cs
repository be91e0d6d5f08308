/*
 * Paired operations let a scan bind to or unbind from a configuration factory, and configure or
 * release its pipeline; the scan is also disposable.
 */
using System;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Data;
using Minoza.Model.Layout.Configuration;

namespace Minoza.Model.Layout.Scans
{
    interface IConfigurableScan : IDisposable
    {
        void BindToConfiguration(IScanConfigurationFactory scanConfigurationFactory);

        void UnbindConfiguration();

        void ConfigurePipeline(IBusinessPipelineConfigurator pipelineConfigurator);

        void ReleasePipelineConfiguration();

        bool UseCurrentGroup { get; }
    }
}
