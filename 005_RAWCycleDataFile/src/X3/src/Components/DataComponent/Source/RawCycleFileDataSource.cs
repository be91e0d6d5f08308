/*
 * Exposes a raw cycle file as a pipeline data source that plays the file into one registered
 * destination. SetCallBack stores the destination and builds a file player for it, timed when
 * statistics are enabled. Start and Stop only toggle a started flag, and the FilePlayer getter
 * hides the player until Start has been called. Changing the callback or stopping is refused while
 * the visible player reports Running. Dispose drops the destination and player without any running
 * check.
 */
using System;
using System.Collections.Generic;
using Minoza.DataAbstraction.RAWCycleDataFile;
using Minoza.DataAbstraction.RAWCycleDataFile.Diagnostic;
using Minoza.DataComponent;

namespace Minoza.DataAbstraction.RawCycleFile
{
    public class RawCycleFileDataSource : IRawCycleFileDataSource
    {
        // player thread that allows callback invocations without monopolizing acquisition resources.
        private IFilePlayerAsync _filePlayer = null;
        /// <summary>
        /// Set only by Start; cleared by SetCallBack, Stop and Dispose. It gates the FilePlayer
        /// getter.
        /// </summary>
        private bool _started;
        private IRawCycleDataSourceCallBack _pipelineDestination;
        
        /// <summary>
        /// RawCycleFile property which provide the X3 handle to write RawCycle in the X3 file. Only needed in the case of X3 file.
        /// </summary>
        public IRawCycleFile RawCycleFile { get; } = null;

        public IFilePlayerAsync FilePlayer
        {
            // Before Start this yields null, so EnsurePlayerThreadIsIdle and IsRunning can never
            // see a running player while the source is stopped.
            get => (_started) ? _filePlayer : null;
            private set => _filePlayer = value;
        }

        public RawCycleFileDataSource(IRawCycleFile rawCycleFile)
        {
            _started = false;
            this.RawCycleFile = rawCycleFile;
        }

        public void Dispose()
        {
            _pipelineDestination = null;
            FilePlayer = null;
            _started = false;
        }

        public ISerializableDescription GetDescription()
        {
            return null;
        }

        public void SetCallBack(IRawCycleDataSourceCallBack destination)
        {
            // The check runs before any field changes, so a refused call leaves the destination
            // and player untouched.
            EnsurePlayerThreadIsIdle();
            
            if (destination != null)
            {
                // Only one destination at a time: to replace it, call with null first, then with
                // the new destination.
                if (_pipelineDestination != null)
                {
                    throw new InvalidOperationException(
                        "IRawCycleDataDestinationLinear already registered;  Unregister actual callback first.");
                }

                _pipelineDestination = destination;
                this.FilePlayer = CreateFilePlayer(destination);
                // A fresh registration always leaves the source stopped, so Start is needed before
                // FilePlayer returns the new player.
                _started = false;
            }
            else
            {
                _pipelineDestination = null;
                FilePlayer = null;
                _started = false;
            }
        }

        public void Start()
        {
            if (_started)
            {
                throw new Exception("Player is already started");
            }

            _started = true;
        }

        public void Stop()
        {
            EnsurePlayerThreadIsIdle();
            _started = false;
        }

        public bool IsRunning()
        {            
            // While stopped the getter gives null and this returns false; while started the method
            // returns true whether or not the player is running.
            if (FilePlayer?.Running ?? false)
            {
                return true;
            }
            return _started;
        }

        public IPositionCollection CreatePositionCollection(IReadOnlyList<Position> positions)
        {
            return new PositionCollection(positions);
        }

        public IPositionCollection CreateBoxPositionCollection(Position fromPosition, Position toPosition)
        {
            // Only an OdatFile has stream positions to walk; any other file type, or a null file,
            // gets a plain box between the two positions.
            var odatFile = this.RawCycleFile as OdatFile;

            if (odatFile == null)
            {
                // For OVD files and CWD files
                return new SimplePositionCollection(fromPosition, toPosition);
            }

            if (odatFile.GetPlacementType() == RawCycleDataPlacementType.Continuous)
            {
                return new NaturalOrderSparsePositionCollection(odatFile.GetStreamPositionsAccessor(), fromPosition, toPosition);
            }
            return new SparsePositionCollection(odatFile.GetStreamPositionsAccessor(), fromPosition, toPosition);
        }

        private void EnsurePlayerThreadIsIdle()
        {
            if (FilePlayer?.Running ?? false)
            {
                throw new Exception("Player thread is playing the file.  Wait for it to finish or cancel the current playback");
            }
        }

        private FilePlayer CreateFilePlayer(IRawCycleDataSourceCallBack destination)
        {
            // The flag is read once here, so enabling statistics later does not change an already
            // created player.
            if (Statistics.IsEnabled)
            {
                return new TimedFilePlayer(RawCycleFile, destination);
            }
            return new FilePlayer(RawCycleFile, destination);
        }
    }
}
