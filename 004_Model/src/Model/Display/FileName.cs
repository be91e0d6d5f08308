/*
 * Publishes the inspection's current file name as a read-only observable value, wrapped in a value
 * property for display. The name is either the setup file name or the data file name, chosen by a
 * display flag. GetFileName chooses between them, and each setter or mode switch raises a change
 * notification only when the name on show actually changes. Dispose releases both the observable
 * value and the property built in the constructor.
 */
namespace Minoza.Model.Display
{
    using System.IO;
    using BaseUtil.Net.Utilities;
    using BaseUtil.Net.Value;
    using BaseUtil.Net.Value.Presentation;
    using Minoza.Model.Diagnostic;

    /// <summary>
    /// This class represents the file name of the inspection
    /// </summary>
    public sealed class FileName : IInternalFileName
    {
        /// <summary>
        /// Name the setup falls back to when the setup is the default one or is reset.
        /// </summary>
        private readonly string _defaultFileName;
        private readonly ObservableValue<string> _fileNameValue;
        private readonly ValueProperty<string> _fileNameProperty;
        /// <summary>
        /// Both names are kept as bare file names, with no directory, because every setter strips
        /// the path.
        /// </summary>
        private string _setupFileName;
        private string _dataFileName;
        /// <summary>
        /// True shows _setupFileName and false shows _dataFileName; every notification decision
        /// depends on this flag.
        /// </summary>
        private bool _displaySetupFileName;

        /// <inheritdoc />
        public IValueProperty<string> DisplayFileName
        {
            get { return _fileNameProperty; }
        }

        /// <inheritdoc />
        public string DefaultFileName
        {
            get
            {
                return _defaultFileName;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileName"/> class.
        /// </summary>
        /// <param name="defaultFileName">The default setup name</param>
        /// <param name="isDefaultSetup">Indicates whether the current setup is the default setup</param>
        /// <param name="setupFilePath">The current setup file name</param>
        public FileName(string defaultFileName, bool isDefaultSetup, string setupFilePath)
        {
            _defaultFileName = defaultFileName;
            // A new instance starts in setup mode, so the data file name stays null until
            // SetDataFileName is called.
            _displaySetupFileName = true;
            // For a non-default setup only the file part of the path is kept, so "dir/weld.cfg"
            // becomes "weld.cfg".
            _setupFileName = isDefaultSetup ? _defaultFileName : Path.GetFileName(setupFilePath);
            // The fields are passed by out reference, so assigning the parameters inside
            // InitializeFileName sets the readonly fields directly.
            this.InitializeFileName(out _fileNameProperty, out _fileNameValue);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            _fileNameValue.Dispose();
            _fileNameProperty.Dispose();
        }

        /// <summary>
        /// Initializes the file name property
        /// </summary>
        /// <param name="fileNameProperty">The display file name</param>
        /// <param name="fileNameValue">The file name</param>
        private void InitializeFileName(out ValueProperty<string> fileNameProperty, out ObservableValue<string> fileNameValue)
        {
            // The value is read-only and is given the GetFileName method rather than a fixed
            // string, so a later NotifyValuePropertyChanged makes observers see whichever name the
            // flag selects.
            fileNameValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<string>(DiagnosticSingleton.HandlePropertyLogging, "InitializeFileName")
                .SetReadOnly(true)
                .SetValue(this.GetFileName)
                .BuildResult();

            // This reads _fileNameValue, which is already assigned because the out parameter above
            // is that same field; building the property before the value would pass null.
            fileNameProperty = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<string>(DiagnosticSingleton.HandlePropertyLogging, "InitializeFileName")
                .SetSourceValue(_fileNameValue)
                .BuildResult("FileName_Property");
        }

        /// <summary>
        /// Gets the file name based on the display mode (setup vs data)
        /// </summary>
        /// <returns>Gets the file name</returns>
        private string GetFileName()
        {
            // In data mode this returns null until a data file name has been set.
            if (_displaySetupFileName)
            {
                return _setupFileName;
            }

            return _dataFileName;
        }

        /// <inheritdoc />
        public void SetDataFileName(string fileName)
        {
            // The comparison below uses the stripped name, so two paths that differ only in
            // directory count as no change and raise no notification.
            fileName = Path.GetFileName(fileName);
            if (_dataFileName != fileName)
            {
                _dataFileName = fileName;
                // The stored name changes silently while setup mode is shown; the new name appears
                // only when DisplayDataFileName switches modes.
                if (!_displaySetupFileName)
                {
                    this._fileNameValue.NotifyValuePropertyChanged();
                }
            }
        }

        /// <inheritdoc />
        public void SetSetupFileName(string fileName)
        {
            // Same rule as SetDataFileName, except that a notification is raised only while the
            // setup name is on show.
            fileName = Path.GetFileName(fileName);
            if (this._setupFileName != fileName)
            {
                this._setupFileName = fileName;
                if (_displaySetupFileName)
                {
                    this._fileNameValue.NotifyValuePropertyChanged();
                }
            }
        }

        /// <inheritdoc />
        public void DisplaySetupName()
        {
            // Switching to the mode already shown is a no-op, so observers never get a redundant
            // notification.
            if (!_displaySetupFileName)
            {
                _displaySetupFileName = true;
                _fileNameValue.NotifyValuePropertyChanged();
            }
        }

        /// <inheritdoc />
        public void DisplayDataFileName()
        {
            // After this switch the display shows _dataFileName, which may still be null.
            if (_displaySetupFileName)
            {
                _displaySetupFileName = false;
                _fileNameValue.NotifyValuePropertyChanged();
            }
        }

        /// <inheritdoc />
        public void ResetSetupFileName()
        {
            // The default name is stored as given, without Path.GetFileName, unlike the other
            // setters.
            if (_setupFileName != _defaultFileName)
            {
                _setupFileName = _defaultFileName;
                if (_displaySetupFileName)
                {
                    _fileNameValue.NotifyValuePropertyChanged();
                }
            }
        }
    }
}
