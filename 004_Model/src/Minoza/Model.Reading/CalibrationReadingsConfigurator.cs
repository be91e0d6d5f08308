/*
 * Builds the calibration readings from a list of reading types and passes their descriptors to the
 * single-context C-scan data configurator. SetCalibrationReadingTypeList must run first: until a
 * non-empty list is stored, ConfigureCurrentReadings does nothing. The constructor registers
 * ConfigureCurrentReadings as the base class's ConfigureCurrentReadingsAction. On each run, the
 * old active readings are disposed, one reading is created per type, the set is swapped into
 * place, and the selection-changed event is raised.
 */
using System.Collections.Generic;
using static BaseUtil.Net.Extensions.Extensions;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Configuration.Configurators;
using Minoza.Model.Reading.Accessor;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Reading
{
	internal class CalibrationReadingsConfigurator : ReadingsConfiguratorBase, ICalibrationReadingConfigurator
	{
		private IReadOnlyList<ReadingType> _readingsTypes;

		/// <summary>
		/// True both before any list is set and for an empty list; either way
		/// ConfigureCurrentReadings returns early and raises no event.
		/// </summary>
		private bool IsEmpty => _readingsTypes == null || _readingsTypes.Count == 0;

		public CalibrationReadingsConfigurator(IReadingAccessorFactory readingAccessorFactory, IReadingSource readingSource, IBusinessPipelineConfigurator businessPipelineConfigurator,
			IReadingDescriptorFactory readingDescriptorFactory, IInternalGroup group, Specimen.IInternalSpecimen specimen, Playback.IPlaybackCommandManager playbackCommandManager)
			: base(readingAccessorFactory, readingSource, businessPipelineConfigurator, readingDescriptorFactory, specimen, group, 0, false, playbackCommandManager)
		{
			// Hands this method to the base class so the base can trigger reconfiguration itself.
			ConfigureCurrentReadingsAction = ConfigureCurrentReadings;
			SetGroup(group);
		}

		public void Dispose()
		{
			base.Dispose();
		}

		public void ConfigureCurrentReadings()
		{
			if (IsEmpty)
			{
				return;
			}
			ConfigureReadings();
			RaiseCurrentReadingSelectionChanged(nameof(ConfigureCurrentReadings));
		}

		public void SetCalibrationReadingTypeList(IReadOnlyList<ReadingType> types)
		{
			types.ThrowIfNull(nameof(types));

			// Keeps the caller's list instance, so it is read again at every later
			// ConfigureCurrentReadings call.
			_readingsTypes = types;
		}

		private void ConfigureReadings()
		{
			ISingleContextCScanDataConfigurator singleContextCScanDataConfigurator = GetSingleContextCScanDataConfigurator();
			// Returning here leaves the current active readings in place, because disposal only
			// happens inside UpdateActiveReadings.
			if (singleContextCScanDataConfigurator is null)
			{
				return;
			}

			UpdateActiveReadings();

			singleContextCScanDataConfigurator.SetReadingDescriptors(GetReadingDescriptors(), false);
		}

		private void UpdateActiveReadings()
		{
			// Order matters: the old readings are disposed, a new list is built, the list is
			// swapped into slot 0, and slot 0 is then swapped into CurrentActiveReadings.
			DisposeAllActiveReadings();
			IEnumerable<ActiveReading> activeReadingList = GetActiveReadingList();
			ActiveReadingList[0].Swap(activeReadingList);
			CurrentActiveReadings.Swap(ActiveReadingList[0]);
		}

		private IEnumerable<ActiveReading> GetActiveReadingList()
		{
			List<ActiveReading> result = new List<ActiveReading>();
			foreach (ReadingType readingType in _readingsTypes)
			{
				// One call per reading type, in list order, all sharing the same result list.
				CreateActiveReading(result, readingType);
			}

			return result;
		}
	}
}
