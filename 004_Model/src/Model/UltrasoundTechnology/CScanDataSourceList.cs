using System;
using System.Collections.Generic;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
	/// CScanDataSourceList
	/// </summary>
    public sealed class CScanDataSourceList : IDisposable
	{
		#region public properties

		/// <summary>
		/// Gets the cscan data sources.
		/// </summary>
		/// <value>
		/// The cscan data sources.
		/// </value>
		public IReadOnlyList<IChoiceProperty<CScanDataSource>> CscanDataSources
		{
			get { return _cscanDataSources; }
		}

		#endregion
		#region Ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="CScanDataSourceList"/> class.
		/// </summary>
		/// <param name="gates">The ordered list of gates.</param>
		public CScanDataSourceList(IReadOnlyList<Gate.IGate> gates)
		{
			// Both choices get the same available list, but each keeps its own selection.
			_cscanDataSourceChoice1 = new CscanDataSourceChoice();
			_cscanDataSourceChoice2 = new CscanDataSourceChoice();
			_cscanDataSources = new List<IChoiceProperty<CScanDataSource>>();

			// The constructor uses the default flags, so no previous source is kept or restored.
			UpdateAvailableCScanDataSources(gates);
		}

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			_cscanDataSourceChoice1.Dispose();
			_cscanDataSourceChoice2.Dispose();
		}
		#endregion
		/// <summary>
		/// Updates the available datasources for the CScan.
		/// </summary>
		/// <param name="gates">The gates.</param>
		/// <param name="keepPreviousCScanDataSource">If set to <c>true</c> [keep previous cscan data source].</param>
		/// <param name="usePreviousCScanDataSource">If set to <c>true</c> [use previous cscan data source].</param>
		public void UpdateAvailableCScanDataSources(IReadOnlyList<Gate.IGate> gates, bool keepPreviousCScanDataSource = false, bool usePreviousCScanDataSource = false)
		{
			List<CScanDataSource> availableDataSource = new List<CScanDataSource>();

			if (gates != null)
			{
				// The two choice properties are added once, on the first call with non-null gates.
				// Null gates at construction leave the list empty.
				if (_cscanDataSources.Count == 0) // Not initialized yet
				{
					_cscanDataSources.Add(_cscanDataSourceChoice1.ChoiceProperty);
					_cscanDataSources.Add(_cscanDataSourceChoice2.ChoiceProperty);
				}

				// Thickness always comes first, then an amplitude and a position source for each
				// enabled gate, in gate order. Two enabled gates give 5 sources.
				availableDataSource.Add(CScanDataSource.CreateThicknessDataSource());

				foreach (Gate.IGate gate in gates)
				{
					if (gate.IsEnabled.Value)
					{
						// The ID is cast through int, so the gate ID maps to Gate.GateID by
						// numeric value.
						availableDataSource.Add(CScanDataSource.CreateAmplitudeDataSource((Gate.GateID)(int)gate.ID));
						availableDataSource.Add(CScanDataSource.CreatePositionDataSource((Gate.GateID)(int)gate.ID));
					}
				}
			}
			else
			{
				// With null gates the exposed list is emptied, and both choices still receive the
				// empty source list below.
				_cscanDataSources.Clear();
			}
			_cscanDataSourceChoice1.UpdateAvailableDataSources(availableDataSource, keepPreviousCScanDataSource, usePreviousCScanDataSource);
			_cscanDataSourceChoice2.UpdateAvailableDataSources(availableDataSource, keepPreviousCScanDataSource, usePreviousCScanDataSource);
		}

		/// <summary>
		/// Sets the default data sources.
		/// </summary>
		public void SetDefaultDataSources()
		{
			// Only the first choice gets the default source.
			_cscanDataSourceChoice1.SetDefaultDataSource();
		}

		#region Private Method and Events

		/// <summary>
		/// The cscan data source choice1
		/// </summary>
		private readonly CscanDataSourceChoice _cscanDataSourceChoice1;

		/// <summary>
		/// The cscan data source choice2
		/// </summary>
		private readonly CscanDataSourceChoice _cscanDataSourceChoice2;

		/// <summary>
		/// The cscan data sources
		/// </summary>
		private readonly List<IChoiceProperty<CScanDataSource>> _cscanDataSources;
		#endregion
	}
}
