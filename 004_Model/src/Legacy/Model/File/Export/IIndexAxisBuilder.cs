/*
 * Builds the index axis settings of an export from a group.
 */
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.File.Export
{
	internal interface IIndexAxisBuilder
	{
		AxisSettings BuildIndexAxis(IGroup group);
	}
}
