/*
 * Derives a reading from three other readings as A − B − C, with its status taken from C alone and
 * a transparent background. It relays each input's ReadingSourceChanged to its own
 * OnSourceChanged, so a change in any of the three tells consumers to re-read. On dispose it
 * unsubscribes from all three and then disposes the composite it was given, which it owns from
 * construction on.
 */
using BaseUtil.Net.Disposable;

namespace Minoza.Model.Reading.Accessor.Aws
{
    using System;
    using Minoza.Model.Display.Colors;

    internal class AwsdReadingAccessor : ReadingAccessor
    {
        private readonly IReadingAccessor _readingA;
        private readonly IReadingAccessor _readingC;
        private readonly IReadingAccessor _readingB;
        private readonly DisposableComposite _disposables;

        public AwsdReadingAccessor(IReadingAccessor readingA, IReadingAccessor readingB, IReadingAccessor readingC, DisposableComposite disposables)
        {
            // Only the composite is checked; the three readings are dereferenced just below when
            // subscribing.
            if (disposables == null)
            {
                throw new ArgumentNullException(nameof(disposables));
            }

            this._readingA = readingA;
            this._readingB = readingB;
            this._readingC = readingC;
            this._disposables = disposables;
            this._readingA.ReadingSourceChanged += this.OnReadingSourceChanged;
            this._readingC.ReadingSourceChanged += this.OnReadingSourceChanged;
            this._readingB.ReadingSourceChanged += this.OnReadingSourceChanged;
        }

        public override ReadingValue GetReadingValue()
        {
            // All three inputs are read again on every call; nothing is cached between calls.
            var readingValueA = this._readingA.GetReadingValue();
            var readingValueB = this._readingB.GetReadingValue();
            var readingValueC = this._readingC.GetReadingValue();

            // Example: A = 10, B = 3, C = 4 gives 10 − 3 − 4 = 3; the statuses of A and B are not
            // consulted.
            return new ReadingValue()
            {
                Status = readingValueC.Status,
                Value = readingValueA.Value - readingValueB.Value - readingValueC.Value,
                BackgroundColor = UltrasoundColors.Transparent
            };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each subscription made in the constructor has its matching removal here, done
                // before the composite is disposed.
                this._readingA.ReadingSourceChanged -= this.OnReadingSourceChanged;
                this._readingC.ReadingSourceChanged -= this.OnReadingSourceChanged;
                this._readingB.ReadingSourceChanged -= this.OnReadingSourceChanged;
                _disposables.Dispose();
            }
            base.Dispose(disposing);
        }

        private void OnReadingSourceChanged(object sender, EventArgs e)
        {
            this.OnSourceChanged();
        }
    }
}
