/*
 * Tracks the device's geographic position with the .NET GeoCoordinateWatcher. It publishes the
 * position, status, connection state and an enabled flag as value properties. The constructor
 * decides whether the service is supported: it is whenever the code runs off the device, and on
 * the device only when a matching hardware driver is found. If the stored setting enables the
 * service, the constructor starts an asynchronous lookup. Each lookup stops any running watcher
 * and starts a new one. It then ends either on the first position, which is stored and raises
 * LocationReceived, or on a status other than Ready. A static signal lets the blocking
 * TryGetGeoCoordinate wait for that outcome. ExtractSetup and ApplySetup convert between
 * coordinates and setup objects.
 */
using System;
using System.Device.Location;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.DataLayerToolbox.Tools;
using Minoza.Model.File;
using Minoza.Model.Setup;

namespace Minoza.Model.Data
{
    public sealed class GeoLocation : IGeoLocation
    {
        private readonly ValueProperty<bool> _isServiceActivatedProperty;
        private readonly ValueProperty<bool> _isEnabledProperty;

        /// <summary>
        /// Current watcher. StopGeoService takes it and clears it in one atomic swap, so only one
        /// caller stops and disposes a given watcher.
        /// </summary>
        private GeoCoordinateWatcher _watcher;
        private readonly ValueProperty<GeoCoordinate> _locationProperty;
        private readonly ValueProperty<GeoCoordinate> _setupLocationProperty;
        private readonly ValueProperty<GeoPositionStatus> _statusProperty;
        private readonly ValueProperty<GeoLocationConnectionStatus> _connectionStatusProperty;
        private readonly ILocalSettings _localSettings;
        /// <summary>
        /// Backing value for IsEnabled, read and written through the delegated accessor.
        /// </summary>
        private bool _isEnabledValue;

        /// <summary>
        /// Static, so every GeoLocation instance shares it. TryGetGeoCoordinate sets it while it
        /// waits, and whichever path ends a lookup signals it.
        /// </summary>
        private static AutoResetEvent _signal;


        public event EventHandler LocationReceived;

        public IValueProperty<bool> IsServiceActivated
        {
            get { return _isServiceActivatedProperty; }
        }

        public IValueProperty<bool> IsEnabled
        {
            get { return _isEnabledProperty; }
        }

        public IValueProperty<GeoCoordinate> Location
        {
            get { return _locationProperty; }
        }

        public IValueProperty<GeoCoordinate> SetupLocation
        {
            get { return _setupLocationProperty; }
        }

        public IValueProperty<GeoPositionStatus> Status
        {
            get { return _statusProperty; }
        }

        public IValueProperty<GeoLocationConnectionStatus> ConnectionStatus
        {
            get { return _connectionStatusProperty; }
        }

        /// <summary>
        /// Allow outsiders to indicate the service is ready to grab fresh coordinates
        /// </summary>
        public bool CanExtractSetup { get; set; }

        public GeoLocation(ILocalSettings localSettings)
        {
            _localSettings = localSettings;

            // We need the driver on the device
            bool deviceIsSupported = Util.IsOnDevice == false || GetIsDeviceDriverEnabled();

            _isServiceActivatedProperty = PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<bool>().
                SetValue(deviceIsSupported).SetReadOnly(true).
                BuildResult();
            // Enabled only when the service is supported and the stored setting allows it. Later
            // changes go through SetIsEnabled.
            _isEnabledValue = deviceIsSupported && localSettings.IsGeoLocationEnabled;

            // Writes to IsEnabled go to SetIsEnabled, so toggling the property saves the setting
            // and starts or stops the service.
            _isEnabledProperty = PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<bool>().
                SetValue(new DelegatedValueAccessor<bool>(() => _isEnabledValue, SetIsEnabled)).
                BuildResult();

            _locationProperty = PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<GeoCoordinate>().
                SetValue(null).
                BuildResult();

            _setupLocationProperty = PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<GeoCoordinate>().
                SetValue(null).
                BuildResult();

            _statusProperty = PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<GeoPositionStatus>().
                SetValue(GeoPositionStatus.NoData).
                BuildResult();

            _connectionStatusProperty = PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<GeoLocationConnectionStatus>().
                SetValue(GeoLocationConnectionStatus.Disabled).
                BuildResult();

            if (deviceIsSupported && localSettings.IsGeoLocationEnabled)
            {
                TryGetGeoCoordinateAsync();
            }
        }

        public void Dispose()
        {
            _isServiceActivatedProperty.Dispose();
            _isEnabledProperty.Dispose();

            _locationProperty.Dispose();
            _setupLocationProperty.Dispose();
            _statusProperty?.Dispose();
            _connectionStatusProperty?.Dispose();

            _watcher?.Dispose();
        }

        /// <summary>
        /// Saves the new flag right away, before acting on it. Disabling stops the watcher and
        /// resets Status to NoData and ConnectionStatus to Disabled.
        /// </summary>
        private void SetIsEnabled(bool enabled)
        {
            _isEnabledValue = enabled;
            _localSettings.IsGeoLocationEnabled = enabled;
            _localSettings.Save();

            if (enabled)
            {
                TryGetGeoCoordinateAsync();
            }
            else
            {
                StopGeoService();

                Status.Value = GeoPositionStatus.NoData;
                ConnectionStatus.Value = GeoLocationConnectionStatus.Disabled;
            }
        }

        /// <summary>
        /// Returns at once. Status becomes Initializing on the caller's thread, and the watcher
        /// restart runs on the thread pool.
        /// </summary>
        public void TryGetGeoCoordinateAsync()
        {
            Status.Value = GeoPositionStatus.Initializing;

            Task.Run(() =>
            {
                StopGeoService();
                StartGeoService();
            });
        }

        /// <summary>
        /// Blocking variant. It publishes a new AutoResetEvent in the static _signal, restarts the
        /// watcher on a pool thread and waits until a handler or StartGeoService sets the event.
        /// The CompareExchange clears _signal only if it still holds this call's event, so it
        /// leaves a newer call's event in place. The result is whatever Location holds at that
        /// point, or null when no usable position arrived.
        /// </summary>
        public GeoCoordinate TryGetGeoCoordinate()
        {
            AutoResetEvent signal = new AutoResetEvent(false);
            _signal = signal;
            Task.Run(() =>
            {
                StopGeoService();
                StartGeoService();
                signal.WaitOne();
            }).Wait();

            Interlocked.CompareExchange(ref _signal, null, signal);
            return Location.Value;
        }

        /// <summary>
        /// Polls Permission every 200 ms until it is no longer Unknown, then subscribes to the
        /// watcher and starts it. If permission is not granted and the status is not Ready, it
        /// tears the watcher down and clears Location. It also releases any waiting caller and
        /// marks the connection Disconnected.
        /// </summary>
        private void StartGeoService()
        {
            ConnectionStatus.Value = GeoLocationConnectionStatus.Available;

            GeoCoordinateWatcher watcher = new GeoCoordinateWatcher();
            _watcher = watcher;
            Status.Value = watcher.Status;
            while (watcher.Permission == GeoPositionPermission.Unknown)
            {
                Thread.Sleep(200);
            }
            Console.WriteLine("GeoLocation Permission : {0}", watcher.Permission);
            Status.Value = watcher.Status;

            watcher.StatusChanged += OnGeoCoordinateWatcherStatusChanged;
            watcher.PositionChanged += OnGeoCoordinateWatcherPositionChanged;
            // Start(true) is the overload that suppresses the permission prompt.
            watcher.Start(true);
            Status.Value = watcher.Status;

            if (watcher.Permission == GeoPositionPermission.Granted || watcher.Status == GeoPositionStatus.Ready)
            {
                return;
            }

            StopGeoService();
            Location.Value = null;
            _signal?.Set();
            ConnectionStatus.Value = GeoLocationConnectionStatus.Disconnected;
        }

        /// <summary>
        /// Interlocked.Exchange takes and clears the watcher in one step, so a concurrent stop sees
        /// null and returns. Handlers are removed before Stop so no further events reach this
        /// instance.
        /// </summary>
        private void StopGeoService()
        {
            GeoCoordinateWatcher watcher = Interlocked.Exchange(ref _watcher, null);
            if (watcher == null)
            {
                return;
            }

            watcher.StatusChanged -= OnGeoCoordinateWatcherStatusChanged;
            watcher.PositionChanged -= OnGeoCoordinateWatcherPositionChanged;
            watcher.Stop();
            watcher.Dispose();
        }

        /// <summary>
        /// Any status other than Ready counts as a lost position: Location is cleared, the
        /// connection is marked Disconnected and a waiting caller is released.
        /// </summary>
        private void OnGeoCoordinateWatcherStatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {
            Status.Value = e.Status;
            Console.WriteLine("GeoLocation Status : {0}", e.Status);
            if (e.Status == GeoPositionStatus.Ready)
            {
                return;
            }

            Location.Value = null;
            ConnectionStatus.Value = GeoLocationConnectionStatus.Disconnected;
            _signal?.Set();
        }

        /// <summary>
        /// Takes one position per lookup. Location is cleared first and set only for a known
        /// coordinate. The watcher is then stopped, LocationReceived fires with null arguments, the
        /// connection becomes Connected and a waiting caller is released.
        /// </summary>
        private void OnGeoCoordinateWatcherPositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            GeoCoordinate coordinate = e.Position.Location;
            Console.WriteLine("GeoLocation Latitude: {0}, Longitude: {1}, Accuracy: {2}", coordinate.Latitude, coordinate.Longitude, coordinate.HorizontalAccuracy);

            Location.Value = null;
            if (!coordinate.IsUnknown)
            {
                Location.Value = coordinate;
            }

            StopGeoService();
            LocationReceived?.Invoke(this, null);
            ConnectionStatus.Value = GeoLocationConnectionStatus.Connected;
            _signal?.Set();
        }

        /// <summary>
        /// Both outputs stay null for a null or unknown coordinate.
        /// </summary>
        public void Format(GeoCoordinate coordinate, out string latitude, out string longitude)
        {
            latitude = null;
            longitude = null;

            if (coordinate == null || coordinate.IsUnknown)
            {
                return;
            }

            Format(coordinate.Latitude, coordinate.Longitude, out latitude, out longitude);
        }
        /// <summary>
        /// Converts decimal degrees to degrees, minutes and seconds with a hemisphere letter; zero
        /// counts as N or E. Example: latitude -45.5125 gives S, 45 degrees, and 0.5125 × 60 =
        /// 30.75, so 30 minutes. Then 0.75 × 60 = 45 seconds, giving 45° 30' 45" S. Seconds are
        /// rounded to one decimal place.
        /// </summary>
        public static void Format(double latitude, double longitude, out string latitudeFormatted, out string longitudeFormatted)
        {
            char orientationLatitude = latitude < 0 ? 'S' : 'N';
            char orientationLongitude = longitude < 0 ? 'W' : 'E';

            longitude = Math.Abs(longitude);
            latitude = Math.Abs(latitude);

            double degLong = Math.Floor(longitude);
            double degLat = Math.Floor(latitude);
            double minLong = (longitude - degLong) * 60;
            double minLat = (latitude - degLat) * 60;

            double minLongDecimal = Math.Floor(minLong);
            double minLatDecimal = Math.Floor(minLat);
            const int roundDecimalPlaces = 1;
            double secLong = Math.Round((minLong - minLongDecimal) * 60, roundDecimalPlaces);
            double secLat = Math.Round((minLat - minLatDecimal) * 60, roundDecimalPlaces);

            latitudeFormatted = $"{degLat}° {minLatDecimal}' {secLat}\" {orientationLatitude}";

            longitudeFormatted = $"{degLong}° {minLongDecimal}' {secLong}\" {orientationLongitude}";

        }

        /// <summary>
        /// Returns null unless the service is enabled, CanExtractSetup is set and Status is Ready.
        /// The flag is cleared before the blocking lookup, so each time it is set yields at most
        /// one extraction.
        /// </summary>
        public GeoCoordinateSetup ExtractSetup()
        {
            if (IsEnabled.Value == false || CanExtractSetup == false || Status.Value != GeoPositionStatus.Ready)
            {
                return null;
            }

            CanExtractSetup = false;

            GeoCoordinate coordinate = TryGetGeoCoordinate();
            if (coordinate == null)
            {
                return null;
            }

            return new GeoCoordinateSetup
            {
                Latitude = coordinate.Latitude,
                Longitude = coordinate.Longitude,
            };
        }

        /// <summary>
        /// A null setup clears SetupLocation. Otherwise SetupLocation becomes a new coordinate
        /// built from the stored latitude and longitude.
        /// </summary>
        public void ApplySetup(GeoCoordinateSetup setup)
        {
            if (setup == null)
            {
                SetupLocation.Value = null;
                return;
            }

            SetupLocation.Value = new GeoCoordinate(setup.Latitude, setup.Longitude);
        }

        /// <summary>
        /// Compares with a freshly extracted setup. It therefore runs the blocking lookup and
        /// clears CanExtractSetup. When extraction returns null, the result is
        /// setupToCompare.Equals(null).
        /// </summary>
        public bool CompareSetup(GeoCoordinateSetup setupToCompare)
        {
            return setupToCompare.Equals(ExtractSetup());
        }

        /// <summary>
        /// Queries WMI for all Plug and Play entities and looks for the first one whose class
        /// identifier and name contain fixed substrings. That device's ConfigManagerErrorCode,
        /// compared with a fixed code, decides the result. Devices whose properties can't be read,
        /// such as those with a null Name, are skipped by the catch. If no device matches, the
        /// result stays false.
        /// </summary>
        private bool GetIsDeviceDriverEnabled()
        {
            bool isEnabled = false;
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(new SelectQuery("Win32_PnPentity"));

            foreach (ManagementObject device in searcher.Get())
            {
                try
                {
                    string name = device["Name"].ToString();
                    string guid = device["ClassGuid"].ToString();
                    string errorGuid = device["ConfigManagerErrorCode"].ToString();
                    if (!guid.Contains("5175d334-c371-4806-b3ba-71fd53c9258d") || !name.Contains("u-blox"))
                    {
                        continue;
                    }

                    isEnabled = !"22".Equals(errorGuid);
                    break;
                }
                catch
                {
                    // ignored
                }
            }

            return isEnabled;
        }
    }
}
