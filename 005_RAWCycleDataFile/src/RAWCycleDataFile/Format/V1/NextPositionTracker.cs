using Minoza.DataComponent;

namespace Minoza.DataAbstraction.RAWCycleDataFile.Format.V1
{
    /// <summary>
    /// Counts positions handed out against a fixed capacity. Subclasses supply the running count,
    /// which may exceed the capacity once the buffer wraps.
    /// </summary>
    internal abstract class NextPositionTracker
    {
        protected NextPositionTracker(long capacity)
        {
            Capacity = capacity;
        }

        /// <summary>
        /// Changing the capacity always restarts the count.
        /// </summary>
        public void SetCapacity(long capacity)
        {
            Capacity = capacity;
            ResetPosition();
        }

        public long Capacity { get; private set; }

        /// <summary>
        /// With capacity 5 and 12 positions handed out, this returns 5.
        /// </summary>
        public long Count()
        {
            long totalCount = TotalCount();
            if (totalCount < Capacity)
            {
                return totalCount;
            }
            else
            {
                // Hide the total count (currentWriteCount) to the outer world.
                return Capacity;
            }
        }

        /// <summary>
        /// Before wrapping, the head is the running count. After wrapping, capacity 5 with a count
        /// of 12 gives 12 % 5 = 2.
        /// </summary>
        public long HeadScanPosition()
        {
            // Capacity 0 is handled first so the modulo below never divides by zero.
            if (Capacity == 0)
            {
                // [   (H           };
                // |    -------->   |
                // buffer start    buffer end
                return 0;
            }
            else if (!HasWrappedAround())
            {
                // [ (     H          }
                // |    ➞             |
                // buffer start        buffer end
                //            [-------)
                //            ➞ head pointer goes forward
                return TotalCount();
            }
            else
            {
                // [ H   )  (          H }
                // |[ =]     ➞          | 
                // |⇑  T ]   ➞          | 
                // |[x]       ➞          | 
                // |(         ➞          | 
                // |  x]      ➞          | 
                // |    (x]   ⇖          | (1)

                // (1) When wrapping around, the head pointer is pointing to the oldest recorded value in the file.
                // The next position to write to is the value just before the Head pointer.
                return TotalCount() % Capacity;

            }
        }

        /// <summary>
        /// After wrapping, capacity 5 with a count of 12 gives a tail of (12 + 1) % 5 = 3, one slot
        /// after the head.
        /// </summary>
        public long TailScanPosition()
        {
            if (Capacity == 0)
            {
                // [   (H T }
                // |    ⇘   | 
                // |⇘    ⇘  | 
                // |    ⇘   | 
                // |  ⇘     | 
                // |   ⇘    | 
                // buffer start    buffer end
                return 0;
            }
            else if (!HasWrappedAround())
            {
                // [ T   (H }
                // | [     | (1)
                // |   [   | 
                // |     [ | (1)
                // |      [| 
                // buffer start    buffer end

                // (1) the next position to write to is at the head pointer until we wrap around
                // Hence the tail pointer follows
                return 0;
            }
            else
            {
                // [ T  )  (      H }
                // |[ =]     ➞        | (1)
                // |⇑  T ]   ➞        | 
                // |[x]       ➞        | 
                // |(         ➞        | 
                // |  x]      ➞        | 
                // |    (x]          ⇖| (2)

                // (1) The Tail pointer will be the same as the head pointer until we wrap around. There are times it will point to the older entry on the buffer.
                // (2) The Tail pointer will point to the oldest value (which is one value after head)
                return (TotalCount() + 1) % Capacity;
            }
        }

        public abstract Position NextPositionToWrite();
        public abstract void ResetPosition();
        protected abstract long TotalCount();

        /// <summary>
        /// With capacity 0 and a non-negative count this is always true. That is why both scan
        /// methods test Capacity == 0 first.
        /// </summary>
        protected bool HasWrappedAround() => TotalCount() >= Capacity;
    }
}
