/*
 * Keeps six observable palette lists, one per palette category, in step with a PalettesSetup.
 * Loading a whole setup replaces every list's contents while change handlers are detached, so the
 * load itself does not reach the setup-changed callback. After that, any CollectionChanged from a
 * list, such as one raised when the indexed ApplySetup replaces a single palette, calls the
 * callback given to the constructor. ExtractSetup turns each list back into setup form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using Minoza.Model.Setup;

namespace Minoza.Model.Display.Palette
{
    public sealed class Palettes : IPalettes, IDisposable
    {
        private readonly LocalObservableList<Palette> _amplitudePalettes;
        private readonly LocalObservableList<Palette> _positionPalettes;
        private readonly LocalObservableList<Palette> _tofdPalettes;
        private readonly LocalObservableList<Palette> _tfmZoneOfInfluencePalettes;
        private readonly LocalObservableList<Palette> _tfmAmplitudePalettes;
        private readonly LocalObservableList<Palette> _couplingCheckPalettes;
        /// <summary>
        /// Called after every change to any of the six lists once handlers are attached.
        /// </summary>
        private readonly Action _notifyModelSetupChanged;

        public IObservableReadOnlyList<IPalette> AmplitudePalettes
        {
            get { return _amplitudePalettes; }
        }

        public IObservableReadOnlyList<IPalette> PositionPalettes
        {
            get { return _positionPalettes; }
        }

        public IObservableReadOnlyList<IPalette> TofdPalettes
        {
            get { return _tofdPalettes; }
        }

        public IObservableReadOnlyList<IPalette> TFMZoneOfInfluencePalettes
        {
            get { return _tfmZoneOfInfluencePalettes; }
        }

        public IObservableReadOnlyList<IPalette> TFMAmplitudePalettes
        {
            get { return _tfmAmplitudePalettes; }
        }

        public IObservableReadOnlyList<IPalette> CouplingCheckPalettes
        {
            get { return _couplingCheckPalettes; }
        }

        public Palettes(PalettesSetup setup, Action notifyModelSetupChanged)
        {
            notifyModelSetupChanged.ThrowIfNull(nameof(notifyModelSetupChanged));

            _amplitudePalettes = new LocalObservableList<Palette>();
            _positionPalettes = new LocalObservableList<Palette>();
            _tofdPalettes = new LocalObservableList<Palette>();
            _tfmZoneOfInfluencePalettes = new LocalObservableList<Palette>();
            _tfmAmplitudePalettes = new LocalObservableList<Palette>();
            _couplingCheckPalettes = new LocalObservableList<Palette>();

            _notifyModelSetupChanged = notifyModelSetupChanged;

            // A null setup returns before the handlers are attached, so the lists raise no
            // callback until a non-null setup is applied.
            ApplySetup(setup);
        }

        public void Dispose()
        {
            _amplitudePalettes?.Dispose();
            _positionPalettes?.Dispose();
            _tofdPalettes?.Dispose();
            _tfmZoneOfInfluencePalettes?.Dispose();
            _tfmAmplitudePalettes?.Dispose();
            _couplingCheckPalettes?.Dispose();
        }

        /// <summary>
        /// Sender and arguments are ignored: every kind of change in any list reports the same way.
        /// </summary>
        private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            _notifyModelSetupChanged();
        }

        private void AttachToCollectionEventHandler()
        {
            _amplitudePalettes.CollectionChanged += OnCollectionChanged;
            _positionPalettes.CollectionChanged += OnCollectionChanged;
            _tofdPalettes.CollectionChanged += OnCollectionChanged;
            _tfmZoneOfInfluencePalettes.CollectionChanged += OnCollectionChanged;
            _tfmAmplitudePalettes.CollectionChanged += OnCollectionChanged;
            _couplingCheckPalettes.CollectionChanged += OnCollectionChanged;
        }

        private void DetachFromCollectionEventHandler()
        {
            _amplitudePalettes.CollectionChanged -= OnCollectionChanged;
            _positionPalettes.CollectionChanged -= OnCollectionChanged;
            _tofdPalettes.CollectionChanged -= OnCollectionChanged;
            _tfmZoneOfInfluencePalettes.CollectionChanged -= OnCollectionChanged;
            _tfmAmplitudePalettes.CollectionChanged -= OnCollectionChanged;
            _couplingCheckPalettes.CollectionChanged -= OnCollectionChanged;
        }

        public void ApplySetup(PalettesSetup setup)
        {
            if (setup == null)
            {
                return;
            }

            // Detaching keeps any events raised by the swaps away from the callback. The detach
            // and attach pair also leaves one subscription per list across repeated loads.
            DetachFromCollectionEventHandler();

            // A null category list makes Select throw ArgumentNullException, and an invalid
            // palette setup makes the Palette constructor throw. In either case, lists swapped
            // before it keep their new contents, later ones keep the old, and the handlers stay
            // detached.
            _amplitudePalettes.Swap(ToPaletteModel(setup.AmplitudePalettes));
            _positionPalettes.Swap(ToPaletteModel(setup.PositionPalettes));
            _tofdPalettes.Swap(ToPaletteModel(setup.TofdPalettes));
            _tfmZoneOfInfluencePalettes.Swap(ToPaletteModel(setup.TFMZoneOfInfluencePalettes));
            _tfmAmplitudePalettes.Swap(ToPaletteModel(setup.TFMAmplitudePalettes));
            _couplingCheckPalettes.Swap(ToPaletteModel(setup.CouplingCheckPalettes));

            AttachToCollectionEventHandler();
        }

        /// <summary>
        /// The new palette is built before the index is checked, so an invalid setup throws first;
        /// a null setup yields a palette with no colors. The index must lie in 0..Count-1: with
        /// three palettes, 3 fails because 3 &gt; 2. Any CollectionChanged the replacement raises
        /// reaches the callback.
        /// </summary>
        public void ApplySetup(PaletteSetup setup, PaletteType paletteType, int paletteIndex)
        {
            var palette = new Palette(setup);

            switch (paletteType)
            {
                case PaletteType.Amplitude:
                    if (paletteIndex > _amplitudePalettes.Count - 1 || paletteIndex < 0)
                    {
                        throw new ArgumentException("Invalid palette index");
                    }
                    _amplitudePalettes[paletteIndex] = palette;
                    break;
                case PaletteType.Position:
                    if (paletteIndex > _positionPalettes.Count - 1 || paletteIndex < 0)
                    {
                        throw new ArgumentException("Invalid palette index");
                    }
                    _positionPalettes[paletteIndex] = palette;
                    break;
                case PaletteType.TOFD:
                    if (paletteIndex > _tofdPalettes.Count - 1 || paletteIndex < 0)
                    {
                        throw new ArgumentException("Invalid palette index");
                    }
                    _tofdPalettes[paletteIndex] = palette;
                    break;
                case PaletteType.TFMZoneOfInfluence:
                    if (paletteIndex > _tfmZoneOfInfluencePalettes.Count - 1 || paletteIndex < 0)
                    {
                        throw new ArgumentException("Invalid palette index");
                    }
                    _tfmZoneOfInfluencePalettes[paletteIndex] = palette;
                    break;
                case PaletteType.TFMAmplitude:
                    if (paletteIndex > _tfmAmplitudePalettes.Count - 1 || paletteIndex < 0)
                    {
                        throw new ArgumentException("Invalid palette index");
                    }
                    _tfmAmplitudePalettes[paletteIndex] = palette;
                    break;
                case PaletteType.CouplingCheck:
                    if (paletteIndex > _couplingCheckPalettes.Count - 1 || paletteIndex < 0)
                    {
                        throw new ArgumentException("Invalid palette index");
                    }
                    _couplingCheckPalettes[paletteIndex] = palette;
                    break;
                default:
                    // A PaletteType without a case here throws instead of being ignored.
                    throw new ArgumentOutOfRangeException(nameof(paletteType), paletteType, null);
            }
        }

        /// <summary>
        /// ToList materializes each category, so the returned setup is a snapshot that later list
        /// changes do not alter.
        /// </summary>
        public PalettesSetup ExtractSetup()
        {
            return new PalettesSetup
            {
                AmplitudePalettes = ToPaletteSetup(_amplitudePalettes).ToList(),
                PositionPalettes = ToPaletteSetup(_positionPalettes).ToList(),
                TofdPalettes = ToPaletteSetup(_tofdPalettes).ToList(),
                TFMZoneOfInfluencePalettes = ToPaletteSetup(_tfmZoneOfInfluencePalettes).ToList(),
                TFMAmplitudePalettes = ToPaletteSetup(_tfmAmplitudePalettes).ToList(),
                CouplingCheckPalettes = ToPaletteSetup(_couplingCheckPalettes).ToList()
            };
        }

        /// <summary>
        /// Lazy: a Palette is built for each entry only when Swap enumerates the result.
        /// </summary>
        private static IEnumerable<Palette> ToPaletteModel(IEnumerable<PaletteSetup> paletteSetupList)
        {
            return paletteSetupList.Select(paletteSetup => new Palette(paletteSetup));
        }

        private static IEnumerable<PaletteSetup> ToPaletteSetup(IEnumerable<Palette> paletteModelList)
        {
            return paletteModelList.Select(paletteModel => paletteModel.ExtractSetup());
        }
    }
}
