/*
 * Declares CScanSourceConverter as an empty public class with no members.
 */
using Minoza.BusinessCore.Setup;
using Minoza.Model.Setup;
using Minoza.BusinessCore.Setup.Enums;
using Minoza.Model.Setup.Enums;

namespace LegacyFileAdapter
{
    public class CScanSourceConverter
    {
    }
}
