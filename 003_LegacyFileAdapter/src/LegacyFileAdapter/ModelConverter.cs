/*
 * Declares ModelConverter as an empty public class with no fields or methods.
 */
using Minoza.BusinessCore.Setup;
using Minoza.Model.Setup;
using Minoza.BusinessCore.Setup.Enums;
using Minoza.Model.Setup.Enums;
using Minoza.Model.Validation;
using Minoza.BusinessCore.Setup.DataArea;
using Minoza.Model;

namespace LegacyFileAdapter
{
    public class ModelConverter
    {
    }
}
