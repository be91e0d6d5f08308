/*
 * Keeps a column choice and a numeric id selector in step, so that picking a column or entering an
 * id updates the other. The id value reads the selected column's ID and writes back through
 * SelectById. UpdateIdSelector resets its bounds from the number of available columns whenever the
 * collection changes. Each change of selected column asks the playback manager, if one is set, to
 * replay at the current data cursor.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Data;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Diagnostic;
using Minoza.Model.Playback;

namespace Minoza.Model.UltrasoundTechnology.TotalFocusingMethod
{
    internal class ColumnSelector : IColumnSelector
    {
        /// <summary>
        /// Backing value for the id selector; its limits are reset to 0 through count minus 1 on
        /// each collection change.
        /// </summary>
        private readonly BoundedValue<uint> _currentIdValue;
        private readonly ChoiceProperty<IColumn> _column;
        private readonly NumericProperty<uint> _selectedColumnId;

        public IChoiceProperty<IColumn> Column => _column;

        public INumericProperty<uint> SelectedColumnId
        {
            get => _selectedColumnId;
        }

        /// <summary>
        /// Optional; while it is null, column changes trigger no replay.
        /// </summary>
        public IPlaybackCommandManager PlaybackCommandManager { get; set; }

        public ColumnSelector(ObservableList<IColumn> columns)
        {
            if (columns == null)
            {
                throw new ArgumentNullException(nameof(columns));
            }

            // Must not be empty, because the first column is the initial selection and the id
            // bound is count minus 1.
            if (columns.Count <= 0)
            {
                throw new ArgumentException(@"Columns collection cannot be empty");
            }


            var column = ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<IColumn>(DiagnosticSingleton.HandlePropertyLogging)
                .SetAvailableItemsExternal(columns)
                .SetValue(columns.First())
                .BuildResult(nameof(Column));
            column.ValueChanged += OnSelectedColumnChanged;


            _column = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<IColumn>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(column)
                .BuildResult("Column_Property");

            //Construct Id selector
            _currentIdValue = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<uint>(DiagnosticSingleton.HandlePropertyLogging)
                .SetFullBoundary(0u, (uint)int.MaxValue - 1)
                .SetValue(() => Column.Value.ID, SelectById)
                .BuildResult(nameof(SelectedColumnId));

            // Offers increments of 1 and 10 over the bounded id value.
            _selectedColumnId = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<uint>(DiagnosticSingleton.HandlePropertyLogging)
                .SetIncrementPreDefined(new[] { 1u, 10u })
                .SetSourceValue(_currentIdValue)
                .BuildResult("SelectedColumnId_Property");

            UpdateIdSelector();
            Column.AvailableValues.CollectionChanged += AvailableValues_CollectionChanged;
        }

        /// <summary>
        /// Unhooks the collection handler before disposing the properties, so later list changes do
        /// not reach a disposed selector.
        /// </summary>
        public void Dispose()
        {
            if (_column?.AvailableValues != null)
            {
                _column.AvailableValues.CollectionChanged -= AvailableValues_CollectionChanged;
            }
            _column?.Dispose();
            _selectedColumnId?.Dispose();
        }

        private void AvailableValues_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateIdSelector();
        }


        /// <summary>
        /// First throws InvalidOperationException when no available column has the requested id.
        /// </summary>
        private void SelectById(uint id)
        {
            _column.Value = _column.AvailableValues.First(column => column.ID == id);
        }

        private void UpdateIdSelector()
        {
            // Four columns give bounds 0 to 3, with the current column's ID as the value.
            _currentIdValue.SetValues(0, (uint)(_column.AvailableValues.Count - 1), _column.Value.ID);
        }

        private void OnSelectedColumnChanged(object sender, EventArgs e)
        {
            PlaybackCommandManager?.PlayAtCurrentDataCursor();
        }
    }
}
