/*
 * Extends the ultrasound controller with access to parts the model uses internally: alarm
 * selection, context groups, empty-cycle publishing, the internal file controller, specimen,
 * inspection and the GPU destination. Its methods update or reset the hardware information kept
 * for the data file and update the tracking mode.
 */
using Minoza.Model.Alarm;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.Display;
using Minoza.Model.File;
using Minoza.Model.Indication;
using Minoza.Model.Inspection;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Data;
using Minoza.Model.Specimen;
using Minoza.Model.Version;
using Minoza.BusinessCore;
using Minoza.DataComponent;

namespace Minoza.Model
{
	internal interface IInternalUltrasoundController : IUltrasoundController
	{
		IInternalAlarmSelection AlarmSelection { get; }
		IContextGroupList ContextGroupList { get; }
		EmptyCyclePublisher EmptyCyclePublisher { get; }
		IInternalFileController InternalFileController { get; }
		IInternalSpecimen InternalSpecimen { get; }
		IInternalInspection InternalInspection { get; }
		IGpuDestination GpuDestination { get; }
		
		void UpdateDataFileHardwareInformation(HardwareInformationSettings hardwareSettings);
		void ResetDataFileHardwareInformation();
		void UpdateTrackingMode();
	}
}
