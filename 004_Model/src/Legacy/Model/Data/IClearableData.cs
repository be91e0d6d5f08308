/*
 * Contract for data holders that the pipeline configurator can clear through AddClearable.
 */
namespace Minoza.Model.Data
{
	internal interface IClearableData
	{
		void ClearData();
	}
}
