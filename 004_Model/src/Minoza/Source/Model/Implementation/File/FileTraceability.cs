/*
 * Keeps a set of traceability parameters, a stored checksum and a validation status for data
 * files, and round-trips them through FileTraceabilitySetup. The checksum is an MD5 over the
 * parameters joined as key=value pairs plus DataCrc. ApplySetup loads the stored checksum, and
 * Validate compares it with a fresh computation and with the opened file name. Traceability is
 * only turned on when HavePlugin is true, and the last traceability form path is read from and
 * written back to local settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Extensions;
using Minoza.Model.Setup;

namespace Minoza.Model.File
{
    public class FileTraceability : IFileTraceability
    {
        private readonly ValueProperty<bool> _isActiveProperty;
        private readonly ValueProperty<bool> _havePluginProperty;

        private readonly ValueProperty<string> _checksumProperty;
        private readonly ValueProperty<TraceabilityStatus> _status;
        private readonly ValueProperty<Dictionary<string, string>> _traceabilityParamsProperty;

        /// <summary>
        /// Changed through FormFile so each change is saved; the constructor fills the field
        /// directly, so building the object saves nothing.
        /// </summary>
        private string _formFile;

        private readonly ILocalSettings _localSettings;

        public IValueProperty<bool> HavePlugin
        {
            get { return _havePluginProperty; }
        }

        public IValueProperty<bool> IsActive
        {
            get { return _isActiveProperty; }
        }

        public IValueProperty<string> Checksum
        {
            get { return _checksumProperty; }
        }

        public IValueProperty<TraceabilityStatus> Status
        {
            get { return _status; }
        }

        public IValueProperty<Dictionary<string, string>> TraceabilityParams
        {
            get { return _traceabilityParamsProperty; }
        }

        public string FormFile
        {
            get { return _formFile; }
            set
            {
                _formFile = value;
                OnFormFileChanged();
            }
        }

        /// <summary>
        /// Appended to the checksum text as its decimal form, so a different data CRC gives a
        /// different checksum.
        /// </summary>
        public uint DataCrc { get; set; }

        /// <summary>
        /// When true, ApplySetup activates traceability only if a setup is given; when false, any
        /// ApplySetup with the plugin present activates it.
        /// </summary>
        public bool NeedActivateFromSetup { get; set; }

        public FileTraceability(ILocalSettings localSettings)
        {
            _localSettings = localSettings;

            _havePluginProperty = PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<bool>().SetValue(false).BuildResult();
            _isActiveProperty = PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<bool>().SetValue(false).BuildResult();
            // Checksum and status are built read-only and are changed in this class through
            // SetValue.
            _checksumProperty = PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<string>().SetValue(null).SetReadOnly(true).BuildResult();
            _status = PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<TraceabilityStatus>().SetValue(TraceabilityStatus.AllPassed).SetReadOnly(true).BuildResult();
            _traceabilityParamsProperty = PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<Dictionary<string, string>>().SetValue(new Dictionary<string, string>()).BuildResult();


            _formFile = localSettings.LastTraceabilityForm;
        }

        /// <summary>
        /// Replacing the parameters clears the stored checksum, so an active Validate reports
        /// ChecksumFailed until ApplySetup loads a checksum again.
        /// </summary>
        public void Update(Dictionary<string, string> traceParams)
        {
            TraceabilityParams.Value = traceParams;
            _checksumProperty.SetValue(null);
        }

        public string GetFilename()
        {
            string fileName;
            // Null when there is no Filename parameter; Validate then passes the file check only
            // if openedFilename is null too.
            return TraceabilityParams.Value.TryGetValue("Filename", out fileName) ? fileName : null;
        }

        /// <summary>
        /// The checksum test runs first, so a file failing both tests reports ChecksumFailed. An
        /// empty stored checksum always fails, and the file name comparison is ordinal and
        /// case-sensitive.
        /// </summary>
        public TraceabilityStatus Validate(string openedFilename)
        {
            if (!IsActive.Value)
            {
                _status.SetValue(TraceabilityStatus.AllPassed);
            }
            else
            {
                var checksum = ComputeChecksum();
                var parameterFile = GetFilename();

                if (string.IsNullOrEmpty(Checksum.Value) ||
                    !(Checksum.Value.Equals(checksum)))
                {
                    _status.SetValue(TraceabilityStatus.ChecksumFailed);
                }
                else if (!string.Equals(parameterFile, openedFilename))
                {
                    _status.SetValue(TraceabilityStatus.ParameterFileFailed);
                }
                else
                {
                    _status.SetValue(TraceabilityStatus.AllPassed);
                }
            }

            return _status.Value;
        }

        public FileTraceabilitySetup ExtractSetup()
        {
            // No setup is produced when traceability is inactive or has no parameters; the
            // checksum is recomputed rather than copied from the stored one.
            if (!IsActive.Value)
            {
                return null;
            }
            if (TraceabilityParams.Value == null)
            {
                return null;
            }
            if (!TraceabilityParams.Value.Any())
            {
                return null;
            }

            return new FileTraceabilitySetup()
            {
                Checksum = ComputeChecksum(),
                TraceabilityParams = TraceabilityParams.Value.Select(kv =>
                    new KeyValuePairWrapper(kv.Key.ToString(), kv.Value.ToString())).ToList()
            };
        }

        /// <summary>
        /// Always starts from an empty parameter set and no checksum. The new dictionary is
        /// assigned before it is filled, so the property keeps that same instance while the setup's
        /// pairs are copied into it; a repeated key keeps its last value.
        /// </summary>
        public void ApplySetup(FileTraceabilitySetup newSetup)
        {
            var traceParams = new Dictionary<string, string>();
            TraceabilityParams.Value = traceParams;
            _checksumProperty.SetValue(null);

            // Without the plugin, traceability stays off and the setup is ignored.
            if (!HavePlugin.Value)
            {
                IsActive.Value = false;
                return;
            }

            if (NeedActivateFromSetup)
            {
                IsActive.Value = newSetup != null;
            }
            else
            {
                IsActive.Value = true;
            }

            if (newSetup == null)
            {
                return;
            }

            _checksumProperty.SetValue(newSetup.Checksum);

            if (newSetup.TraceabilityParams == null)
            {
                return;
            }
            if (!newSetup.TraceabilityParams.Any())
            {
                return;
            }

            foreach (var kvp in newSetup.TraceabilityParams)
            {
                traceParams[kvp.Key] = kvp.Value;
            }
        }

        /// <summary>
        /// A null argument throws NullReferenceException.
        /// </summary>
        public bool CompareSetup(FileTraceabilitySetup setupToCompare)
        {
            return setupToCompare.Equals(ExtractSetup());
        }

        /// <summary>
        /// Example: parameters Filename=a and Op=b with DataCrc 42 give the text Filename=a;Op=b42,
        /// which is hashed in StreamWriter's default UTF-8 and returned as 32 uppercase hex digits
        /// without dashes. Pair order follows the dictionary's enumeration, and the result is null
        /// when there are no parameters.
        /// </summary>
        private string ComputeChecksum()
        {
            if (TraceabilityParams.Value == null)
            {
                return null;
            }
            if (!TraceabilityParams.Value.Any())
            {
                return null;
            }

            var crc = DataCrc.ToString();
            var originDatas = string.Join(";", TraceabilityParams.Value.Select(x => x.Key + "=" + x.Value).ToArray()) + crc;

            if (string.IsNullOrEmpty(originDatas))
            {
                return null;
            }

            using (MD5 md5 = MD5.Create())
            {
                using (var stream = new MemoryStream())
                using (var writer = new StreamWriter(stream))
                {
                    writer.Write(originDatas);
                    writer.Flush();
                    // Flush moves the text into the stream and the rewind lets the hash read it
                    // from the start; without them the hash would cover no bytes.
                    stream.Seek(0, SeekOrigin.Begin);
                    return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
                }
            }
        }

        private void OnFormFileChanged()
        {
            // Local settings are saved on every assignment, even when the value is unchanged.
            _localSettings.LastTraceabilityForm = _formFile;
            _localSettings.Save();
        }
    }
}
