using Minoza.BusinessCore.Setup;
using Minoza.BusinessCore.Setup.File;
using Minoza.Model.Setup;
using Minoza.BusinessCore.Setup.CScan;
using Minoza.Model.Setup.CScan;
using Minoza.BusinessCore.Setup.Enums;
using Minoza.Model.Setup.Enums;

namespace LegacyFileAdapter
{
    public class CScanSourceConverter
    {
    }
}
