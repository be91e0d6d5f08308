/*
 * This is the base scan configuration and exposes only the palettes; every concrete scan
 * configuration here extends it.
 */
using Minoza.Model.Layout.Cursors;
using Minoza.Model.Layout.Data;
using Minoza.Model.UltrasoundTechnology.Zoom;

namespace Minoza.Model.Layout.Scans
{
    internal interface IScanConfiguration
    {
        Model.Display.Palette.IPalettes Palettes { get; }
    }
}
