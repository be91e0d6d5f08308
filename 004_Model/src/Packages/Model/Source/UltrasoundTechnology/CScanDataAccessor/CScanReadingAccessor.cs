using System;
using BaseUtil.Net.Extensions;
using Minoza.BusinessCore.Pipeline;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Reading.Accessor
{
    /// <summary>
    /// Specialized generic class reading accessor 
    /// </summary>
    internal abstract class CScanReadingAccessor: ReadingAccessor
    {
        /// <summary>
        /// Gets the corresponding element from CSCAN data enumerable.
        /// </summary>
        /// <value>
        /// The CSCAN.
        /// </value>
        public CScanData CScan
        {
            get
            {
                // Each access fetches a fresh sample keyed by the reading type as an unsigned
                // identifier. Repeated reads of CScan in one method can therefore see different
                // samples.
                var dataItem = _cScanDataAccessor.GetCScanSample(new CScanDataIdentifier((uint)_readingType));
                return dataItem;
            }
        }

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CScanReadingAccessor" /> class.
        /// </summary>
        /// <param name="cscanDataAccessor">The CSCAN data accessor.</param>
        /// <param name="readingType">Type of the reading for retrieving from CSCAN data acessor</param>
        protected CScanReadingAccessor(ICScanDataAccessor cscanDataAccessor, ReadingType readingType)
        {
            // Null is rejected before the event subscription below, so no half-built accessor
            // stays subscribed.
            cscanDataAccessor.ThrowIfNull("cscanDataAccessor");            
            _readingType = readingType;            
            _cScanDataAccessor = cscanDataAccessor;
            // The data accessor's event keeps this instance reachable until Dispose removes the
            // handler.
            _cScanDataAccessor.NewCScanDataAvailable += OnNewCScanDataAvailable;
        }

        #endregion        

        #region Overrides
        

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // This unsubscribes the handler added in the constructor. Without it, a disposed
                // accessor would keep raising ReadingSourceChanged.
                _cScanDataAccessor.NewCScanDataAvailable -= OnNewCScanDataAvailable;
            }
            base.Dispose(disposing);
        }

        private void OnNewCScanDataAvailable()
        {
            OnSourceChanged();
        }

        #endregion

        #region Fields        

        /// <summary>
        /// The CSCAN data accessor
        /// </summary>
        private readonly ICScanDataAccessor _cScanDataAccessor;
        private readonly ReadingType _readingType;        

        #endregion
    }
}
