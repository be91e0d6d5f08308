using System;
using System.Collections.Generic;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology
{
	/// <summary>
	/// CScan data source choice.
	/// </summary>
	public sealed class CscanDataSourceChoice : IDisposable
	{
		/// <summary>
		/// Gets the choice property.
		/// </summary>
		/// <value>
		/// The choice property.
		/// </value>
		public IChoiceProperty<CScanDataSource> ChoiceProperty
		{
			get { return _choiceProperty; }
		}
		#region Ctor
		/// <summary>
		/// Initializes a new instance of the <see cref="CscanDataSourceChoice"/> class.
		/// </summary>
		public CscanDataSourceChoice()
		{
			// The thickness source is the only item at first, so the choice has a valid value
			// before the first update.
			_currentCscanDataSource = CScanDataSource.CreateThicknessDataSource();

			List<CScanDataSource> availableDataSources = new List<CScanDataSource> { _currentCscanDataSource };
			_availableDataSources = new LocalObservableList<CScanDataSource>(availableDataSources);

			// The property's value is delegated to GetDataSource and SetDataSource, so it reads
			// and writes _currentCscanDataSource.
			_choiceProperty = PropertyBuilderPool.Instance.GetLocalChoicePropertyBuilderInstance<CScanDataSource>().SetAvailableItems(_availableDataSources)
								 .SetValue(new DelegatedValueAccessor<CScanDataSource>(GetDataSource, SetDataSource))
								 .BuildResult();
		}

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			_choiceProperty.Dispose();
		}
		#endregion
		/// <summary>
		/// Updates the available data sources.
		/// </summary>
		/// <param name="availableDataSources">The available data sources in the new configuration.</param>
		/// <param name="keepPreviousDataSource">The previous dataSource might be missing from the new list of available dataSources,
		/// so we keep the previousDataSource value from being overwritten so we can restore it later.</param>
		/// <param name="applyPreviousDataSource">If set to <c>true</c> tries to apply the previous method.</param>
		public void UpdateAvailableDataSources(IList<CScanDataSource> availableDataSources, bool keepPreviousDataSource, bool applyPreviousDataSource)
		{
			// A null list is treated as an empty list.
			if (availableDataSources == null)
			{
				availableDataSources = new List<CScanDataSource>();
			}

			// The current value is remembered only when asked to and only if it is about to drop
			// out of the new list.
			if (keepPreviousDataSource && !availableDataSources.Contains(_choiceProperty.Value))
			{
				_previousCscanDataSource = _choiceProperty.Value;
			}

			// While the list is swapped and the value restored, any SetDataSource call leaves
			// _previousCscanDataSource in place.
			_resetPreviousValue = false;
			_availableDataSources.Swap(availableDataSources);

			// The remembered source is restored only when asked to and only if it is in the new
			// list. It stays remembered until a later set clears it.
			if (_previousCscanDataSource != null && applyPreviousDataSource && (_availableDataSources.Contains(_previousCscanDataSource.Value)))
			{
				_choiceProperty.Value = _previousCscanDataSource.Value;
			}
			// From here on, any set through the property clears the remembered source.
			_resetPreviousValue = true;
		}

		/// <summary>
		/// Sets the amplitude a-scan value as default in the dataSource.
		/// </summary>
		public void SetDefaultDataSource()
		{
			// This writes the field directly and not through the choice property. It changes
			// nothing unless the amplitude source of the synchronisation gate is in the list.
			CScanDataSource cscanDataSource = CScanDataSource.CreateAmplitudeDataSource(Gate.GateID.SynchronisationGate);

			if (_availableDataSources.Contains(cscanDataSource))
			{
				_currentCscanDataSource = cscanDataSource;
			}
		}

		/// <summary>
		/// Gets the data source.
		/// </summary>
		/// <returns></returns>
		private CScanDataSource GetDataSource()
		{
			return _currentCscanDataSource;
		}

		/// <summary>
		/// Sets the data source.
		/// </summary>
		/// <param name="cscanDataSource">The cscan data source.</param>
		private void SetDataSource(CScanDataSource cscanDataSource)
		{
			_currentCscanDataSource = cscanDataSource;

			if (_resetPreviousValue)
			{
				_previousCscanDataSource = null;
			}
		}

		/// <summary>
		/// The choice property
		/// </summary>
		private readonly ChoiceProperty<CScanDataSource> _choiceProperty;

		/// <summary>
		/// The available data sources of this CscanDataSourceChoice
		/// </summary>
		private readonly LocalObservableList<CScanDataSource> _availableDataSources;

		/// <summary>
		/// The previous cscan data source
		/// </summary>
		private CScanDataSource? _previousCscanDataSource;

		/// <summary>
		/// The current cscan data source
		/// </summary>
		private CScanDataSource _currentCscanDataSource;

		/// <summary>
		/// The reset previous value: the value is true if reset is possible, false if not.
		/// This boolean is used to disable _previousCscanDataSource reset when the available data sources are updated.
		/// </summary>
		private bool _resetPreviousValue = true;
	}
}
