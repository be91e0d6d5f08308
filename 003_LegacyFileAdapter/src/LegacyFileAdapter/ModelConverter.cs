using Minoza.BusinessCore.Setup;
using Minoza.BusinessCore.Setup.File;
using Minoza.Model.Setup;
using Minoza.BusinessCore.Setup.CScan;
using Minoza.Model.Setup.CScan;
using Minoza.BusinessCore.Setup.Enums;
using Minoza.Model.Setup.Enums;
using Minoza.Model.Setup.WeldOverlay;
using Minoza.Model.Validation;
using Minoza.BusinessCore.Setup.Validation;
using Minoza.BusinessCore.Setup.DataArea;
using Minoza.Model;
using Minoza.BusinessCore.Setup.AcquisitionData;

namespace LegacyFileAdapter
{
    public class ModelConverter
    {
    }
}
