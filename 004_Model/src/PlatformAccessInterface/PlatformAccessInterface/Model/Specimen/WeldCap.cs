/*
 * Wraps a business weld cap's width and height as editable numeric properties shown in the current
 * distance unit. Both are bound to the business values at construction and can be rebound to
 * another business cap with UpdateFromBusiness. SetCapHeightFromTemplate writes a template's cap
 * height into the height property, and Dispose releases both properties.
 */
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Specimen;
using Minoza.Model.Diagnostic;
using Minoza.Model.Tool;

namespace Minoza.Model.Specimen
{
    public class WeldCap : IWeldCap, IDisposable
    {
        private readonly NumericProperty<double> _width;
        private readonly NumericProperty<double> _height;

        public INumericProperty<double> Width => _width;
        public INumericProperty<double> Height => _height;

        public WeldCap(BusinessCore.Specimen.IWeldCap businessCap)
        {
            // Width and height get identical unit parameters for millimetres and NonDimensiona,
            // and start in the unit currently chosen in DistanceUnitType.
            _width = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(businessCap.Width)
                .AddUnitParameters(UnitType.Millimeter
                    , new[] { 0.01, 0.1, 1.0, 10.0 }
                    , 1.0
                    , 2)
                .AddUnitParameters(UnitType.NonDimensiona
                    , new[] { 0.001, 0.05, 0.5, 1.0 }
                    , 0.05
                    , 3)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .SetReadonly(false)
                .BuildResult("Width_Property");
            _width.UpdateDebugInformation(GetType().FullName);


            _height = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(businessCap.Height)
                .AddUnitParameters(UnitType.Millimeter
                    , new[] { 0.01, 0.1, 1.0, 10.0 }
                    , 1.0
                    , 2)
                .AddUnitParameters(UnitType.NonDimensiona
                    , new[] { 0.001, 0.05, 0.5, 1.0 }
                    , 0.05
                    , 3)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .SetReadonly(false)
                .BuildResult("Height_Property");
            _height.UpdateDebugInformation(GetType().FullName);
        }

        #region IDisposable Members

        public void Dispose()
        {
            _width.Dispose();
            _height.Dispose();
        }

        #endregion


        /// <summary>
        /// Applies the same read-only state to both properties.
        /// </summary>
        public void SetReadOnly(bool isReadOnly)
        {
            _width.IsReadOnly = isReadOnly;
            _height.IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// Swaps the bound sources without rebuilding the properties, so the same property
        /// instances, with their unit setup, stay in use.
        /// </summary>
        public void UpdateFromBusiness(BusinessCore.Specimen.IWeldCap businessWeldCap)
        {
            _width.BoundedValue = businessWeldCap.Width;
            _height.BoundedValue = businessWeldCap.Height;
        }

        public void SetCapHeightFromTemplate(WeldTemplate template)
        {
            // Template cap heights are in millimetres and are converted to the height's current
            // unit; a null CapHeight becomes 0, and with a millimetre unit every listed template
            // yields 2.0.
            _height.Value = template.CapHeight.GetValueOrDefault().Convert(UnitType.Millimeter, _height.Unit);
        }

    }
}
