/*
 * Splits a run of TotalPositionsToPlay plays into consecutive bunches of at most BunchIdealSize
 * cycles. It tracks which bunch is current (CycleBunchId) and the place within it
 * (CycleIndexInBunch). Each IncrementTotalPlayedCount advances the place and starts the next bunch
 * when the current one is full. The size of each new bunch is capped by the plays that remain.
 */
using Minoza.DataComponent;
using System;

namespace Minoza.DataAbstraction.RAWCycleDataFile.InternalImplementation
{
    public class CycleBunchCounter 
    {
        private long _cycleQuantityInBunch;
        public long TotalPositionsToPlay { get; private set; }
        public long TotalPlayedCount { get; private set; }
        public long CycleBunchId { get; private set; }
        public long CycleIndexInBunch { get; private set; }

        public long CycleQuantityInBunch
        {
            get { return _cycleQuantityInBunch; }
            set
            {
                // Changing the bunch size is only allowed at the start of a bunch.
                // UpdateCycleQuantityInBunch runs only after the index has been reset to 0, so it
                // passes this check.
                if (CycleIndexInBunch != 0)
                {
                    throw new InvalidOperationException("Bunch must be completed");
                }
                _cycleQuantityInBunch = value;
            }
        }
        public long BunchIdealSize { get; private set; }
        public bool IsBunchCompleted
        {
            // True when the current cycle is the last of its bunch. With a quantity of 4 that is
            // index 3. It is also true once nothing remains, when the quantity is 0.
            get { return CycleIndexInBunch + 1 == CycleQuantityInBunch || CycleQuantityInBunch == 0; }
        }

        public CycleBunchCounter(long totalPositionsToPlay, long bunchIdealSize)
        {
            TotalPlayedCount = 0;
            TotalPositionsToPlay = totalPositionsToPlay;
            CycleBunchId = 0;
            CycleIndexInBunch = 0;
            BunchIdealSize = bunchIdealSize;
            UpdateCycleQuantityInBunch();
        }

        public void IncrementTotalPlayedCount()
        {
            TotalPlayedCount++;
            CycleIndexInBunch++;
            // Example with 10 plays and an ideal size of 4: the bunches hold 4, 4 and 2 cycles.
            // After the tenth play the quantity becomes min(4, 0) = 0.
            if (CycleIndexInBunch >= CycleQuantityInBunch)
            {
                CycleIndexInBunch = 0;
                CycleBunchId++;
                UpdateCycleQuantityInBunch();
            }
        }

        public void ForceBunchCompletion()
        {
            // Writes the field directly, so the check in the setter is skipped. IsBunchCompleted
            // then turns true, and the next increment starts a new bunch.
            _cycleQuantityInBunch = CycleIndexInBunch+1;
        }

        private void UpdateCycleQuantityInBunch()
        {
            long remainingCycles = RemainingPositionsToPlay();
            CycleQuantityInBunch = Math.Min(BunchIdealSize, remainingCycles);
        }

        private long RemainingPositionsToPlay()
        {
            return TotalPositionsToPlay - TotalPlayedCount;
        }

        private long RemainingCyclesInBunch()
        {
            return CycleQuantityInBunch - CycleIndexInBunch;
        }
    }
}
