// Stand-in for ProbeWedge.IO, the maker's probe and wedge file model, which can't be had: probe and wedge XML files read and written through System.Xml.Serialization.
namespace ProbeWedge.IO
{
    /// <summary>
    /// An element of a phased array transducer, as its file stores it.
    /// </summary>
    public class Element
    {
        /// <summary>The element number, from 1.</summary>
        public int Number { get; set; }

        /// <summary>The index of the element along the primary axis.</summary>
        public int PrimaryIndex { get; set; }

        /// <summary>The index of the element along the secondary axis.</summary>
        public int SecondaryIndex { get; set; }

        /// <summary>Whether the element is used.</summary>
        public bool Enabled { get; set; }
    }
}
