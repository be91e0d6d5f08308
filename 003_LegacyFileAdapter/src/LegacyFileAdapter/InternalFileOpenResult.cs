/*
 * Stores the outcome of opening a setup: BusinessSetup and ModelSetup objects, an optional error
 * code with a message, and the set of adjustments made during conversion. It is plain get/set
 * storage with no validation, and its accessors are internal to this assembly. The nullable error
 * code lets "no code" be represented.
 */
using System.Collections.Generic;
using BusinessSetupHistory.V1_0R37.Setup;
using ModelSetupHistory.V1_0R24.Setup;
using Minoza.Model.File;
using Minoza.Model.Validation;
using AdjustmentType = Minoza.Model.Validation.AdjustmentType;

namespace LegacyFileAdapter
{
    public class InternalFileOpenResult
    {
        private BusinessSetup businessSetup;
        private ModelSetup modelSetup;
        private LegacyConversionErrorCode? errorCode;
        private string errorMessage;
        private HashSet<AdjustmentType> adjustments;

        internal BusinessSetup BusinessSetup
        {
            get { return businessSetup; }
            set { businessSetup = value; }
        }

        internal ModelSetup ModelSetup
        {
            get { return modelSetup; }
            set { modelSetup = value; }
        }

        internal LegacyConversionErrorCode? ErrorCode
        {
            get { return errorCode; }
            set { errorCode = value; }
        }

        internal string ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; }
        }

        internal HashSet<AdjustmentType> Adjustments
        {
            get { return adjustments; }
            set { adjustments = value; }
        }

        /// <summary>
        /// Starts with an empty adjustments set so converters can add to it straight away; the
        /// setter can still replace the set, including with null.
        /// </summary>
        internal InternalFileOpenResult()
        {
            this.adjustments = new HashSet<AdjustmentType>();
        }
    }
}
