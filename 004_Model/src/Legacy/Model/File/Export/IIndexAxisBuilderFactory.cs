/*
 * Returns the index axis builder that matches a given formation type.
 */
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.File.Export
{
	internal interface IIndexAxisBuilderFactory
	{
		IIndexAxisBuilder CreateBuilder(FormationType formationType);
	}
}
