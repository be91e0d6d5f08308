// Stand-in for ProbeWedge.IO, the maker's probe and wedge file model, which can't be had: probe and wedge XML files read and written through System.Xml.Serialization.
namespace ProbeWedge.IO
{
    /// <summary>
    /// The layout of the elements of a dual matrix transducer along one axis. Lengths are in millimetres.
    /// </summary>
    public class DualMatrixAxisLayout
    {
        /// <summary>The gap between two elements, in millimetres.</summary>
        public double ElementGap { get; set; }

        /// <summary>The length of an element, in millimetres.</summary>
        public double ElementLength { get; set; }

        /// <summary>The number of elements along the axis.</summary>
        public int ElementQuantity { get; set; }

        /// <summary>The position of the reference point, in millimetres.</summary>
        public double ReferencePoint { get; set; }
    }
}
