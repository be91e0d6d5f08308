using System;
using System.Drawing;

namespace Minoza.Model.Indication
{
    /// <summary>
    /// Asks for a picture of the screen; the handler sets it.
    /// </summary>
    public class ScreenShotEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the picture of the screen, null when none was taken.
        /// </summary>
        public Bitmap ScreenShot { get; set; }
    }
}
